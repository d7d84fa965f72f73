/* Stand-in for user32.dll's GetLastInputInfo, which Mono has no native library for off Windows.
 * Built as libuser32.so beside MediaPlayer.dll, where Mono finds it for "user32.dll". dwTime is the
 * moment of the last keyboard or mouse input on the X display, read from the MIT-SCREEN-SAVER
 * extension's idle time, in milliseconds on CLOCK_MONOTONIC. Mono's Environment.TickCount follows
 * that clock in coarse steps, a few milliseconds behind it. */
#include <stdint.h>
#include <time.h>
#include <X11/Xlib.h>
#include <X11/extensions/scrnsaver.h>

/* The layout of LASTINPUTINFO in src/MediaPlayer.cs. */
typedef struct
{
    uint32_t cbSize;
    uint32_t dwTime;
} LASTINPUTINFO;

/* Returns 0 when cbSize is wrong or the display or its idle time cannot be read. */
int GetLastInputInfo(LASTINPUTINFO *info)
{
    static Display *display = NULL;
    int event_base, error_base;
    XScreenSaverInfo *saver;
    struct timespec now;

    if (info == NULL || info->cbSize != sizeof(LASTINPUTINFO)) return 0;
    if (display == NULL) display = XOpenDisplay(NULL);
    if (display == NULL || !XScreenSaverQueryExtension(display, &event_base, &error_base)) return 0;
    saver = XScreenSaverAllocInfo();
    if (saver == NULL) return 0;
    if (!XScreenSaverQueryInfo(display, DefaultRootWindow(display), saver))
    {
        XFree(saver);
        return 0;
    }
    clock_gettime(CLOCK_MONOTONIC, &now);
    info->dwTime = (uint32_t)((uint64_t)now.tv_sec * 1000 + now.tv_nsec / 1000000 - saver->idle);
    XFree(saver);
    return 1;
}

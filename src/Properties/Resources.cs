/*
 * Each icon property hands its name to one loader, which builds the manifest resource name and
 * decodes that PNG stream into a Bitmap.
 */
using System.Drawing;

namespace MyTube.Properties
{
    /// <summary>
    /// The control bar's icons, embedded in MediaPlayer.dll from src/Resources. Each read gives a
    /// new Bitmap.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap play { get { return Load("play"); } }
        internal static Bitmap pause { get { return Load("pause"); } }
        internal static Bitmap stop { get { return Load("stop"); } }
        internal static Bitmap volume { get { return Load("volume"); } }
        internal static Bitmap volume_mute { get { return Load("volume_mute"); } }
        internal static Bitmap fullscreen { get { return Load("fullscreen"); } }
        internal static Bitmap fullscreen_exit { get { return Load("fullscreen_exit"); } }
        internal static Bitmap camera { get { return Load("camera"); } }

        private static Bitmap Load(string name)
        {
            // The name must match the embedded resource exactly, so "play" becomes
            // "MyTube.Properties.play.png"; if no resource has that name, the stream is null and
            // the Bitmap constructor throws.
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("MyTube.Properties." + name + ".png"));
        }
    }
}

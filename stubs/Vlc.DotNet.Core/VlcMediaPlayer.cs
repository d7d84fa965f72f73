// Stand-in for Vlc.DotNet.Core, which no package registry here serves. It holds only what
// src/MediaPlayer.cs calls, and hands the work on to LibVLCSharp and the machine's libvlc.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using LibVLCSharp.Shared;
using Vlc.DotNet.Core.Interops.Signatures;

namespace Vlc.DotNet.Core.Interops.Signatures
{
    /// <summary>
    /// The player's states, in libvlc's order.
    /// </summary>
    public enum MediaStates
    {
        NothingSpecial, Opening, Buffering, Playing, Paused, Stopped, Ended, Error
    }
}

namespace Vlc.DotNet.Core
{
    public class VlcMediaPlayerPlayingEventArgs : EventArgs { }
    public class VlcMediaPlayerPausedEventArgs : EventArgs { }
    public class VlcMediaPlayerStoppedEventArgs : EventArgs { }
    public class VlcMediaPlayerEndReachedEventArgs : EventArgs { }

    public class VlcMediaPlayerLengthChangedEventArgs : EventArgs
    {
        public VlcMediaPlayerLengthChangedEventArgs(long newLength) { this.NewLength = newLength; }
        /// <summary>The media's length in milliseconds.</summary>
        public long NewLength { get; private set; }
    }

    public class VlcMediaPlayerTimeChangedEventArgs : EventArgs
    {
        public VlcMediaPlayerTimeChangedEventArgs(long newTime) { this.NewTime = newTime; }
        /// <summary>The position in milliseconds.</summary>
        public long NewTime { get; private set; }
    }

    /// <summary>
    /// Mute and volume of a player.
    /// </summary>
    public class VlcAudio
    {
        private readonly LibVLCSharp.Shared.MediaPlayer player;

        internal VlcAudio(LibVLCSharp.Shared.MediaPlayer player) { this.player = player; }

        public bool IsMute { get { return this.player.Mute; } }
        public int Volume { get { return this.player.Volume; } set { this.player.Volume = value; } }
        public void ToggleMute() { this.player.ToggleMute(); }
    }

    public class VlcMediaPlayer
    {
        private static readonly bool IsWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        private readonly LibVLC libVlc;
        private readonly LibVLCSharp.Shared.MediaPlayer player;
        // libvlc raises its events on its own threads and waits for the handlers, so a handler
        // that waits for the UI thread while the UI thread waits in Stop would hang both. The
        // events are queued instead and raised, in order, on one thread of their own.
        private readonly BlockingCollection<Action> events = new BlockingCollection<Action>();

        public event EventHandler<VlcMediaPlayerPlayingEventArgs> Playing;
        public event EventHandler<VlcMediaPlayerPausedEventArgs> Paused;
        public event EventHandler<VlcMediaPlayerStoppedEventArgs> Stopped;
        public event EventHandler<VlcMediaPlayerEndReachedEventArgs> EndReached;
        public event EventHandler<VlcMediaPlayerLengthChangedEventArgs> LengthChanged;
        public event EventHandler<VlcMediaPlayerTimeChangedEventArgs> TimeChanged;

        /// <summary>
        /// libvlc is loaded from vlcLibDirectory on Windows; elsewhere from the system's library path.
        /// </summary>
        public VlcMediaPlayer(DirectoryInfo vlcLibDirectory)
        {
            LibVLCSharp.Shared.Core.Initialize(IsWindows && vlcLibDirectory != null ? vlcLibDirectory.FullName : null);
            // Without OpenGL, libvlc draws into a child window of its own, stacked above the host
            // window's other children; OpenGL would draw into the host window, under them.
            this.libVlc = new LibVLC("--gl=none", "--gles2=none");
            this.player = new LibVLCSharp.Shared.MediaPlayer(this.libVlc);
            this.Audio = new VlcAudio(this.player);

            this.player.Playing += (s, e) => this.events.Add(() => this.Playing?.Invoke(this, new VlcMediaPlayerPlayingEventArgs()));
            this.player.Paused += (s, e) => this.events.Add(() => this.Paused?.Invoke(this, new VlcMediaPlayerPausedEventArgs()));
            this.player.Stopped += (s, e) => this.events.Add(() => this.Stopped?.Invoke(this, new VlcMediaPlayerStoppedEventArgs()));
            this.player.EndReached += (s, e) => this.events.Add(() => this.EndReached?.Invoke(this, new VlcMediaPlayerEndReachedEventArgs()));
            this.player.LengthChanged += (s, e) => this.events.Add(() => this.LengthChanged?.Invoke(this, new VlcMediaPlayerLengthChangedEventArgs(e.Length)));
            this.player.TimeChanged += (s, e) => this.events.Add(() => this.TimeChanged?.Invoke(this, new VlcMediaPlayerTimeChangedEventArgs(e.Time)));

            Thread raiser = new Thread(() =>
            {
                foreach (Action raise in this.events.GetConsumingEnumerable())
                {
                    raise();
                }
            });
            raiser.IsBackground = true;
            raiser.Start();
        }

        public VlcAudio Audio { get; private set; }

        public MediaStates State { get { return (MediaStates)this.player.State; } }

        /// <summary>The position in milliseconds.</summary>
        public long Time { get { return this.player.Time; } set { this.player.Time = value; } }

        /// <summary>
        /// The window that the video is drawn into.
        /// </summary>
        public IntPtr VideoHostControlHandle
        {
            get { return this.player.Hwnd; }
            set
            {
                if (IsWindows) this.player.Hwnd = value;
                else this.player.XWindow = (uint)value.ToInt64();
            }
        }

        public void SetMedia(FileInfo media, params string[] options)
        {
            using (Media next = new Media(this.libVlc, media.FullName, FromType.FromPath, options))
            {
                this.player.Media = next;
            }
        }

        public void Play() { this.player.Play(); }
        public void Pause() { this.player.Pause(); }
        public void Stop() { this.player.Stop(); }

        public void TakeSnapshot(FileInfo file)
        {
            this.player.TakeSnapshot(0, file.FullName, 0, 0);
        }
    }
}

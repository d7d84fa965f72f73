/*
 * Integration tests drive the MediaPlayer control against real libvlc and a short clip. Host
 * builds a visible form, gives the control a docked panel as its parent and calls Init, then sets
 * downloaded and the media in that order; it tears down by stopping and waiting for the total
 * label to reset. The tests reach private fields by reflection and raise WinForms events through
 * the protected On methods. They then pump the message loop with WaitFor until libvlc's
 * asynchronous state changes show up on the UI thread.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MetroFramework;
using MetroFramework.Components;
using MetroFramework.Controls;
using Vlc.DotNet.Core;
using Vlc.DotNet.Core.Interops.Signatures;
using Xunit;

// One UI thread at a time: the player's events are Invoked onto the thread that made the form.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MediaPlayer.Tests
{
    /// <summary>
    /// A caller's form with the control in a docked panel, played on tests/clip.mp4 (6 s).
    /// </summary>
    internal sealed class Host : IDisposable
    {
        /// <summary>
        /// Disposing the form in Dispose also disposes the panel, since it is in the form's
        /// Controls, and with it whatever the control placed there.
        /// </summary>
        public readonly Form Form = new Form();
        public readonly Panel Parent = new Panel();
        public readonly MediaPlayer Player = new MediaPlayer();

        /// <summary>
        /// A static constructor runs once before the first Host is made, so both settings hold for
        /// every test in the process.
        /// </summary>
        static Host()
        {
            // The player's events come off the UI thread: touching a control there throws, as it
            // does on Windows under a debugger.
            Control.CheckForIllegalCrossThreadCalls = true;
            // libvlc's mute and volume need a working sound output; a machine without a sound card
            // gets ALSA's null device.
            Environment.SetEnvironmentVariable("ALSA_CONFIG_PATH", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "asound.conf"));
        }

        /// <summary>
        /// The form is shown before the control is set up, so the panel already has a window handle
        /// when Init and SetMedia run. A null style manager leaves the control on its defaults,
        /// which the first test checks are Blue.
        /// </summary>
        public Host(MetroStyleManager styleManager = null)
        {
            this.Form.ClientSize = new Size(480, 360);
            this.Parent.Dock = DockStyle.Fill;
            this.Form.Controls.Add(this.Parent);
            this.Form.Show();
            this.Player.parent = this.Parent;
            this.Player.title = "clip";
            this.Player.vlcLibDirectory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            this.Player.metroStyleManager = styleManager;
            this.Player.Init();
            this.Player.downloaded = 100;
            this.Player.SetMedia(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "clip.mp4")), null);
        }

        /// <summary>
        /// This reads a private instance field by its exact name. A renamed field makes GetField
        /// return null and the call throw NullReferenceException, and a wrong T throws
        /// InvalidCastException.
        /// </summary>
        public T Field<T>(string name)
        {
            return (T)typeof(MediaPlayer).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this.Player);
        }

        /// <summary>
        /// The tests poll this player for State, Time and Audio instead of trusting the control's
        /// labels alone.
        /// </summary>
        public VlcMediaPlayer Vlc { get { return this.Field<VlcMediaPlayer>("player"); } }

        /// <summary>The control bar's button whose tool tip is the text given.</summary>
        public PictureBox Button(string toolTip)
        {
            MetroToolTip tip = this.Field<MetroToolTip>("toolTip");
            // Single needs exactly one picture box in the bar with that tool tip; none or two
            // throws InvalidOperationException.
            return this.Field<Panel>("panelControls").Controls.OfType<PictureBox>().Single(p => tip.GetToolTip(p) == toolTip);
        }

        /// <summary>Raises a control's event the way WinForms does, through its protected On method.</summary>
        public static void Raise(Control control, string onEvent, EventArgs e)
        {
            // GetMethod matches the parameter type exactly, so e must be the type the On method
            // declares, such as MouseEventArgs for OnMouseDown. The handlers then run
            // synchronously on the calling thread.
            control.GetType().GetMethod(onEvent, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        public static void Click(Control control)
        {
            Raise(control, "OnClick", EventArgs.Empty);
        }

        /// <summary>Pumps the UI thread until the condition holds, or fails after the timeout.</summary>
        public static void WaitFor(Func<bool> condition, string what, int timeoutMs = 10000)
        {
            // The deadline is checked only after the condition fails, so a condition that already
            // holds returns at once, whatever the timeout.
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                // DoEvents lets the handlers that the control Invokes from libvlc's event thread
                // run here on the UI thread; without it, every wait on a label would time out.
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        public void PlayUntilPlaying()
        {
            this.Player.Play();
            // It also waits for the time bar's Maximum to turn positive, so later seeks and time
            // checks can rely on a known length (6 for this clip).
            WaitFor(() => this.Vlc.State == MediaStates.Playing && this.Field<MetroTrackBar>("trackTime").Maximum > 0, "playing");
        }

        public void Dispose()
        {
            // The Stopped handler Invokes onto the controls, so it runs before they go.
            this.Player.Stop();
            // The stop test shows the total label is set last, so once it reads --:--:-- the
            // handler has finished with the controls and the form can go.
            WaitFor(() => this.Field<Label>("lblTotalTime").Text == "--:--:--", "stopped");
            this.Form.Dispose();
        }
    }

    /// <summary>
    /// Each test builds its own Host in a using block, so Stop and the disposal run even when an
    /// assert fails.
    /// </summary>
    public class MediaPlayerTests
    {
        /// <summary>
        /// The assert needs the centre pixel to lie inside the icon's shape, where the tint has the
        /// brush's colour at full alpha; the cast throws if the image is not a Bitmap.
        /// </summary>
        private static Color IconColor(PictureBox picture)
        {
            return ((Bitmap)picture.Image).GetPixel(picture.Image.Width / 2, picture.Image.Height / 2);
        }

        [Fact]
        public void InitEmbedsTheBarsAndTintsTheIcons()
        {
            using (Host host = new Host())
            {
                Panel panelControls = host.Field<Panel>("panelControls");
                // The video panel, the control bar and the progress bar are all placed straight
                // into the caller's panel.
                Assert.Same(host.Parent, host.Field<Panel>("panelVLC").Parent);
                Assert.Same(host.Parent, panelControls.Parent);
                Assert.Same(host.Parent, host.Field<MetroProgressBar>("progress").Parent);
                // The bar holds five picture-box buttons and exactly one track bar, the volume bar
                // as the volume test shows; trackTime lies between the two time labels.
                Assert.Equal(5, panelControls.Controls.OfType<PictureBox>().Count());
                Assert.Single(panelControls.Controls.OfType<MetroTrackBar>());
                MetroTrackBar trackTime = host.Field<MetroTrackBar>("trackTime");
                Assert.True(trackTime.Left >= host.Field<Label>("lblElapsedTime").Right);
                Assert.True(trackTime.Right <= host.Field<Label>("lblTotalTime").Left);
                // No style manager: Blue on the Light theme.
                Assert.Equal(MetroBrushes.Blue.Color.ToArgb(), IconColor(host.Button("Stop")).ToArgb());
            }
            // A second Host with a red style manager shows that the icon tint follows the
            // manager's Style.
            MetroStyleManager red = new MetroStyleManager();
            red.Style = MetroColorStyle.Red;
            using (Host host = new Host(red))
            {
                Assert.Equal(MetroBrushes.Red.Color.ToArgb(), IconColor(host.Button("Stop")).ToArgb());
            }
        }

        [Fact]
        public void PlayFollowsLengthAndTimeAndResetsAtTheEnd()
        {
            using (Host host = new Host())
            {
                Label elapsed = host.Field<Label>("lblElapsedTime");
                Label total = host.Field<Label>("lblTotalTime");
                MetroTrackBar trackTime = host.Field<MetroTrackBar>("trackTime");
                host.PlayUntilPlaying();
                // The 6 s clip gives 00:00:06 and a Maximum of 6, so the time bar counts whole
                // seconds.
                Host.WaitFor(() => total.Text == "00:00:06" && trackTime.Maximum == 6, "the length");
                // After about 2 s of play, the label and the bar agree: 00:00:02 and Value 2.
                Host.WaitFor(() => elapsed.Text == "00:00:02" && trackTime.Value == 2, "the time");
                // Play is left to run out. At the end the player reports Stopped and both labels
                // reset, and the bar's Value is back to 0.
                Host.WaitFor(() => host.Vlc.State == MediaStates.Stopped && elapsed.Text == "--:--:--" && total.Text == "--:--:--", "the end");
                Assert.Equal(0, trackTime.Value);
            }
        }

        [Fact]
        public void PlayButtonTogglesPlayingAndPaused()
        {
            using (Host host = new Host())
            {
                PictureBox picPlay = host.Field<PictureBox>("picPlay");
                MetroToolTip toolTip = host.Field<MetroToolTip>("toolTip");
                host.PlayUntilPlaying();
                // The tool tip changes only once the Playing event reaches the UI thread, a moment
                // after libvlc's own state.
                Host.WaitFor(() => toolTip.GetToolTip(picPlay) == "Pause", "the pause tool tip");
                Image pauseImage = picPlay.Image;
                Host.Click(picPlay);
                Host.WaitFor(() => host.Vlc.State == MediaStates.Paused && toolTip.GetToolTip(picPlay) == "Play", "paused");
                // Tag holds the button's state: 1 while paused, with the tool tip offering Play,
                // and 0 while playing.
                Assert.Equal(1, picPlay.Tag);
                // The image is replaced with another object, not redrawn in place.
                Assert.NotSame(pauseImage, picPlay.Image);
                Host.Click(picPlay);
                Host.WaitFor(() => host.Vlc.State == MediaStates.Playing && toolTip.GetToolTip(picPlay) == "Pause", "playing again");
                Assert.Equal(0, picPlay.Tag);
                // pause() is the public call, which works apart from the button.
                host.Player.pause();
                Host.WaitFor(() => host.Vlc.State == MediaStates.Paused, "pause()");
            }
        }

        [Fact]
        public void StopResetsTheBarsAndLabels()
        {
            using (Host host = new Host())
            {
                // At 50 the progress bar is visible before the stop, which gives meaning to the
                // check that it is hidden afterwards.
                host.Player.downloaded = 50;
                host.PlayUntilPlaying();
                Host.WaitFor(() => host.Field<MetroTrackBar>("trackTime").Value >= 1, "the time");
                Host.Click(host.Button("Stop"));
                // The Stopped handler sets the total label last.
                Host.WaitFor(() => host.Field<Label>("lblTotalTime").Text == "--:--:--", "the total label");
                Assert.Equal(MediaStates.Stopped, host.Vlc.State);
                Assert.Equal("--:--:--", host.Field<Label>("lblElapsedTime").Text);
                Assert.Equal(0, host.Field<MetroTrackBar>("trackTime").Value);
                // After a stop the play button is back in its Play state, Tag 1.
                Assert.Equal(1, host.Field<PictureBox>("picPlay").Tag);
                Assert.False(host.Field<MetroProgressBar>("progress").Visible);
                // Play again after a stop, then the public Stop. The state is read with no wait,
                // so libvlc must report Stopped as soon as Stop returns.
                host.PlayUntilPlaying();
                host.Player.Stop();
                Assert.Equal(MediaStates.Stopped, host.Vlc.State);
            }
        }

        [Fact]
        public void VolumeButtonTogglesMuteAndTheBarSetsTheVolume()
        {
            using (Host host = new Host())
            {
                PictureBox picVolume = host.Field<PictureBox>("picVolume");
                host.PlayUntilPlaying();
                // libvlc reports a volume of -1 until an audio output exists, so this waits for
                // one, ALSA's null device on a machine without sound.
                Host.WaitFor(() => host.Vlc.Audio.Volume >= 0, "the audio output");
                // libvlc reports the mute a moment after it is asked for.
                Host.Click(picVolume);
                Host.WaitFor(() => host.Vlc.Audio.IsMute, "the mute");
                // Tag 1 marks the muted icon.
                Assert.Equal(1, picVolume.Tag);
                // Paused and muted: the icon goes back to the volume one as the mute is undone.
                host.Player.pause();
                Host.WaitFor(() => host.Vlc.State == MediaStates.Paused, "paused");
                Host.Click(picVolume);
                Host.WaitFor(() => !host.Vlc.Audio.IsMute, "the mute undone");
                // Tag is 0 again after unmuting while paused.
                Assert.Equal(0, picVolume.Tag);

                MetroTrackBar trackVolume = host.Field<Panel>("panelControls").Controls.OfType<MetroTrackBar>().Single();
                // The volume bar starts at 100. The stub track bar clamps Value to Maximum, so 150
                // reaching libvlc shows that the bar's Maximum is at least 150.
                Assert.Equal(100, trackVolume.Value);
                trackVolume.Value = 150;
                Host.WaitFor(() => host.Vlc.Audio.Volume == 150, "the volume");
            }
        }

        [Fact]
        public void ReleasingTheSeekBarSeeksBelowTheDownloadedPart()
        {
            using (Host host = new Host())
            {
                // Half downloaded: with the 6 s clip, every second past 3 lies outside the
                // downloaded part.
                host.Player.downloaded = 50;
                MetroTrackBar trackTime = host.Field<MetroTrackBar>("trackTime");
                host.PlayUntilPlaying();
                // Pausing keeps the position at the seek target while it is compared.
                host.Player.pause();
                Host.WaitFor(() => host.Vlc.State == MediaStates.Paused, "paused");
                Action<int> release = second =>
                {
                    // This x maps back to the given second through the stub's ValueAt, which
                    // subtracts half the 6-pixel thumb and scales by Width - 6. With Width 206 and
                    // Maximum 6, second 2 gives x = 3 + 2*200/6 = 69, and (69 - 3) * 6 / 200 =
                    // 1.98 rounds to 2.
                    int x = 3 + second * (trackTime.Width - 6) / trackTime.Maximum;
                    // Down starts the drag and sets Value; up sets it again and raises Scroll with
                    // ThumbPosition and that Value.
                    Host.Raise(trackTime, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, 5, 0));
                    Host.Raise(trackTime, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x, 5, 0));
                };
                release(2);
                // libvlc lands near, not exactly on, the requested time, so 300 ms either side of
                // 2000 ms is accepted.
                Host.WaitFor(() => Math.Abs(host.Vlc.Time - 2000) < 300, "the seek to 2 s");
                // 4 s of 6 is past the downloaded half: refused.
                release(4);
                // No event marks a refused seek, so the test waits half a second and checks that
                // the time is still near 2 s.
                System.Threading.Thread.Sleep(500);
                Assert.True(Math.Abs(host.Vlc.Time - 2000) < 300);
            }
        }

        [Fact]
        public void DownloadedSetsTheBarAndHidesItAtHundred()
        {
            using (Host host = new Host())
            {
                MetroProgressBar progress = host.Field<MetroProgressBar>("progress");
                // The setter acts on the progress bar at once, with no event to wait for: 40 shows
                // as Value 40, and 100 hides the bar.
                host.Player.downloaded = 40;
                Assert.Equal(40, progress.Value);
                Assert.True(progress.Visible);
                host.Player.downloaded = 100;
                Assert.False(progress.Visible);
            }
        }

        [Fact]
        public void FullscreenMovesTheBarsIntoAMaximizedFormAndBack()
        {
            using (Host host = new Host())
            {
                Panel panelVLC = host.Field<Panel>("panelVLC");
                PictureBox picFullscreen = host.Field<PictureBox>("picFullscreen");
                Host.Click(picFullscreen);
                // IsType requires exactly Form, and the fullscreen form has no border.
                Form fullscreen = Assert.IsType<Form>(panelVLC.Parent);
                Assert.Equal(FormBorderStyle.None, fullscreen.FormBorderStyle);
                Assert.Same(fullscreen, host.Field<Panel>("panelControls").Parent);
                Assert.Same(fullscreen, host.Field<MetroProgressBar>("progress").Parent);
                Assert.Equal(1, picFullscreen.Tag);
                // Escape reaches the track bars, which hold the focus.
                Host.Raise(host.Field<MetroTrackBar>("trackTime"), "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.Escape));
                // Escape puts the bars back in the caller's panel and disposes the fullscreen
                // form.
                Assert.Same(host.Parent, panelVLC.Parent);
                Assert.Same(host.Parent, host.Field<Panel>("panelControls").Parent);
                Assert.True(fullscreen.IsDisposed);
                // A double click on the video, then the button again.
                Host.Raise(host.Field<Panel>("panelTransparent"), "OnDoubleClick", EventArgs.Empty);
                Assert.IsType<Form>(panelVLC.Parent);
                Host.Click(picFullscreen);
                Assert.Same(host.Parent, panelVLC.Parent);
                // Tag follows the mode: 1 in fullscreen and 0 after leaving it.
                Assert.Equal(0, picFullscreen.Tag);
            }
        }

        [Fact]
        public void CameraButtonSavesTheFrameInTheSnapshotFolder()
        {
            using (Host host = new Host())
            {
                // A new empty folder for each run makes the clip_*.jpg count reflect only this
                // test's snapshot.
                string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                host.Player.snapShotLocation = folder;
                host.PlayUntilPlaying();
                // At least 1 s of play ensures there is a decoded frame to save.
                Host.WaitFor(() => host.Field<MetroTrackBar>("trackTime").Value >= 1, "a frame");
                Host.Click(host.Button("Take SnapShot"));
                // The file name starts with the title that Host set, clip, then an underscore. The
                // wait lets the file appear some time after the click.
                Host.WaitFor(() => Directory.GetFiles(folder, "clip_*.jpg").Length == 1, "the snapshot", 5000);
                // The recursive delete removes the snapshot together with the folder.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void IdleInputHidesTheControlBarWhilePlaying()
        {
            using (Host host = new Host())
            {
                Panel panelControls = host.Field<Panel>("panelControls");
                host.PlayUntilPlaying();
                // Moving the pointer, away from the player, is input.
                Cursor.Position = new Point(1200, 1000);
                DateTime input = DateTime.Now;
                Host.WaitFor(() => !panelControls.Visible, "the bar to hide", 5000);
                // The bar hides about 3 s after the last input; the range leaves room for the
                // polling steps.
                Assert.InRange((DateTime.Now - input).TotalSeconds, 2.9, 4.5);
                host.Player.pause();
                // Pausing brings the bar back within 2 s, so it stays hidden only while playing.
                Host.WaitFor(() => panelControls.Visible, "the bar after pause()", 2000);
            }
        }
    }
}

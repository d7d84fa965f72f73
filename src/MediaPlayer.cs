/*
 * Wraps a VLC-based player in WinForms controls that it builds at runtime inside a host control.
 * The controls are a video area, a bottom bar with play, stop, mute, volume, seek, snapshot and
 * fullscreen buttons, and a download progress bar. Callers set parent, vlcLibDirectory and
 * optionally metroStyleManager, title and snapShotLocation, then call Init, then SetMedia and
 * Play. Player events reach Player_Status, Player_TimeChanged and Player_LengthChanged, which
 * update icons, labels and the seek bar through Invoke. A 100 ms timer, enabled on play, hides the
 * bar and cursor after three idle seconds and disables itself once playback is no longer running.
 */
using MediaPlayer.Classes;
using MetroFramework;
using MetroFramework.Components;
using MetroFramework.Controls;
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Vlc.DotNet.Core;
using Vlc.DotNet.Core.Interops.Signatures;

namespace MediaPlayer
{
    /// <summary>
    /// Not a control itself: Init adds its panels and progress bar to the parent control, and the
    /// rest of the controls are nested inside those panels.
    /// </summary>
    public class MediaPlayer
    {
        //set controls
        private MetroStyleManager styleManager = new MetroStyleManager();
        /// <summary>
        /// Download progress in percent, from 0 to 100, docked under the control bar and driven
        /// only by the downloaded setter and PicStop_Click.
        /// </summary>
        private MetroProgressBar progress = new MetroProgressBar();
        /// <summary>
        /// Seek bar whose units are whole seconds. Player_LengthChanged sets its Maximum and
        /// Player_TimeChanged sets its Value.
        /// </summary>
        private MetroTrackBar trackTime = new MetroTrackBar();
        private MetroToolTip toolTip = new MetroToolTip();

        //set controls
        private Panel panelControls = new Panel();
        private Panel panelVLC = new Panel();
        /// <summary>
        /// Fills panelVLC on top of the video. It takes the double-click that toggles fullscreen
        /// and the hover events used by the idle check.
        /// </summary>
        private Panel panelTransparent = new Panel();
        /// <summary>
        /// Strip at the top of the control bar holding the seek bar with the elapsed time at its
        /// left and the total time at its right.
        /// </summary>
        private Panel paneltimeControls = new Panel();
        private PictureBox picVolume = new PictureBox();
        private PictureBox picFullscreen = new PictureBox();
        /// <summary>
        /// Tag is an int: the click handlers set 1 when they show the play icon and 0 when they
        /// show the pause icon, and PicStop_Click reads it back.
        /// </summary>
        private PictureBox picPlay = new PictureBox();
        private Label lblTotalTime = new Label();
        private Label lblElapsedTime = new Label();
        /// <summary>
        /// Runs TimerChkIdle_Tick every 100 ms. It is enabled by Play and PicPlay_Click and
        /// disables itself once playback is not running.
        /// </summary>
        private System.Windows.Forms.Timer timerChkIdle = new System.Windows.Forms.Timer();
        /// <summary>
        /// Downloaded percentage. TrackTime_Scroll refuses to seek at or past this point.
        /// </summary>
        private int _downloaded;
        private VlcMediaPlayer player;
        /// <summary>
        /// Accent colour used to tint every icon. Init must set it before InitializeComponent runs,
        /// since every icon is built with brush.Color.
        /// </summary>
        private SolidBrush brush;
        /// <summary>
        /// hoverOnPlayer is true while the pointer rests on one of this player's controls, and the
        /// cursor is hidden only then. mouseIsHide records that this class hid the cursor, so each
        /// Cursor.Show pairs with one Cursor.Hide.
        /// </summary>
        private bool hoverOnPlayer = false, mouseIsHide = false;

        //get attributs
        public string title { get; set; }
        /// <summary>
        /// Folder for snapshots. If null or empty when a snapshot is taken, it is replaced by the
        /// user's Pictures folder and kept.
        /// </summary>
        public string snapShotLocation { get; set; }
        /// <summary>
        /// Host control that receives the panels. It must be set before Init, because
        /// InitializeComponent adds controls to it.
        /// </summary>
        public Control parent { get; set; }
        /// <summary>
        /// Optional. When null, Init styles the controls with its own manager set to Blue on Light.
        /// </summary>
        public MetroStyleManager metroStyleManager { get; set; }
        /// <summary>
        /// Folder passed to the VlcMediaPlayer constructor in Init.
        /// </summary>
        public DirectoryInfo vlcLibDirectory { get; set; }
        /// <summary>
        /// Setting it moves the progress bar to the value. The bar is shown while below 100 and
        /// hidden at 100 or more.
        /// </summary>
        public int downloaded
        {
            get { return _downloaded; }
            set
            {
                _downloaded = value;
                progress.Value = _downloaded;
                if (_downloaded >= 100) progress.Visible = false;
                else progress.Visible = true;
            }
        }

        /// <summary>
        /// Does no setup. All controls and the player are created in Init.
        /// </summary>
        public MediaPlayer()
        {
        }

        /// <summary>
        /// Attached to the transparent panel and to every control in the bar. Leave events clear
        /// the flag again.
        /// </summary>
        private void MediaControls_MouseHover(object sender, EventArgs e)
        {
            this.hoverOnPlayer = true;
        }

        private void MediaControls_MouseLeave(object sender, EventArgs e)
        {
            this.hoverOnPlayer = false;
        }

        /// <summary>
        /// Toggles by the player's state. Only Playing pauses, and any other state (Paused,
        /// Stopped, Ended and so on) calls Play. Exceptions are swallowed.
        /// </summary>
        private void PicPlay_Click(object sender, EventArgs e)
        {
            // Before Init the player is null and the click does nothing.
            if (this.player == null) return;
            try
            {
                if (this.player.State == MediaStates.Playing)
                {
                    this.player.Pause();
                    // Pausing turns the idle timer off directly. The tick handler restores the bar
                    // when it sees a paused state, so a tick still pending is harmless.
                    this.timerChkIdle.Enabled = false;
                    this.picPlay.Image = ImgHelper.ChangeImgColor(MyTube.Properties.Resources.play, this.brush.Color);
                    this.picPlay.Tag = 1;
                }
                else
                {
                    this.player.Play();
                    this.timerChkIdle.Enabled = true;
                    this.picPlay.Image = ImgHelper.ChangeImgColor(MyTube.Properties.Resources.pause, this.brush.Color);
                    this.picPlay.Tag = 0;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Saves the current video frame as a .jpg through the player. Any failure, such as a
        /// missing folder, is swallowed.
        /// </summary>
        private void PicSnapshot_Click(object sender, EventArgs e)
        {
            if (this.player == null) return;
            try
            {
                if (string.IsNullOrEmpty(this.snapShotLocation))
                    this.snapShotLocation = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

                // The file name is title, then the local time, as .jpg. The time fields have fixed
                // widths and a 24-hour hour, so snapshots taken in different seconds get different
                // names.
                FileInfo destination = new FileInfo(Path.Combine(this.snapShotLocation, this.title + "_" + DateTime.Now.ToString("ddMMyyHHmmss") + ".jpg"));
                this.player.TakeSnapshot(destination);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stops playback, shows the play icon if the pause icon was showing, and hides the
        /// download bar.
        /// </summary>
        private void PicStop_Click(object sender, EventArgs e)
        {
            if (this.player == null) return;
            try
            {
                this.player.Stop();
                // Tag is unboxed as int, which matches every value this class assigns to it.
                if ((int)this.picPlay.Tag == 0)
                {
                    this.picPlay.Image = ImgHelper.ChangeImgColor(MyTube.Properties.Resources.play, this.brush.Color);
                    this.picPlay.Tag = 1;
                }
                // The bar stays hidden until downloaded is set again to a value below 100.
                this.progress.Visible = false;
            }
            catch
            {
            }
        }

        private void PicVolume_Click(object sender, EventArgs e)
        {
            if (this.player == null) return;
            try
            {
                // With C# precedence, the non short-circuit | binds tighter than &&. So the test
                // reads: (Playing or Paused) and not muted. The icon is chosen before ToggleMute
                // runs, so it shows the state after the toggle.
                if (this.player.State == MediaStates.Playing | this.player.State == MediaStates.Paused && !this.player.Audio.IsMute)
                {
                    // Tag 1 marks the muted icon and Tag 0 the normal one.
                    this.picVolume.Image = ImgHelper.ChangeImgColor(MyTube.Properties.Resources.volume_mute, this.brush.Color);
                    this.picVolume.Tag = 1;
                }
                else
                {
                    this.picVolume.Image = ImgHelper.ChangeImgColor(MyTube.Properties.Resources.volume, this.brush.Color);
                    this.picVolume.Tag = 0;
                }
                this.player.Audio.ToggleMute();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Moves the video panel, the control bar and the progress bar between the host and a
        /// borderless, maximized, topmost form. Fullscreen is detected by the panel's parent being
        /// exactly of type Form, which is what the else branch creates. Layout of the host is
        /// suspended around the move.
        /// </summary>
        private void Fullscreen_Toggle(object sender, EventArgs e)
        {
            this.parent.SuspendLayout();
            if (this.panelVLC.Parent.GetType() == typeof(Form))
            {
                Form frm = (Form)this.panelVLC.Parent;
                frm.SuspendLayout();
                // The panels are moved back before the form is closed and disposed. Disposing a
                // form disposes its child controls, so they must leave it first.
                this.panelVLC.Parent = this.parent;
                this.panelControls.Parent = this.parent;
                this.progress.Parent = this.parent;
                frm.Close();
                frm.Dispose();
                this.picFullscreen.Image = ImgHelper.ChangeImgColor(MyTube.Properties.Resources.fullscreen, this.brush.Color);
                this.picFullscreen.Tag = 0;
                this.toolTip.SetToolTip(this.picFullscreen, "FullScreen");
            }
            else
            {
                Form frm = new Form();
                this.SetDoubleBuffered(frm);
                frm.BackColor = Color.Black;
                frm.FormBorderStyle = FormBorderStyle.None;
                frm.ShowInTaskbar = false;
                frm.TopMost = true;
                frm.WindowState = FormWindowState.Maximized;
                frm.StartPosition = FormStartPosition.CenterScreen;
                frm.Text = this.title;

                // Escape closes fullscreen. The same handler is attached to the volume and seek
                // bars, which may hold keyboard focus.
                frm.PreviewKeyDown += new PreviewKeyDownEventHandler(this.FrmFullscreen_PreviewKeyDown);
                this.panelVLC.Parent = frm;
                this.panelControls.Parent = frm;
                this.progress.Parent = frm;
                frm.Show();
                // The form is not kept in a field. Leaving fullscreen finds it again as panelVLC's
                // parent.
                frm.Visible = true;
                this.picFullscreen.Image = ImgHelper.ChangeImgColor(MyTube.Properties.Resources.fullscreen_exit, this.brush.Color);
                this.picFullscreen.Tag = 1;
            }
            this.parent.ResumeLayout();
        }

        /// <summary>
        /// Escape only leaves fullscreen. The parent check stops it from entering fullscreen when
        /// pressed on the docked player.
        /// </summary>
        private void FrmFullscreen_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Escape && this.panelVLC.Parent.GetType() == typeof(Form))
            {
                Fullscreen_Toggle(null, null);
            }
        }

        /// <summary>
        /// The volume bar runs from 0 to 200 and starts at 100. Its value is handed to the player
        /// as is.
        /// </summary>
        private void TrackVolume_ValueChanged(object sender, EventArgs e)
        {
            if (this.player == null) return;
            try
            {
                MetroTrackBar track = (MetroTrackBar)sender;
                this.player.Audio.Volume = track.Value;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs every 100 ms while enabled. It reads the player without a null check, so the timer
        /// must only be enabled after Init.
        /// </summary>
        private void TimerChkIdle_Tick(object sender, EventArgs e)
        {
            // When the player is not playing, the cursor (if hidden) and controls are restored and
            // the timer stops itself. Otherwise the idle check runs.
            if (this.player.State == MediaStates.Paused 
                || this.player.State == MediaStates.Stopped
                || this.player.State == MediaStates.NothingSpecial)
            {
                if (this.mouseIsHide)
                {
                    Cursor.Show();
                    this.mouseIsHide = false;
                }
                this.panelControls.Visible = true;
                this.timerChkIdle.Enabled = false;
            }
            else
            {
                // cbSize must hold the struct size before the call. dwTime is then filled with the
                // tick count of the last input.
                LASTINPUTINFO info = new LASTINPUTINFO();
                info.cbSize = (uint)Marshal.SizeOf(info);
                if (GetLastInputInfo(ref info))
                {
                    // Idle test: whole seconds since the last keyboard or mouse input anywhere in
                    // the session, compared to 3. The tick counts are subtracted in 32 bits, so
                    // the difference stays right when they wrap. Example: TickCount 10500 and
                    // dwTime 7400 give 3100 ms, which is 3 s, so the controls hide.
                    if ((unchecked(Environment.TickCount - (int)info.dwTime) / 1000) >= 3)
                    {

                        // The bar hides whenever input is idle, but the cursor hides only while it
                        // rests over the player's controls.
                        if (this.hoverOnPlayer && !this.mouseIsHide)
                        {
                            Cursor.Hide();
                            this.mouseIsHide = true;
                        }
                        this.panelControls.Visible = false;
                    }
                    else
                    {
                        if (this.mouseIsHide)
                        {
                            Cursor.Show();
                            this.mouseIsHide = false;
                        }
                        this.panelControls.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Seeks only when the thumb is released, and only within the downloaded part. Example:
        /// Maximum 600 and NewValue 300 give 50 %. With downloaded at 40 the seek is ignored, and
        /// with 60 the time is set to Value × 1000 ms.
        /// </summary>
        private void TrackTime_Scroll(object sender, ScrollEventArgs e)
        {
            if (e.Type != ScrollEventType.ThumbPosition) return;
            if (this.player == null) return;
            if (((double)e.NewValue / this.trackTime.Maximum * 100d) >= this._downloaded) return;
            if (this.player.State == MediaStates.Playing | this.player.State == MediaStates.Paused)
            {
                player.Time = trackTime.Value * 1000;
            }
        }

        /// <summary>
        /// Shared by the Playing, Stopped, Paused and EndReached events. Playing shows the pause
        /// icon, and every other state shows the play icon. Stopped and Ended also reset the seek
        /// bar and both time labels.
        /// </summary>
        private void Player_Status(object sender, EventArgs e)
        {
            if (this.player.State == MediaStates.Playing)
            {
                // Player events may arrive off the UI thread, so control members are set through
                // Invoke.
                this.picPlay.Invoke(new MethodInvoker(delegate
                {
                    this.picPlay.Image = ImgHelper.ChangeImgColor(MyTube.Properties.Resources.pause, this.brush.Color);
                    this.toolTip.SetToolTip(this.picPlay, "Pause");
                }));
            }
            else
            {
                if (this.player.State == MediaStates.Stopped)
                {
                    this.trackTime.Invoke(new MethodInvoker(delegate
                    {
                        this.trackTime.Value = 0;
                    }));
                    this.lblElapsedTime.Invoke(new MethodInvoker(delegate
                    {
                        this.lblElapsedTime.Text = "--:--:--";
                    }));
                    this.lblTotalTime.Invoke(new MethodInvoker(delegate
                    {
                        this.lblTotalTime.Text = "--:--:--";
                    }));
                }
                else if (this.player.State == MediaStates.Ended)
                {
                    try
                    {
                        // Stop runs on a new thread, so this event handler returns without waiting
                        // for it. The later Stopped event comes back through this method.
                        Thread thread = new Thread(() => { this.player.Stop(); });
                        thread.Start();
                    }
                    catch
                    {
                    }
                    this.trackTime.Invoke(new MethodInvoker(delegate
                    {
                        this.trackTime.Value = 0;
                    }));

                    this.lblElapsedTime.Invoke(new MethodInvoker(delegate 
                    {
                        this.lblElapsedTime.Text = "--:--:--";
                    }));
                    this.lblTotalTime.Invoke(new MethodInvoker(delegate
                    {
                        this.lblTotalTime.Text = "--:--:--";
                    }));
                }
                this.picPlay.Invoke(new MethodInvoker(delegate
                {
                    this.picPlay.Image = ImgHelper.ChangeImgColor(MyTube.Properties.Resources.play, this.brush.Color);
                    this.toolTip.SetToolTip(this.picPlay, "Play");
                }));
            }
        }

        /// <summary>
        /// e.NewTime is in milliseconds and the integer division keeps whole seconds. Example:
        /// 65432 ms gives 65, shown as 00:01:05, and the seek bar is set to 65.
        /// </summary>
        private void Player_TimeChanged(object sender, VlcMediaPlayerTimeChangedEventArgs e)
        {
            this.lblElapsedTime.Invoke(new MethodInvoker(delegate
                {
                    this.lblElapsedTime.Text = TimeSpan.FromSeconds(e.NewTime / 1000).ToString(@"hh\:mm\:ss");
                }));
            this.trackTime.Invoke(new MethodInvoker(delegate
                {
                    this.trackTime.Value = (int)TimeSpan.FromSeconds(e.NewTime / 1000).TotalSeconds;
                }));
        }

        /// <summary>
        /// Converts the length in milliseconds to whole seconds for the seek bar. Example: 125500
        /// ms shows 00:02:05 and sets Maximum to 125. Invoke waits for each call, so the partition
        /// count reads the new Maximum.
        /// </summary>
        private void Player_LengthChanged(object sender, VlcMediaPlayerLengthChangedEventArgs e)
        {
            this.lblTotalTime.Invoke(new MethodInvoker(delegate
                {
                    this.lblTotalTime.Text = TimeSpan.FromMilliseconds((long)e.NewLength).ToString(@"hh\:mm\:ss");
                }));
            this.trackTime.Invoke(new MethodInvoker(delegate
                {
                    this.trackTime.Maximum = (int)TimeSpan.FromMilliseconds((long)e.NewLength).TotalSeconds;
                }));
            this.trackTime.Invoke(new MethodInvoker(delegate
            { 
                // One wheel partition per second of media.
                this.trackTime.MouseWheelBarPartitions = this.trackTime.Maximum;
            }));
        }

        /// <summary>
        /// Builds the whole control tree and needs parent and brush to be set. The video panel
        /// fills the host and the 60 px bar and the progress bar dock at the bottom. The play, stop
        /// and volume icons sit at fixed left offsets, and the snapshot and fullscreen icons are
        /// placed from the bar's width at creation and anchored right. Every control forwards hover
        /// and leave to the idle flags. Called only from Init.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetDoubleBuffered(this.panelControls);
            this.SetDoubleBuffered(this.panelVLC);
            this.SetDoubleBuffered(this.panelTransparent);
            this.SetDoubleBuffered(this.paneltimeControls);

            //
            //panelControls
            //
            this.parent.Controls.Add(this.panelVLC);
            this.parent.Controls.Add(this.panelControls);
            this.panelVLC.Controls.Add(this.panelTransparent);
            this.panelControls.Controls.Add(this.paneltimeControls);

            this.panelControls.Dock = DockStyle.Bottom;
            this.panelVLC.Dock = DockStyle.Fill;
            this.panelTransparent.Dock = DockStyle.Fill;

            this.panelControls.Height = 60;
            this.panelControls.Padding = new Padding(0, 3, 0, 0);
            this.panelControls.BackColor = Color.White;
            this.panelVLC.RightToLeft = RightToLeft.No;
            this.panelVLC.BackColor = Color.Black;
            this.panelTransparent.BackColor = Color.Transparent;
            this.paneltimeControls.Height = 15;
            this.paneltimeControls.Dock = DockStyle.Top;
            this.panelControls.Visible = true;
            this.panelVLC.Visible = true;
            this.panelTransparent.Visible = true;
            this.paneltimeControls.Visible = true;
            this.panelVLC.BringToFront();
            this.panelTransparent.BringToFront();
            this.panelTransparent.DoubleClick += new EventHandler(this.Fullscreen_Toggle);
            //
            //PanelTransparent
            //
            this.panelTransparent.MouseHover += new EventHandler(this.MediaControls_MouseHover);
            this.panelTransparent.MouseLeave += new EventHandler(this.MediaControls_MouseLeave);
            //
            //panelControls
            //
            this.panelControls.MouseHover += new EventHandler(this.MediaControls_MouseHover);
            this.panelControls.MouseLeave += new EventHandler(this.MediaControls_MouseLeave);
            //
            //paneltimeControls
            //
            this.paneltimeControls.MouseHover += new EventHandler(this.MediaControls_MouseHover);
            this.paneltimeControls.MouseLeave += new EventHandler(this.MediaControls_MouseLeave);

            this.SetDoubleBuffered(this.progress);
            this.progress.StyleManager = styleManager;
            this.progress.ProgressBarStyle = ProgressBarStyle.Continuous;
            this.progress.Value = 0;
            this.progress.Maximum = 100;
            this.progress.Height = 10;
            this.progress.Dock = DockStyle.Bottom;
            this.progress.Visible = true;
            this.parent.Controls.Add(this.progress);


            //
            //picPlay
            //
            this.SetDoubleBuffered(this.picPlay);
            this.picPlay.Size = new Size(16, 16);
            this.picPlay.Tag = 0;
            this.picPlay.SizeMode = PictureBoxSizeMode.Zoom;
            this.picPlay.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            this.picPlay.Location = new Point(20, this.panelControls.Height / 2);
            this.picPlay.Image = ImgHelper.ChangeImgColor(MyTube.Properties.Resources.play, this.brush.Color);
            this.toolTip.SetToolTip(this.picPlay, "Play");
            this.picPlay.MouseLeave += new EventHandler(this.MediaControls_MouseLeave);
            this.picPlay.MouseHover += new EventHandler(this.MediaControls_MouseHover);
            this.picPlay.Click += new EventHandler(this.PicPlay_Click);
            this.panelControls.Controls.Add(this.picPlay);

            //
            //picStop
            //
            PictureBox picStop = new PictureBox();
            this.SetDoubleBuffered(picStop);
            picStop.Size = new Size(16, 16);
            picStop.SizeMode = PictureBoxSizeMode.Zoom;
            picStop.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            picStop.Location = new Point(52, this.panelControls.Height / 2);
            picStop.Image = ImgHelper.ChangeImgColor(MyTube.Properties.Resources.stop, this.brush.Color);
            this.toolTip.SetToolTip(picStop, "Stop");
            picStop.MouseLeave += new EventHandler(this.MediaControls_MouseLeave);
            picStop.MouseHover += new EventHandler(this.MediaControls_MouseHover);
            picStop.Click += new EventHandler(this.PicStop_Click);
            this.panelControls.Controls.Add(picStop);

            //
            //picVolume
            //
            this.SetDoubleBuffered(this.picVolume);
            this.picVolume.Size = new Size(20, 20);
            this.picVolume.Tag = 0;
            this.picVolume.SizeMode = PictureBoxSizeMode.Zoom;
            this.picVolume.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            this.picVolume.Location = new Point(82, this.panelControls.Height / 2 - 1);
            this.picVolume.Image = ImgHelper.ChangeImgColor(MyTube.Properties.Resources.volume, this.brush.Color);
            this.toolTip.SetToolTip(this.picVolume, "Mute");
            this.picVolume.MouseLeave += new EventHandler(this.MediaControls_MouseLeave);
            this.picVolume.MouseHover += new EventHandler(this.MediaControls_MouseHover);
            this.picVolume.Click += new EventHandler(this.PicVolume_Click);
            this.panelControls.Controls.Add(this.picVolume);

            //
            //trackVolume
            //
            MetroTrackBar trackVolume = new MetroTrackBar(0, 200, 100);
            this.SetDoubleBuffered(trackVolume);
            trackVolume.Size = new Size(80, 10);
            trackVolume.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            trackVolume.Location = new Point(112, this.panelControls.Height / 2 + 3);
            trackVolume.UseCustomBackColor = true;
            trackVolume.BackColor = Color.Transparent;
            trackVolume.Theme = this.styleManager.Theme;
            trackVolume.Style = this.styleManager.Style;
            trackVolume.ValueChanged += new EventHandler(this.TrackVolume_ValueChanged);
            trackVolume.PreviewKeyDown += new PreviewKeyDownEventHandler(this.FrmFullscreen_PreviewKeyDown);
            trackVolume.MouseLeave += new EventHandler(this.MediaControls_MouseLeave);
            trackVolume.MouseHover += new EventHandler(this.MediaControls_MouseHover);
            this.toolTip.SetToolTip(trackVolume, "Volume");
            this.panelControls.Controls.Add(trackVolume);

            //
            //trackTime
            //
            this.SetDoubleBuffered(this.trackTime);
            this.trackTime.Size = new Size(80, 15);
            this.trackTime.Location = new Point(0, 0);
            this.trackTime.MouseLeave += new EventHandler(this.MediaControls_MouseLeave);
            this.trackTime.MouseHover += new EventHandler(this.MediaControls_MouseHover);
            this.trackTime.Scroll += new ScrollEventHandler(this.TrackTime_Scroll);
            this.trackTime.PreviewKeyDown += new PreviewKeyDownEventHandler(this.FrmFullscreen_PreviewKeyDown);
            this.trackTime.Dock = DockStyle.Top;
            this.trackTime.UseCustomBackColor = true;
            this.trackTime.BackColor = Color.Transparent;
            this.trackTime.Theme = this.styleManager.Theme;
            this.trackTime.Style = this.styleManager.Style;
            this.trackTime.Minimum = 0;
            this.trackTime.Value = 0;
            this.paneltimeControls.Controls.Add(this.trackTime);

            //
            //lblElapsedTime
            //
            this.SetDoubleBuffered(this.lblElapsedTime);
            this.lblElapsedTime.AutoSize = false;
            this.lblElapsedTime.Size = new Size(60, 15);
            this.lblElapsedTime.Location = new Point(0, 0);
            this.lblElapsedTime.TextAlign = ContentAlignment.TopCenter;
            this.lblElapsedTime.MouseLeave += new EventHandler(this.MediaControls_MouseLeave);
            this.lblElapsedTime.MouseHover += new EventHandler(this.MediaControls_MouseHover);
            this.lblElapsedTime.Dock = DockStyle.Left;
            this.lblElapsedTime.Text = "--:--";
            this.paneltimeControls.Controls.Add(this.lblElapsedTime);

            //
            //lblTotalTime
            //
            this.SetDoubleBuffered(this.lblTotalTime);
            this.lblTotalTime.AutoSize = false;
            this.lblTotalTime.Size = new Size(60, 15);
            this.lblTotalTime.Location = new Point(0, 0);
            this.lblTotalTime.TextAlign = ContentAlignment.TopCenter;
            this.lblTotalTime.MouseLeave += new EventHandler(this.MediaControls_MouseLeave);
            this.lblTotalTime.MouseHover += new EventHandler(this.MediaControls_MouseHover);
            this.lblTotalTime.Dock = DockStyle.Right;
            this.lblTotalTime.Text = "--:--";
            this.paneltimeControls.Controls.Add(this.lblTotalTime);

            //
            //picFullscreen
            //
            this.SetDoubleBuffered(this.picFullscreen);
            this.picFullscreen.Size = new Size(20, 20);
            this.picFullscreen.Tag = 0;
            this.picFullscreen.SizeMode = PictureBoxSizeMode.Zoom;
            this.picFullscreen.Anchor = AnchorStyles.Right | AnchorStyles.Top;
            this.picFullscreen.Location = new Point(this.panelControls.Width - 30, this.panelControls.Height / 2);
            this.picFullscreen.Image = ImgHelper.ChangeImgColor(MyTube.Properties.Resources.fullscreen, this.brush.Color);
            this.toolTip.SetToolTip(this.picFullscreen, "FullScreen");
            this.picFullscreen.MouseLeave += new EventHandler(this.MediaControls_MouseLeave);
            this.picFullscreen.MouseHover += new EventHandler(this.MediaControls_MouseHover);
            this.picFullscreen.Click += new EventHandler(this.Fullscreen_Toggle);
            this.panelControls.Controls.Add(this.picFullscreen);

            //
            //picSnapshot
            //
            PictureBox picSnapshot = new PictureBox();
            this.SetDoubleBuffered(picSnapshot);
            picSnapshot.Size = new Size(20, 20);
            picSnapshot.Tag = 0;
            picSnapshot.SizeMode = PictureBoxSizeMode.Zoom;
            picSnapshot.Anchor = AnchorStyles.Right | AnchorStyles.Top;
            picSnapshot.Location = new Point(this.panelControls.Width - 70, this.panelControls.Height / 2);
            picSnapshot.Image = ImgHelper.ChangeImgColor(MyTube.Properties.Resources.camera, this.brush.Color);
            this.toolTip.SetToolTip(picSnapshot, "Take SnapShot");
            picSnapshot.MouseLeave += new EventHandler(this.MediaControls_MouseLeave);
            picSnapshot.MouseHover += new EventHandler(this.MediaControls_MouseHover);
            picSnapshot.Click += new EventHandler(this.PicSnapshot_Click);
            this.panelControls.Controls.Add(picSnapshot);

            //
            //timerChkIdle
            //
            this.timerChkIdle.Tick += new EventHandler(this.TimerChkIdle_Tick);
            this.timerChkIdle.Interval = 100;

            panelVLC.Refresh();
            panelControls.Refresh();
            panelTransparent.Refresh();
            paneltimeControls.Refresh();
        }

        /// <summary>
        /// DoubleBuffered is a protected property, so it is set through reflection. Any failure is
        /// ignored and the control keeps its default painting.
        /// </summary>
        private void SetDoubleBuffered(Control control)
        {
            try
            {
                control.GetType().InvokeMember("DoubleBuffered", BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.NonPublic, null, control, new object[] { true });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Picks the accent brush from the given style manager, or sets up its own manager as Blue
        /// on Light. It then builds the controls and creates the player, which draws into
        /// panelVLC's window handle. Call it once, after parent and vlcLibDirectory are set.
        /// </summary>
        public void Init()
        {
            if (metroStyleManager != null)
            {
                this.styleManager = this.metroStyleManager;
                switch (this.styleManager.Style)
                {
                    case MetroColorStyle.Black:
                        this.brush = MetroBrushes.Black;
                        break;

                    case MetroColorStyle.White:
                        this.brush = MetroBrushes.White;
                        break;

                    case MetroColorStyle.Silver:
                        this.brush = MetroBrushes.Silver;
                        break;

                    case MetroColorStyle.Blue:
                        this.brush = MetroBrushes.Blue;
                        break;

                    case MetroColorStyle.Green:
                        this.brush = MetroBrushes.Green;
                        break;

                    case MetroColorStyle.Lime:
                        this.brush = MetroBrushes.Lime;
                        break;

                    case MetroColorStyle.Teal:
                        this.brush = MetroBrushes.Teal;
                        break;

                    case MetroColorStyle.Orange:
                        this.brush = MetroBrushes.Orange;
                        break;

                    case MetroColorStyle.Brown:
                        this.brush = MetroBrushes.Brown;
                        break;

                    case MetroColorStyle.Pink:
                        this.brush = MetroBrushes.Pink;
                        break;

                    case MetroColorStyle.Magenta:
                        this.brush = MetroBrushes.Magenta;
                        break;

                    case MetroColorStyle.Purple:
                        this.brush = MetroBrushes.Purple;
                        break;

                    case MetroColorStyle.Red:
                        this.brush = MetroBrushes.Red;
                        break;

                    case MetroColorStyle.Yellow:
                        this.brush = MetroBrushes.Yellow;
                        break;

                    case MetroColorStyle.Custom:
                        this.brush = MetroBrushes.Custom;
                        break;

                    // Any style not listed falls back to blue.
                    default:
                        this.brush = MetroBrushes.Blue;
                        break;
                }
            }
            else
            {
                this.styleManager.Style = MetroColorStyle.Blue;
                this.styleManager.Theme = MetroThemeStyle.Light;
                this.brush = MetroBrushes.Blue;
            }

            this.toolTip.StyleManager = this.styleManager;
            // The brush has to be chosen first, because every icon is tinted with it here.
            this.InitializeComponent();

            this.player = new VlcMediaPlayer(this.vlcLibDirectory);
            // Reading Handle creates the panel's window if it does not exist yet, so the player
            // always gets a valid target.
            this.player.VideoHostControlHandle = panelVLC.Handle;
            this.player.Playing += new EventHandler<VlcMediaPlayerPlayingEventArgs>(this.Player_Status);
            this.player.Stopped += new EventHandler<VlcMediaPlayerStoppedEventArgs>(this.Player_Status);
            this.player.Paused += new EventHandler<VlcMediaPlayerPausedEventArgs>(this.Player_Status);
            this.player.EndReached += new EventHandler<VlcMediaPlayerEndReachedEventArgs>(this.Player_Status);
            this.player.LengthChanged += new EventHandler<VlcMediaPlayerLengthChangedEventArgs>(this.Player_LengthChanged);
            this.player.TimeChanged += new EventHandler<VlcMediaPlayerTimeChangedEventArgs>(this.Player_TimeChanged);
        }

        /// <summary>
        /// Must follow Init, since it uses the player created there. A null option list is passed
        /// on as an empty array.
        /// </summary>
        public void SetMedia(FileInfo mediaFile, string[] mediaOptions)
        {
            if (mediaOptions != null) this.player.SetMedia(mediaFile, mediaOptions);
            else this.player.SetMedia(mediaFile, new string[] { });
        }

        public void Play()
        {
            this.player.Play();
            // The idle timer runs while playing. After Stop or pause its next tick shows the
            // controls again and disables it.
            this.timerChkIdle.Enabled = true;
        }
        
        /// <summary>
        /// Does not touch the timer. Its next tick sees the stopped state, shows the bar and
        /// disables itself.
        /// </summary>
        public void Stop()
        {
            this.player.Stop();
        }
        
        public void pause()
        {
            this.player.Pause();
        }

        /// <summary>
        /// Gives the tick count of the last keyboard or mouse input in the session. Returns false
        /// on failure, and the idle check then skips that tick.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);


        /// <summary>
        /// Mirrors the native struct: two 32-bit unsigned fields, the struct size and the tick
        /// count of the last input.
        /// </summary>
        private struct LASTINPUTINFO
        {
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 cbSize;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dwTime;
            public static readonly int SizeOf = Marshal.SizeOf(typeof(LASTINPUTINFO));
        }

    }
}

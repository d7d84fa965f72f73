// Stand-in for the MetroFramework WinForms library, which no package registry here serves. It holds
// only what src/MediaPlayer.cs calls: the colour and theme styles, a brush per colour, the style
// manager, the tool tip, the progress bar and the track bar.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MetroFramework
{
    public enum MetroColorStyle
    {
        Black, White, Silver, Blue, Green, Lime, Teal, Orange, Brown, Pink, Magenta, Purple, Red, Yellow, Custom
    }

    public enum MetroThemeStyle
    {
        Light, Dark
    }

    /// <summary>
    /// One brush for each colour style, named as the style.
    /// </summary>
    public static class MetroBrushes
    {
        public static readonly SolidBrush Black = new SolidBrush(Color.FromArgb(0, 0, 0));
        public static readonly SolidBrush White = new SolidBrush(Color.FromArgb(255, 255, 255));
        public static readonly SolidBrush Silver = new SolidBrush(Color.FromArgb(192, 192, 192));
        public static readonly SolidBrush Blue = new SolidBrush(Color.FromArgb(0, 120, 215));
        public static readonly SolidBrush Green = new SolidBrush(Color.FromArgb(0, 138, 0));
        public static readonly SolidBrush Lime = new SolidBrush(Color.FromArgb(142, 188, 0));
        public static readonly SolidBrush Teal = new SolidBrush(Color.FromArgb(0, 170, 173));
        public static readonly SolidBrush Orange = new SolidBrush(Color.FromArgb(243, 119, 53));
        public static readonly SolidBrush Brown = new SolidBrush(Color.FromArgb(130, 90, 44));
        public static readonly SolidBrush Pink = new SolidBrush(Color.FromArgb(230, 113, 184));
        public static readonly SolidBrush Magenta = new SolidBrush(Color.FromArgb(255, 0, 148));
        public static readonly SolidBrush Purple = new SolidBrush(Color.FromArgb(124, 65, 153));
        public static readonly SolidBrush Red = new SolidBrush(Color.FromArgb(229, 20, 0));
        public static readonly SolidBrush Yellow = new SolidBrush(Color.FromArgb(227, 162, 26));
        public static readonly SolidBrush Custom = new SolidBrush(Color.FromArgb(100, 100, 100));

        internal static SolidBrush ForStyle(MetroColorStyle style)
        {
            return (SolidBrush)typeof(MetroBrushes).GetField(style.ToString()).GetValue(null);
        }
    }
}

namespace MetroFramework.Components
{
    /// <summary>
    /// In this stub the manager only holds Style and Theme, and setting them redraws nothing;
    /// MetroFramework's manager also pushes them to the controls of its Owner. Here the progress
    /// bar reads Style from its manager at each paint.
    /// </summary>
    public class MetroStyleManager : Component
    {
        public MetroColorStyle Style { get; set; } = MetroColorStyle.Blue;
        public MetroThemeStyle Theme { get; set; } = MetroThemeStyle.Light;
    }

    /// <summary>
    /// This stub is a plain WinForms tool tip: StyleManager is stored but nothing reads it, so tips
    /// are drawn the system's way. MetroFramework's tool tip draws its tips itself in the Metro
    /// colours.
    /// </summary>
    public class MetroToolTip : ToolTip
    {
        public MetroStyleManager StyleManager { get; set; }
    }
}

namespace MetroFramework.Controls
{
    using MetroFramework.Components;

    /// <summary>
    /// A flat progress bar in its style manager's colour. Value is kept as given, and drawn up to
    /// Maximum.
    /// </summary>
    public class MetroProgressBar : Control
    {
        private int value;
        private int maximum = 100;

        public MetroProgressBar()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
        }

        public MetroStyleManager StyleManager { get; set; }
        public ProgressBarStyle ProgressBarStyle { get; set; }

        public int Value
        {
            get { return this.value; }
            // Any value is stored, even below 0 or above Maximum, and only the drawing clamps it.
            // MetroFramework's progress bar derives from the WinForms ProgressBar, whose Value
            // setter throws ArgumentOutOfRangeException outside Minimum to Maximum.
            set { this.value = value; this.Invalidate(); }
        }

        public int Maximum
        {
            get { return this.maximum; }
            set { this.maximum = value; this.Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Color.Gainsboro);
            MetroColorStyle style = this.StyleManager != null ? this.StyleManager.Style : MetroColorStyle.Blue;
            int width = this.maximum > 0 ? (int)((long)this.Width * Math.Max(0, Math.Min(this.value, this.maximum)) / this.maximum) : 0;
            e.Graphics.FillRectangle(MetroBrushes.ForStyle(style), 0, 0, width, this.Height);
        }
    }

    /// <summary>
    /// A flat track bar in its style's colour. Dragging the thumb moves Value; releasing it raises
    /// Scroll with ThumbPosition; the mouse wheel moves Value by (Maximum - Minimum) /
    /// MouseWheelBarPartitions.
    /// </summary>
    public class MetroTrackBar : Control
    {
        private const int ThumbWidth = 6;
        private int minimum = 0;
        private int maximum = 100;
        private int value = 50;
        private bool dragging = false;

        public event EventHandler ValueChanged;
        public event ScrollEventHandler Scroll;

        public MetroTrackBar()
        {
            this.SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.Selectable | ControlStyles.UserPaint
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            this.TabStop = true;
        }

        public MetroTrackBar(int min, int max, int value) : this()
        {
            this.minimum = min;
            this.maximum = max;
            this.value = value;
        }

        public bool UseCustomBackColor { get; set; }
        public MetroThemeStyle Theme { get; set; }
        public MetroColorStyle Style { get; set; } = MetroColorStyle.Blue;
        public int MouseWheelBarPartitions { get; set; } = 10;

        public int Minimum
        {
            get { return this.minimum; }
            set
            {
                this.minimum = value;
                if (this.maximum < value) this.maximum = value;
                this.Value = this.value;
                this.Invalidate();
            }
        }

        public int Maximum
        {
            get { return this.maximum; }
            set
            {
                this.maximum = value;
                if (this.minimum > value) this.minimum = value;
                this.Value = this.value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Kept within Minimum and Maximum; a change raises ValueChanged.
        /// </summary>
        public int Value
        {
            get { return this.value; }
            set
            {
                int kept = Math.Max(this.minimum, Math.Min(this.maximum, value));
                if (kept == this.value) return;
                this.value = kept;
                this.Invalidate();
                this.ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private int ValueAt(int x)
        {
            int track = Math.Max(1, this.Width - ThumbWidth);
            return this.minimum + (int)Math.Round((double)(x - ThumbWidth / 2) * (this.maximum - this.minimum) / track);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left) return;
            this.Focus();
            this.dragging = true;
            this.Value = this.ValueAt(e.X);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (this.dragging) this.Value = this.ValueAt(e.X);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!this.dragging) return;
            this.dragging = false;
            this.Value = this.ValueAt(e.X);
            this.Scroll?.Invoke(this, new ScrollEventArgs(ScrollEventType.ThumbPosition, this.value));
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            int step = (this.maximum - this.minimum) / Math.Max(1, this.MouseWheelBarPartitions);
            this.Value = this.value + Math.Sign(e.Delta) * step;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (this.UseCustomBackColor) base.OnPaintBackground(e);
            else e.Graphics.Clear(this.Theme == MetroThemeStyle.Dark ? Color.FromArgb(17, 17, 17) : Color.White);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            int range = Math.Max(1, this.maximum - this.minimum);
            int thumb = (int)((long)(this.Width - ThumbWidth) * (this.value - this.minimum) / range);
            int middle = this.Height / 2;
            SolidBrush brush = MetroBrushes.ForStyle(this.Style);
            e.Graphics.FillRectangle(Brushes.DarkGray, 0, middle - 1, this.Width, 3);
            e.Graphics.FillRectangle(brush, 0, middle - 1, thumb, 3);
            e.Graphics.FillRectangle(brush, thumb, 0, ThumbWidth, this.Height);
        }
    }
}

using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MetroFramework;
using MetroFramework.Components;

namespace Example
{
    /// <summary>
    /// A caller of the MediaPlayer control: plays one media file in a window.
    /// Usage: Example.exe &lt;media file&gt; [downloaded percent] [MetroColorStyle name]
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Example.exe <media file> [downloaded percent] [MetroColorStyle name]");
                Environment.Exit(2);
            }
            FileInfo file = new FileInfo(args[0]);

            Form form = new Form();
            form.Text = file.Name;
            form.ClientSize = new Size(640, 420);
            // The parent is a panel: the control takes a parent of exactly type Form for its
            // fullscreen form.
            Panel host = new Panel();
            host.Dock = DockStyle.Fill;
            form.Controls.Add(host);

            MediaPlayer.MediaPlayer player = new MediaPlayer.MediaPlayer();
            player.parent = host;
            player.title = Path.GetFileNameWithoutExtension(file.Name);
            // Where libvlc lies on Windows; elsewhere the system's libvlc is used.
            player.vlcLibDirectory = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libvlc"));
            if (args.Length > 2)
            {
                MetroStyleManager styleManager = new MetroStyleManager();
                styleManager.Style = (MetroColorStyle)Enum.Parse(typeof(MetroColorStyle), args[2], true);
                player.metroStyleManager = styleManager;
            }
            player.Init();
            player.downloaded = args.Length > 1 ? int.Parse(args[1]) : 100;
            player.SetMedia(file, null);
            form.Shown += (sender, e) => player.Play();
            Application.Run(form);
        }
    }
}

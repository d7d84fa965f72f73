using System.Drawing;

namespace MediaPlayer.Classes
{
    public static class ImgHelper
    {
        /// <summary>
        /// Returns a copy of the image in one colour: each pixel takes the colour and keeps its own
        /// alpha, so the icon's shape stays.
        /// </summary>
        public static Image ChangeImgColor(Image image, Color color)
        {
            Bitmap source = new Bitmap(image);
            Bitmap tinted = new Bitmap(source.Width, source.Height);
            for (int y = 0; y < source.Height; y++)
            {
                for (int x = 0; x < source.Width; x++)
                {
                    tinted.SetPixel(x, y, Color.FromArgb(source.GetPixel(x, y).A, color));
                }
            }
            source.Dispose();
            return tinted;
        }
    }
}

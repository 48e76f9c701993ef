using System;
using System.Drawing;

namespace PDFUtilitiesNew
{
    class RotateImageHelper
    {
        /// <summary>
        /// Returns a new image holding the given one turned by angle degrees counter-clockwise, on
        /// a transparent canvas the size of the turned image's bounding box.
        /// </summary>
        public static Image RotateImage(Image image, float angle)
        {
            double a = angle * Math.PI / 180;
            double cos = Math.Abs(Math.Cos(a));
            double sin = Math.Abs(Math.Sin(a));
            int width = (int)Math.Ceiling(image.Width * cos + image.Height * sin);
            int height = (int)Math.Ceiling(image.Width * sin + image.Height * cos);

            Bitmap rotated = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(rotated))
            {
                g.Clear(Color.Transparent);
                // The y axis points down, so a negative angle turns counter-clockwise on screen.
                g.TranslateTransform(rotated.Width / 2f, rotated.Height / 2f);
                g.RotateTransform(-angle);
                g.TranslateTransform(-image.Width / 2f, -image.Height / 2f);
                g.DrawImage(image, 0, 0, image.Width, image.Height);
            }
            return rotated;
        }
    }
}

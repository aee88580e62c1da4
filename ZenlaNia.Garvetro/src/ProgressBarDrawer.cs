/*
 * Draws a horizontal progress bar with optional centred text onto a Graphics surface at a fixed
 * position and size. Paint outlines the rectangle, fills a green bar sized by the percentage, then
 * centres Text over it when it isn't blank.
 */
using System;
using ZenlaNia.Drawing;
using System.Drawing;

namespace ZenlaNia.Garvetro
{
    public class ProgressBarDrawer
    {
        #region Properties
        public int Width { get; set; }

        public int Height { get; set; } = 25;

        public int X { get; set; }

        public int Y { get; set; }

        public Pen BorderPen { get; set; } = Pens.Gray;

        /// <summary>
        /// Default fill colour for the bar.
        /// </summary>
        public Brush FillBrush { get; set; } = new SolidBrush(System.Drawing.Color.FromArgb(19, 174, 42));

        public Font TextFont { get; set; } = Environment.DefaultFont;

        public Brush TextBrush { get; set; } = KnownBrushes.FontBlack;

        public string Text { get; set; }
        #endregion

        #region Constructors
        public ProgressBarDrawer(int width, int height, int x, int y, string text = null)
        {
            Width = width;
            Height = height;
            X = x;
            Y = y;
            Text = text;
        }
        #endregion

        #region Methods
        public void Paint(Graphics g, int percentage)
        {
            var rectangle = new Rectangle(X, Y, Width, Height);
            g.DrawRectangle(BorderPen, rectangle);

            // Percentage is not clamped, so callers should pass 0–100. For example, Width 201 at
            // 50% gives floor(2.0 × 50) = 100 pixels.
            var fillWidth = (int)Math.Floor(((Width - 1) / 100.0) * percentage);
            // The fill starts one pixel inside the border so it does not cover the left and top
            // edges.
            rectangle = new Rectangle(X + 1, Y + 1, fillWidth, Height - 1);
            g.FillRectangle(FillBrush, rectangle);

            if (!String.IsNullOrWhiteSpace(Text))
            {
                var sizeOfString = g.MeasureString(Text, TextFont);

                // Width/2 uses integer division. For example, X 10, Width 200 and text width 50
                // give a start of 10 + 100 − 25 = 85.
                var centerX = (float)(X + (Width / 2) - (sizeOfString.Width / 2f));
                var centerY = (float)(Y + (Height / 2) - (sizeOfString.Height / 2f));

                g.DrawString(Text, TextFont, TextBrush, centerX, centerY);
            }
        }
        #endregion
    }
}

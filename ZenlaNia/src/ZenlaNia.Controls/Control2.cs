using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ZenlaNia.Controls
{
	/// <summary>Sizes and images for the screen's resolution: values are given for 96 dpi and scaled to the screen's dpi.</summary>
	public static class Control2
	{
		static SizeF? _autoScaleSize;

		/// <summary>The factor from 96 dpi to the screen's dpi, horizontally and vertically.</summary>
		public static SizeF AutoScaleSize
		{
			get
			{
				if (_autoScaleSize == null)
				{
					try
					{
						using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
							_autoScaleSize = new SizeF(graphics.DpiX / 96f, graphics.DpiY / 96f);
					}
					catch (Exception)
					{
						_autoScaleSize = new SizeF(1f, 1f);
					}
				}
				return _autoScaleSize.Value;
			}
		}

		public static int ScaleX(this int value) => (int)Math.Round(value * AutoScaleSize.Width);

		public static int ScaleY(this int value) => (int)Math.Round(value * AutoScaleSize.Height);

		/// <summary>
		/// A square size of <paramref name="size"/> pixels at 96 dpi, scaled; with <paramref name="wholeSteps"/> the factor is rounded
		/// down to whole steps of 25 percent, so that icons stay sharp.
		/// </summary>
		public static Size GetSize(int size, bool wholeSteps)
		{
			float factor = AutoScaleSize.Width;
			if (wholeSteps) factor = Math.Max(1f, (float)Math.Floor(factor * 4) / 4);
			int scaled = (int)Math.Round(size * factor);
			return new Size(scaled, scaled);
		}

		/// <summary>The image scaled to the screen's dpi; at 96 dpi the image itself.</summary>
		public static Image ScaleBitmap(this Image image)
		{
			if (image == null) return null;
			var factor = AutoScaleSize;
			if (Math.Abs(factor.Width - 1f) < 0.01f && Math.Abs(factor.Height - 1f) < 0.01f) return image;
			var bitmap = new Bitmap((int)Math.Round(image.Width * factor.Width), (int)Math.Round(image.Height * factor.Height));
			using (var graphics = Graphics.FromImage(bitmap))
			{
				graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
				graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
				graphics.DrawImage(image, new Rectangle(Point.Empty, bitmap.Size));
			}
			return bitmap;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using ZenlaNia.Garvetro.Citations;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro.Citations
{
	public static class LaTeXFormula
	{
		#region Constants
		const int MM_TEXT = 1;
		const int MM_LOMETRIC = 2;
		const int MM_HIMETRIC = 3;
		const int MM_LOENGLISH = 4;
		const int MM_HIENGLISH = 5;
		const int MM_TWIPS = 6;
		const int MM_ISOTROPIC = 7;
		const int MM_ANISOTROPIC = 8;
		const string FF_UNKNOWN = "UNKNOWN";

		const Int32 HMM_PER_INCH = 2540; //Hundredths of a millimeter per inch, used to convert pixels (96 per inch) to the RTF picture size.
		const Int32 TWIPS_PER_INCH = 1440; //Twips per inch, used for the RTF target picture size.
		#endregion

		#region Methods
		public const string METAINFOTAG = "f0f1f2f3f4f5f6f7";
		public const string PICTAG = @"{\pict\";

		/// <summary>
		/// Turns the image data (a string) into a legable format (a string).
		/// </summary>
		/// <param name="byteString">The image data that needs to be converted.</param>
		/// <remarks></remarks>
		public static string AnalysePictureData(string byteString)
		{
			if (byteString != null && byteString.IndexOf(METAINFOTAG) != -1)
			{
				string hexa = byteString.Substring(byteString.IndexOf(METAINFOTAG)); //Substring returns the part from the index / "IndexOf" returns the first occurance of the index (integer) / METAINFOTAG is the string that should be found.
				
				//Removing everything from the first closing brace on.
				if (!(hexa.IndexOf("}") == -1)) hexa = hexa.Remove(hexa.IndexOf("}"));
				hexa = hexa.Replace("\r\n", ""); //Removing line breaks.
				hexa = hexa.Remove(0, METAINFOTAG.Length); //Remove(int startIndex, int length).		
				byte[] bi = BytesFromHexHash(hexa);

				string aa = Encoding.Default.GetString(bi);
				return aa;
			}
			return string.Empty;
		}

		/// <summary>Converts a hexa hash to bytes.</summary>
		/// <param name="s">Hexa hash to convert to byte array.</param>
		/// <returns>Bytes of input hash.</returns>
		/// <remarks></remarks>
		private static byte[] BytesFromHexHash(string s)
		{
			// An odd-length input drops its last digit; a character that is not a hex digit makes
			// Byte.Parse throw.
			int count = s.Length / 2;
			byte[] arr = new byte[count];
			int i = 0;
			for (int p = 0; p < count; p++)
			{
				arr[p] = Byte.Parse(s.Substring(i, 2), NumberStyles.HexNumber);
				i += 2;
			}
			return arr;
		}

		private static float _xDpi = 96f;
		private static float _yDpi = 96f;

		[DllImport("gdi32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool DeleteEnhMetaFile(IntPtr hemf);

		/// <summary>Creates the LaTeX formula in a RTF code part using an image and some meta information.</summary>
		/// <param name="image">LaTeX formula in an image.</param>
		/// <param name="metaInfo">Meta Information contains the original RTF code.</param>
		/// <param name="e">Graphics object of control where image will be shown.</param>
		/// <returns>LaTeX formula code fragment as RTF string.</returns>
		/// <remarks></remarks>
		public static string ConvertImageToRtf(System.Drawing.Image image, string metaInfo, Graphics e)
		{
			StringBuilder strBuilder = new StringBuilder();
			MemoryStream memoryStream = null;
			Metafile metafileFromGIF = null;
			try
			{
				strBuilder.Append(@"{\rtf1\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\\fnil\fcharset0 Microsoft Sans Serif;}}");
				
				// Pixel size is turned into inches at 96 dpi, then into hundredths of a
				// millimetre; a 96-pixel-wide image gives \picw2540 and \picwgoal1440.
				Int32 width_metric = (Int32)Math.Round(image.Width / _xDpi * HMM_PER_INCH);
				Int32 height_metric = (Int32)Math.Round(image.Height / _yDpi * HMM_PER_INCH);
				Int32 width_twipmetric = (Int32)Math.Round(image.Width / _xDpi * TWIPS_PER_INCH);
				Int32 height_twipmetric = (Int32)Math.Round(image.Height / _yDpi * TWIPS_PER_INCH);

				strBuilder.Append(@"{\pict\wmetafile8");
				strBuilder.Append(@"\picw"); strBuilder.Append(width_metric); strBuilder.Append(@"\pich"); strBuilder.Append(height_metric); //Specifies the width of the image in hundredths of a millimeter - \picw and \pich
				strBuilder.Append(@"\picwgoal"); strBuilder.Append(width_twipmetric); strBuilder.Append(@"\pichgoal"); strBuilder.Append(height_twipmetric); //The target width of the metafile (in twips) and the target height of the metafile (in twips). The target width is the width of the window (including margins) represented in the metafile. The target height is the height of the window (including margins) represented in the metafile.

				strBuilder.Append(" ");

				memoryStream = new MemoryStream();
				// The device context must be released before drawing into the metafile through a
				// Graphics object.
				IntPtr hdc = e.GetHdc();
				metafileFromGIF = new Metafile(memoryStream, hdc); //Create temporary metafile /memoryStream is where the Metafile gets saved (instead on the HDD (Harddisk) etc.)
				e.ReleaseHdc(hdc);

				using (Graphics gfx = Graphics.FromImage(metafileFromGIF)) gfx.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height));
				IntPtr henhmetafile = metafileFromGIF.GetHenhmetafile(); //Convert temporary Image to Metafile

				// The first call with a zero size and no buffer returns the needed size; the
				// second call fills the buffer of that size.
				UInt32 bufferDataSizeInByte = NativeMethods.GdipEmfToWmfBits(henhmetafile, 0, null, MM_ANISOTROPIC, EmfToWmfBitsFlags.EmfToWmfBitsFlagsDefault);
				byte[] buffer = new byte[bufferDataSizeInByte];
				NativeMethods.GdipEmfToWmfBits(henhmetafile, bufferDataSizeInByte, buffer, MM_ANISOTROPIC, EmfToWmfBitsFlags.EmfToWmfBitsFlagsDefault);
				DeleteEnhMetaFile(henhmetafile);

				// The WMF bytes go in as two hex digits each, as RTF picture data; the meta info
				// follows after METAINFOTAG inside the same picture group.
				for (int i = 0; i < buffer.Length; i++) strBuilder.Append(string.Format("{0:X2}", buffer[i]));

				// The source text is stored with the system ANSI code page; AnalysePictureData
				// reads it back with the same encoding.
				buffer = System.Text.Encoding.Default.GetBytes(metaInfo);
				strBuilder.Append(METAINFOTAG);

				//Adding the hex-encoded metaInfo.
				strBuilder.Append(HexHashFromBytes(buffer));

				strBuilder.Append("}");
				return strBuilder.ToString();
			}
			catch (Exception ex)
			{
				Gibraltar.Agent.Log.Warning(ex, string.Empty, ex.Message);
			}
			finally
			{ 
				if (metafileFromGIF != null) metafileFromGIF.Dispose(); 
				if (memoryStream != null) memoryStream.Close(); }
			return string.Empty;
		}

		/// <summary>Generates a Latex formula picture using the native formula library.</summary>
		/// <param name="formula">Latex formula with or without $ signs.</param>
		/// <returns></returns>
		/// <remarks></remarks>
		[HandleProcessCorruptedStateExceptions]
		public static Image Create(string formula, string formulaSize)
		{
			if (string.IsNullOrEmpty(formula) || formula.Trim().Length == 0) return null;
			// A formula made of a single backslash command character or "\{" on any line is
			// rejected before the native renderer is called.
			if (Regex.IsMatch(formula, @"^(\\\w|\\{)$", RegexOptions.Multiline)) return null;
		
			string fileName = Path.GetTempFileName();

			try
			{
				// Sizes that match none of the five values leave the formula without a size
				// prefix.
				if (formulaSize == TeX.FormulaSize1) formula = @"\fs1 " + formula;
				else if (formulaSize == TeX.FormulaSize2) formula = @"\fs2 " + formula;
				else if (formulaSize == TeX.FormulaSize3) formula = @"\fs3 " + formula;
				else if (formulaSize == TeX.FormulaSize4) formula = @"\fs4 " + formula;
				else if (formulaSize == TeX.FormulaSize5) formula = @"\huge " + formula;

				NativeMethods.CreateGifFromEq(formula, fileName);

				Bitmap bmp;
				using (FileStream stream = new FileStream(fileName, FileMode.Open))
				{
					using (Image img = Image.FromStream(stream)) bmp = new Bitmap(img);
				}
				// The file is deleted only after its stream is closed; the bitmap is an independent
				// copy of the image read from that stream.
				File.Delete(fileName);
				return bmp;
			}
			catch (Exception ex)
			{
				Gibraltar.Agent.Log.Warning(ex, string.Empty, ex.Message);
				return null;
			}
		}

		/// <summary>Converts a byte array to a hexadecimal string.</summary>
		/// <param name="b">Byte array to convert.</param>
		/// <returns>Returns the hexadecimal string of the bytes.</returns>
		/// <remarks></remarks>
		internal static string HexHashFromBytes(byte[] b)

		{
			StringBuilder HashBuilder = new StringBuilder();
			for (int i = 0; i <= b.Length - 1; i++)
			{
				HashBuilder.Append(b[i].ToString("X2"));
			}
			return HashBuilder.ToString();
		}
		#endregion
	}
}

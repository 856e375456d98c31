/*
 * Helpers for number conversion, image resizing, drawing text in columns and lenient parsing of
 * nullable values. The hex methods build on one another: single-digit conversions feed
 * GetHexAsByte and the byte/string round trip, while Base64 work is handed to Base64Encoder and
 * Base64Decoder. Image resizing goes through ResizeImageToScale, which picks one scale factor and
 * passes the scaled size to ResizeImage to draw onto a canvas. Column drawing takes one
 * ColumnDrawingData per column and draws row by row. It reports progress in a ColumnsDrawnData, so
 * a caller can resume from a later row on another surface.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Reflection.Emit;

namespace Klasses
{
	#region Number routines

	public static class NumberSystemRoutines
	{
        #region Hex

        /// <summary>
        /// Returns lowercase digits; any value outside 0..15 yields the null character '\0' rather
        /// than throwing.
        /// </summary>
        public static char GetHexDigit(int digit)
        {
            char character = '\0';

            if (digit >= 0 && digit < 10)
            {
                character = (char)('0' + digit);
            }
            else if (digit >= 10 && digit < 16)
            {
                character = (char)('a' + (digit - 10));
            }

            return character;
        }

        public static bool IsHexDigit(char character)
        {
            return ((character >= '0' && character <= '9')
                || (character >= 'a' && character <= 'f')
                || (character >= 'A' && character <= 'F'));
        }

        /// <summary>
        /// Accepts either letter case, so 'B' and 'b' both give 11; a non-hex character gives 0,
        /// the same as '0'.
        /// </summary>
        public static byte GetHexValue(char character)
        {
            byte value = 0;

            if (character >= '0' && character <= '9')
            {
                value = (byte)(character - '0');
            }
            else if (character >= 'a' && character <= 'f')
            {
                value = (byte)(character - 'a' + 10);
            }
            else if (character >= 'A' && character <= 'F')
            {
                value = (byte)(character - 'A' + 10);
            }

            return value;
        }

        public static byte GetHexAsByte(char character1, char character2)
        {
            byte value = 0;

            // The first character is the high nibble: 'f','3' gives 15 * 16 + 3 = 243, at most
            // 255, so the byte arithmetic cannot overflow. If either character is not a hex digit,
            // the pair yields 0.
            if (NumberSystemRoutines.IsHexDigit(character1) && NumberSystemRoutines.IsHexDigit(character2))
            {
                value = NumberSystemRoutines.GetHexValue(character1);
                value *= 16;
                value += NumberSystemRoutines.GetHexValue(character2);
            }

            return value;
        }

        /// <summary>
        /// Each byte becomes exactly two lowercase characters, high nibble first, so 0x0A gives
        /// "0a" and the result is twice the buffer length; an empty buffer yields an empty string.
        /// </summary>
        public static string BytesToHexString(byte[] buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            StringBuilder sb = new StringBuilder();

            for (int count1 = 0; count1 < buffer.Length; count1++)
            {
                sb.Append(GetHexDigit(buffer[count1] / 16));
                sb.Append(GetHexDigit(buffer[count1] % 16));
            }

            return sb.ToString();
        }

        public static byte[] HexStringToBytes(string hex)
        {
            if (hex == null)
            {
                throw new ArgumentNullException("hex");
            }

            // An odd length cannot be split into pairs, so null is returned instead of an
            // exception; an empty string passes and yields an empty array.
            if ((hex.Length % 2) != 0)
            {
                return null;
            }

            byte[] bytes = new byte[hex.Length / 2];

            for (int count1 = 0; count1 < hex.Length; count1 += 2)
            {
                // The pair at positions 2k and 2k+1 fills byte k, so "ff01" gives {255, 1};
                // invalid pairs become 0 rather than failing.
                bytes[count1 / 2] = GetHexAsByte(hex[count1], hex[count1 + 1]);
            }

            return bytes;
        }

        #endregion

        #region Base64

        /// <summary>
        /// Converts byte data into a base 64 string.
        /// </summary>
        public static string BytesToBase64String(byte[] buffer)
        {
            Base64Encoder encoder = new Base64Encoder(buffer);

            return new string(encoder.GetEncoded());
        }

        /// <summary>
        /// Converts a base64 string into byte data.
        /// </summary>
        public static byte[] Base64StringToBytes(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            Base64Decoder decoder = new Base64Decoder(value.ToCharArray());

            return decoder.GetDecoded();
        }

        #endregion
    }

	#endregion 

	#region Graphics routines

	public static class GraphicsRoutines
	{
		#region to/from byte

		/// <summary>
		/// Defaults to JPEG, so transparency and the source's own format are not kept.
		/// </summary>
		public static byte[] ImageToBytes(Image image)
		{
			return ImageToBytes(image, ImageFormat.Jpeg);
		}

		public static byte[] ImageToBytes(Image image, ImageFormat imageFormat)
		{
			byte[] buffer = null;

			// The encoded image is copied out with ToArray, so the returned array stays usable
			// after the stream is disposed.
			using (MemoryStream ms = new MemoryStream())
			{
				image.Save(ms, imageFormat);

				buffer = ms.ToArray();
			}

			return buffer;
		}

		#endregion 

		#region Compression

		/// <summary>
		/// ResizeImage relies on this check because Graphics.FromImage cannot draw on an indexed
		/// bitmap.
		/// </summary>
		public static bool IsIndexed(Image image)
		{
			return
				image.PixelFormat == PixelFormat.Indexed
				|| image.PixelFormat == PixelFormat.Format1bppIndexed
				|| image.PixelFormat == PixelFormat.Format4bppIndexed
				|| image.PixelFormat == PixelFormat.Format8bppIndexed;
		}

		/// <summary>
		/// Fits the image within maxWidth x maxHeight while keeping its aspect ratio, with the
		/// canvas equal to those bounds and no background.
		/// </summary>
		public static Bitmap ResizeImageToScale(Image image, int maxWidth, int maxHeight)
		{
			return ResizeImageToScale(image, maxWidth, maxHeight, maxWidth, maxHeight, null);
		}

		public static Bitmap ResizeImageToScale(Image image, int maxDestImageWidth, int maxDestImageHeight, int destCanvasWidth, int destCanvasHeight, Brush canvasBackgroundBrush)
		{
			return ResizeImageToScale(
				image, 
				maxDestImageWidth, 
				maxDestImageHeight, 
				destCanvasWidth, 
				destCanvasHeight, 
				canvasBackgroundBrush, 
				false);
		}

		/// <summary>
		/// One scale factor comes from the width ratio and is replaced by the height ratio when
		/// needed. Without clipping, the larger ratio wins so the whole image fits. With clipping,
		/// the smaller ratio wins so the image fills the box and overhangs it. Example: for 800x400
		/// into 200x200 the width ratio is 4 and 400/4 = 100 is under 200. Unclipped keeps 4 and
		/// gives 200x100; clipped switches to 2 and gives 400x200, centred and cut by the canvas.
		/// </summary>
		public static Bitmap ResizeImageToScale(Image image, int maxDestImageWidth, int maxDestImageHeight, int destCanvasWidth, int destCanvasHeight, Brush canvasBackgroundBrush, bool clipImage)
		{
			double compressionScale = image.Width * 1.0 / (maxDestImageWidth * 1.0);

			if (clipImage)
			{
				if (((image.Height) * 1.0) / compressionScale < maxDestImageHeight)
				{
					compressionScale = (image.Height * 1.0) / (maxDestImageHeight * 1.0);
				}
			}
			else
			{
				if (((image.Height) * 1.0) / compressionScale > maxDestImageHeight)
				{
					compressionScale = (image.Height * 1.0) / (maxDestImageHeight * 1.0);
				}
			}

			Bitmap resizedImage = null;

			// A separate canvas size matters only with a background brush or clipping; otherwise
			// the canvas is the scaled size itself, with (int) truncating fractions such as 333.3
			// to 333.
			if (canvasBackgroundBrush != null || clipImage)
			{
				resizedImage = ResizeImage(
					image, 
					(int)(image.Width / compressionScale),
					(int)(image.Height / compressionScale),
					destCanvasWidth, 
					destCanvasHeight, 
					canvasBackgroundBrush);
			}
			else
			{
				resizedImage = ResizeImage(
					image, 
					(int)(image.Width / compressionScale),
					(int)(image.Height / compressionScale));
			}

			return resizedImage;
		}

		public static Bitmap ResizeImage(Image sourceImage, int destWidth, int destHeight)
		{
			return ResizeImage(sourceImage, destWidth, destHeight, destWidth, destHeight, null);
		}

		/// <summary>
		/// Draws the source at destImageWidth x destImageHeight, centred on a canvas of
		/// destCanvasWidth x destCanvasHeight; the caller owns the returned bitmap and must dispose
		/// it.
		/// </summary>
		public static Bitmap ResizeImage(Image sourceImage, int destImageWidth, int destImageHeight, int destCanvasWidth, int destCanvasHeight, Brush canvasBackgroundBrush)
		{
			Bitmap resizedImage;
			Graphics resizedGraphics;

			// An indexed bitmap of the canvas size is created and copied onto a new bitmap in the
			// default 32bpp ARGB format, which a Graphics can draw into.
			if (GraphicsRoutines.IsIndexed(sourceImage))
			{
				Bitmap indexedImage = new Bitmap(destCanvasWidth, destCanvasHeight, sourceImage.PixelFormat);

				resizedImage = new Bitmap(indexedImage.Width, indexedImage.Height);
				resizedGraphics = Graphics.FromImage(resizedImage);
				resizedGraphics.DrawImage(indexedImage, 0, 0);
				indexedImage.Dispose();
			}
			else
			{
				// Non-indexed sources keep their pixel format on the canvas.
				resizedImage = new Bitmap(destCanvasWidth, destCanvasHeight, sourceImage.PixelFormat);
				resizedGraphics = Graphics.FromImage(resizedImage);
			}

			resizedGraphics.SmoothingMode = SmoothingMode.HighQuality;
			resizedGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
			resizedGraphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
			resizedGraphics.CompositingQuality = CompositingQuality.HighQuality;

			// Background is painted only when the canvas is larger than the image in either
			// direction; an equal or smaller canvas is entirely covered by the image.
			if (
				((double)destCanvasWidth / (double)destImageWidth > 1.0)
				|| ((double)destCanvasHeight / (double)destImageHeight > 1.0))
			{
				if (canvasBackgroundBrush != null)
				{
					resizedGraphics.FillRectangle(
						canvasBackgroundBrush,
						0,
						0,
						destCanvasWidth,
						destCanvasHeight);
				}
			}

			// A canvas smaller than the image gives negative offsets, so the overflow is cropped
			// equally on both sides: a 200-wide canvas and a 400-wide image give an x offset of
			// -100.
			int xTranslate = (destCanvasWidth - destImageWidth) / 2;
			int yTranslate = (destCanvasHeight - destImageHeight) / 2;

			resizedGraphics.DrawImage(
				sourceImage,
				xTranslate,
				yTranslate,
				destImageWidth,
				destImageHeight);
			// Only the Graphics is disposed here; the bitmap goes back to the caller.
			resizedGraphics.Dispose();

			return resizedImage;
		}

		#endregion 

		#region formatting

		/// <summary>
		/// Returns the largest measured width, or 0 when strings is null or empty.
		/// </summary>
		public static float GetWidestString(Graphics graphics, Font font, params string[] strings)
		{
			if (graphics == null)
			{
				throw new ArgumentNullException("graphics");
			}

			float width = 0f;

			if (strings != null)
			{
				foreach (string text in strings)
				{
					width = Math.Max(width, graphics.MeasureString(text, font).Width);
				}
			}

			return width;
		}

		#region public methods

		/// <summary>
		/// Draws every row from row 0 with no height limit.
		/// </summary>
		public static ColumnsDrawnData DrawColumns(Graphics g, float x, float y, float vSpacing, params ColumnDrawingData[] cols)
		{
			return drawColumns(g, x, y, vSpacing, false, -1f, 0, cols);
		}

		/// <summary>
		/// Draws from startRow until the next row would exceed maxHeight, which allows paging
		/// across several surfaces.
		/// </summary>
		public static ColumnsDrawnData DrawColumns(Graphics graphics, float left, float top, float verticalSpacing, float maxHeight, int startRow, params ColumnDrawingData[] cols)
		{
			return drawColumns(graphics, left, top, verticalSpacing, true, maxHeight, startRow, cols);
		}

		#endregion

		/// <summary>
		/// The row height is the tallest cell in that row. Columns sit left to right at their fixed
		/// widths, and vertical spacing is added only between rows. The loop stops when no column
		/// has a row at the current index or, with useMaxHeight, when the next row would not fit.
		/// </summary>
		private static ColumnsDrawnData drawColumns(Graphics graphics, float leftCoordinate, float topCoordinate, float verticalSpacing, bool useMaxHeight, float maxHeight, int startRow, params ColumnDrawingData[] cols)
		{
			ColumnsDrawnData colsDrawn = new ColumnsDrawnData();
			float y = topCoordinate;
			bool moreRowsToDraw = false;
			int row = startRow;

			// Drawing starts only if at least one column has any rows at all.
			foreach (ColumnDrawingData columnDrawingData in cols)
			{
				if (columnDrawingData.GetRows().Length > 0)
				{
					colsDrawn.MoreRowsToDraw = moreRowsToDraw = true;

					break;
				}
			}

			while (moreRowsToDraw == true)
			{
				float height = 0f;
				string[] outputItems = new string[cols.Length];
				SizeF[] sizes = new SizeF[cols.Length];

				for (int count1 = 0; count1 < cols.Length; count1++)
				{
					// A column shorter than the current row contributes an empty string, so ragged
					// columns still line up.
					outputItems[count1] = cols[count1].GetRows().Length > row ? cols[count1].GetRows()[row] : "";
					sizes[count1] = graphics.MeasureString(outputItems[count1], cols[count1].Font);
				}

				height = 0f;

				foreach (SizeF size in sizes)
				{
					if (size.Height > height)
					{
						height = size.Height;
					}
				}

				// The fit test uses the height used so far plus this row. For maxHeight 100, 90
				// already used and a 12-high row, 102 exceeds 100, so the row is left for the next
				// call and MoreRowsToDraw stays true.
				if (!useMaxHeight || maxHeight >= (y - topCoordinate) + height)
				{
					RectangleF[] destRects = new RectangleF[cols.Length];
					float x = 0f;

					for (int count1 = 0; count1 < cols.Length; count1++)
					{
						if (cols[count1].RightAlign == false)
						{
							destRects[count1] = new RectangleF(
								leftCoordinate + x,
								y,
								cols[count1].Width,
								height);

							x += cols[count1].Width;
						}
						else
						{
							// Right-aligned text wider than the column is trimmed from the left
							// one character at a time until it fits, which keeps the end of the
							// text visible. The rectangle is then shifted right by the unused
							// width.
							string outputItem = outputItems[count1];
							SizeF size = graphics.MeasureString(outputItem, cols[count1].Font);
							float width = size.Width;

							while (width > cols[count1].Width)
							{
								if (outputItem.Length > 0)
								{
									outputItem = outputItem.Substring(1);
								}
								else
								{
									// An empty string that still measures wider than the column is
									// clamped to the column width so the loop ends.
									width = cols[count1].Width;

									break;
								}

								width = graphics.MeasureString(outputItem, cols[count1].Font).Width;
							}

							outputItems[count1] = outputItem;

							destRects[count1] = new RectangleF(
								leftCoordinate + x + (cols[count1].Width - width),
								y,
								width,
								height);

							x += cols[count1].Width;
						}
					}

					for (int count1 = 0; count1 < cols.Length; count1++)
					{
						graphics.DrawString(
							outputItems[count1],
							cols[count1].Font,
							cols[count1].Brush,
							destRects[count1]);
					}

					// After a row, the code checks whether any column has a row at the new index.
					// Spacing is added only if another row follows, so Height ends at the bottom
					// of the last drawn row.
					y += height;
					row++;
					colsDrawn.RowsDrawn++;
					colsDrawn.MoreRowsToDraw = moreRowsToDraw = false;

					foreach (ColumnDrawingData columnDrawingData in cols)
					{
						if (columnDrawingData.GetRows().Length > row)
						{
							colsDrawn.MoreRowsToDraw = moreRowsToDraw = true;

							break;
						}
					}

					if (moreRowsToDraw)
					{
						y += verticalSpacing;
					}
				}
				else
				{
					moreRowsToDraw = false;
				}
			}

			// Height covers the drawn rows and the gaps between them, and is 0 when nothing was
			// drawn.
			colsDrawn.Height = y - topCoordinate;

			return colsDrawn;
		}

		#endregion 
	}

	/// <summary>
	/// Per-column settings; Width serves both as the layout slot and as the limit for trimming
	/// right-aligned text.
	/// </summary>
	public class ColumnDrawingData
	{
		private string[] _rows;
		private Font _font;
		private Brush _brush;
		private float _width;
		private bool _rightAlign;

		public float Width
		{
			get { return _width; }
			set { _width = value; }
		}

		public string[] GetRows()
		{
			return _rows;
		}

		public void SetRows(string[] value)
		{
			_rows = value;
		}

		public Font Font
		{
			get { return _font; }
			set { _font = value; }
		}

		public Brush Brush
		{
			get { return _brush; }
			set { _brush = value; }
		}

		public bool RightAlign
		{
			get { return _rightAlign; }
			set { _rightAlign = value; }
		}

		public ColumnDrawingData(Font font, Brush brush, float width, string[] rows)
			: this(font, brush, width, rows, false)
		{
		}

		public ColumnDrawingData(Font font, Brush brush, float width, string[] rows, bool rightAlignment)
		{
			_font = font;
			_brush = brush;
			_width = width;
			_rows = rows;
			_rightAlign = rightAlignment;
		}
	}

	/// <summary>
	/// RowsDrawn and MoreRowsToDraw let a caller continue with startRow advanced by RowsDrawn.
	/// </summary>
	public class ColumnsDrawnData
	{
		private float _height;
		private bool _moreRowsToDraw = false;
		private int _rowsDrawn = 0;

		public float Height
		{
			get { return _height; }
			set { _height = value; }
		}

		public bool MoreRowsToDraw
		{
			get { return _moreRowsToDraw; }
			set { _moreRowsToDraw = value; }
		}

		public int RowsDrawn
		{
			get { return _rowsDrawn; }
			set { _rowsDrawn = value; }
		}
	}

	#endregion 

	#region Parsing

	public static class ParsingRoutines
	{
		/// <summary>
		/// Null, empty or unparsable text all give null rather than an exception; parsing follows
		/// the current culture.
		/// </summary>
		public static int? ParseNullableInt(string text)
		{
			int? number = null;

			if (!String.IsNullOrEmpty(text))
			{
				int tempNumber = 0;

				if (Int32.TryParse(text, out tempNumber))
				{
					number = tempNumber;
				}   
			}

			return number;
		}

		public static decimal? ParseNullableDecimal(string text)
		{
			decimal? number = null;

			if (!String.IsNullOrEmpty(text))
			{
				decimal tempNumber = 0;

				if (Decimal.TryParse(text, out tempNumber))
				{
					number = tempNumber;
				}
			}

			return number;
		}

		/// <summary>
		/// Standard true/false text is tried first. Otherwise the text is upper-cased and matched
		/// against YES/NO, Y/N, and 1, -1 or 0; anything else, such as "maybe", gives null.
		/// </summary>
		public static bool? ParseNullableBoolean(string text)
		{
			bool? value = null;

			if (!String.IsNullOrEmpty(text))
			{
				bool tempValue = false;

				if (Boolean.TryParse(text, out tempValue))
				{
					value = tempValue;
				}
				else
				{
					text = text.ToUpper();

					if (text == "YES")
					{
						value = true;
					}
					else if (text == "NO")
					{
						value = false;
					}
					else if (text == "TRUE")
					{
						value = true;
					}
					else if (text == "FALSE")
					{
						value = false;
					}
					else if (text == "Y" || text == "y")
					{
						value = true;
					}
					else if (text == "N" || text == "n")
					{
						value = false;
					}
					else if (text == "1" || text == "-1")
					{
						value = true;
					}
					else if (text == "0")
					{
						value = false;
					}
				}
			}

			return value;
		}

		/// <summary>
		/// Parsing follows the current culture; unparsable text gives null.
		/// </summary>
		public static DateTime? ParseNullableDateTime(string text)
		{
			DateTime? value = null;

			if (!String.IsNullOrEmpty(text))
			{
				DateTime tempValue;

				if (DateTime.TryParse(text, out tempValue))
				{
					value = tempValue;
				}
			}

			return value;
		}
	}
	#endregion
}

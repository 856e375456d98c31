/*
 * Tests GraphicsRoutines on small in-memory bitmaps. A two-colour helper image is used for the
 * byte-encoding and resizing checks. A page test draws with DrawColumns and checks row counts,
 * total height and how a second call continues where a height limit stopped the first. Drawn
 * renders one right-aligned cell to PNG bytes so two renderings can be compared byte for byte, and
 * HasInk scans a rectangle for dark pixels.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

namespace Klasses.Tests
{
    public class GraphicsTests
    {
        /// <summary>
        /// The right half takes width - width / 2 columns so an odd width loses no column: width 7
        /// gives a blue half 3 wide and a green half 4 wide.
        /// </summary>
        private static Bitmap TwoColorImage(int width, int height)
        {
            // Left half blue, right half green.
            Bitmap image = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.FillRectangle(Brushes.Blue, 0, 0, width / 2, height);
                g.FillRectangle(Brushes.Lime, width / 2, 0, width - width / 2, height);
            }
            return image;
        }

        [Fact]
        public void ImagesToBytesAndIndexedFormats()
        {
            using (Bitmap image = TwoColorImage(8, 8))
            {
                byte[] jpeg = GraphicsRoutines.ImageToBytes(image);
                // The one-argument overload is expected to produce JPEG, whose data starts with FF
                // D8; the PNG check compares the first four bytes of the PNG signature.
                Assert.Equal(new byte[] { 0xff, 0xd8 }, new[] { jpeg[0], jpeg[1] });
                byte[] png = GraphicsRoutines.ImageToBytes(image, ImageFormat.Png);
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { png[0], png[1], png[2], png[3] });
                Assert.False(GraphicsRoutines.IsIndexed(image));
            }
            using (Bitmap indexed = new Bitmap(8, 8, PixelFormat.Format8bppIndexed))
            {
                Assert.True(GraphicsRoutines.IsIndexed(indexed));
                // Graphics.FromImage rejects indexed pixel formats, so this checks that resizing
                // an 8bpp indexed source still yields the requested 4x4 size.
                Assert.Equal(new Size(4, 4), GraphicsRoutines.ResizeImage(indexed, 4, 4).Size);
            }
        }

        [Fact]
        public void ResizesKeepingTheAspectRatio()
        {
            using (Bitmap image = TwoColorImage(200, 100))
            {
                // Fitting 200x100 into a 50x50 box uses the smaller ratio, 50/200 = 0.25, giving
                // 50x25; x 5 falls in the blue half and x 45 in the green half.
                Bitmap plain = GraphicsRoutines.ResizeImageToScale(image, 50, 50);
                Assert.Equal(new Size(50, 25), plain.Size);
                Assert.Equal(Color.Blue.ToArgb(), plain.GetPixel(5, 12).ToArgb());
                Assert.Equal(Color.Lime.ToArgb(), plain.GetPixel(45, 12).ToArgb());

                // The 50x25 image sits on a 60x60 canvas filled with the red brush: the corner and
                // the bottom strip stay red, while row 30 crosses the image, blue at x 10 and
                // green at x 50.
                Bitmap canvas = GraphicsRoutines.ResizeImageToScale(image, 50, 50, 60, 60, Brushes.Red);
                Assert.Equal(new Size(60, 60), canvas.Size);
                Assert.Equal(Color.Red.ToArgb(), canvas.GetPixel(1, 1).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), canvas.GetPixel(30, 58).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), canvas.GetPixel(10, 30).ToArgb());
                Assert.Equal(Color.Lime.ToArgb(), canvas.GetPixel(50, 30).ToArgb());

                // With the last flag set, no red border is expected: blue and green reach the
                // corners, so the image covers the whole 50x50 area.
                Bitmap clipped = GraphicsRoutines.ResizeImageToScale(image, 50, 50, 50, 50, Brushes.Red, true);
                Assert.Equal(new Size(50, 50), clipped.Size);
                Assert.Equal(Color.Blue.ToArgb(), clipped.GetPixel(1, 1).ToArgb());
                Assert.Equal(Color.Lime.ToArgb(), clipped.GetPixel(48, 48).ToArgb());

                // ResizeImage ignores the aspect ratio: 200x100 becomes exactly 30x10.
                Assert.Equal(new Size(30, 10), GraphicsRoutines.ResizeImage(image, 30, 10).Size);
            }
        }

        [Fact]
        public void DrawsColumnsAndContinuesWhereMaxHeightStopped()
        {
            using (Bitmap page = new Bitmap(300, 300))
            using (Graphics g = Graphics.FromImage(page))
            using (Font font = new Font(FontFamily.GenericSansSerif, 10))
            {
                g.Clear(Color.White);
                float lineHeight = g.MeasureString("Wg", font).Height;
                // The widest of the three strings is returned, and the empty string does not
                // disturb the result.
                Assert.Equal(g.MeasureString("wwww", font).Width, GraphicsRoutines.GetWidestString(g, font, "a", "wwww", ""));

                ColumnDrawingData names = new ColumnDrawingData(font, Brushes.Black, 100, new[] { "one", "two", "three" });
                ColumnDrawingData amounts = new ColumnDrawingData(font, Brushes.Black, 80, new[] { "1.00", "22.00" }, true);

                // The amounts column has only two values, yet three rows are drawn, so the row
                // count follows the longest column; the gap of 2 falls only between rows, giving 3
                // lines + 2 gaps.
                ColumnsDrawnData all = GraphicsRoutines.DrawColumns(g, 10, 10, 2, names, amounts);
                Assert.Equal(3, all.RowsDrawn);
                Assert.False(all.MoreRowsToDraw);
                Assert.Equal(3 * lineHeight + 2 * 2, all.Height, 2);

                // A height limit of two lines plus one gap fits exactly two rows, so
                // MoreRowsToDraw is set; passing RowsDrawn as the start row resumes at the third
                // row.
                ColumnsDrawnData first = GraphicsRoutines.DrawColumns(g, 10, 150, 2, 2 * lineHeight + 2, 0, names, amounts);
                Assert.Equal(2, first.RowsDrawn);
                Assert.True(first.MoreRowsToDraw);
                ColumnsDrawnData rest = GraphicsRoutines.DrawColumns(g, 10, 150, 2, 2 * lineHeight + 2, first.RowsDrawn, names, amounts);
                Assert.Equal(1, rest.RowsDrawn);
                Assert.False(rest.MoreRowsToDraw);

                // The right-aligned column ends at its right edge: ink near x = 190, none past it.
                Assert.True(HasInk(page, 150, 190, 10, 10 + (int)lineHeight));
                // The columns start at x 10 and are 100 and 80 wide, so 10 + 100 + 80 = 190 bounds
                // the drawing from every DrawColumns call on this page.
                Assert.False(HasInk(page, 191, 300, 0, 300));

                // A value wider than its right-aligned column shows its right end.
                string wide = "1234567890123456.42";
                string end = wide;
                // Leading characters are dropped until the text fits the 60-pixel column; the full
                // value must render the same pixels, so overflow is cut off on the left.
                while (g.MeasureString(end, font).Width > 60)
                {
                    end = end.Substring(1);
                }
                Assert.Equal(Drawn(end, font), Drawn(wide, font));
            }
        }

        /// <summary>
        /// Draws one value in a right-aligned 60-pixel column at the origin of a white 80x30 cell,
        /// then returns PNG bytes so that two renderings compare as equal arrays.
        /// </summary>
        private static byte[] Drawn(string value, Font font)
        {
            using (Bitmap cell = new Bitmap(80, 30))
            using (Graphics g = Graphics.FromImage(cell))
            {
                g.Clear(Color.White);
                GraphicsRoutines.DrawColumns(g, 0, 0, 0, new ColumnDrawingData(font, Brushes.Black, 60, new[] { value }, true));
                return GraphicsRoutines.ImageToBytes(cell, ImageFormat.Png);
            }
        }

        /// <summary>
        /// The x and y ranges are half-open, and a red channel below 128 counts as ink: the white
        /// background has 255 and the black text 0.
        /// </summary>
        private static bool HasInk(Bitmap page, int x1, int x2, int y1, int y2)
        {
            for (int x = x1; x < x2; x++)
            {
                for (int y = y1; y < y2; y++)
                {
                    if (page.GetPixel(x, y).R < 128)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Klasses
{
    /// <summary>
    /// A panel that can have its background as a gradient of two different
    /// colors.
    /// </summary>
    public class GradientPanel : Panel
    {
        #region Class private properties
        private Color startColor;
        private Color endColor;
        #endregion

        #region Class timing properties
        /// <summary>
        /// Gets or sets the start color of the gradient.
        /// </summary>
        public Color StartColor
        {
            get
            {
                return startColor; 
            }
            set
            {
                startColor = value; 
                PaintGradient();
            }
        }

        /// <summary>
        /// Gets or sets the end color of the gradient.
        /// </summary>
        public Color EndColor
        {
            get
            {
                return endColor;
            }
            set
            {
                endColor = value;
                PaintGradient();
            }
        }
        #endregion

        #region Class construction and destruction
        /// <summary>
        /// Initializes an instance.
        /// </summary>
        public GradientPanel()
        {
            PaintGradient();
        }
        #endregion

        #region Class timing methods
        /// <summary>
        /// Called when the panel is being painted.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The background bitmap is rebuilt when the panel's size has changed since it was
            // made, so resizing is picked up; the new bitmap asks for one more paint.
            if (BackgroundImage == null || BackgroundImage.Size != Size)
            {
                PaintGradient();
            }
            base.OnPaint(e);
        }
        #endregion

        #region Class private methods
        private void PaintGradient()
        {
            // A zero Width or Height would make the Bitmap constructor throw, so a collapsed panel
            // keeps its last background until it has a size again.
            if (Width == 0 || Height == 0)
            {
                return;
            }

            // The gradient runs diagonally from the top-left corner to the bottom-right corner.
            LinearGradientBrush gradientBrush =
                new LinearGradientBrush(
                new Point(0, 0),
                new Point(Width, Height),
                StartColor,
                EndColor);

            Bitmap bitmap =
                new Bitmap(Width, Height);

            Graphics g = Graphics.FromImage(bitmap);

            g.FillRectangle(gradientBrush,
                new Rectangle(0, 0, Width, Height));            
            g.Dispose();
            gradientBrush.Dispose();

            // The bitmap that this replaces was made here too, so it is released.
            Image oldImage = BackgroundImage;
            BackgroundImage = bitmap;
            BackgroundImageLayout = ImageLayout.Stretch;
            if (oldImage != null)
            {
                oldImage.Dispose();
            }
        }
        #endregion
    }
}

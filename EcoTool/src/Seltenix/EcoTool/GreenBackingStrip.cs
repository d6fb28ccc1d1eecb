/*
 * Paints a three-piece bitmap strip: a left cap and a right cap at their natural size, with a
 * middle image stretched between them. The StripSize passed to the constructor picks the 13- or
 * 17-pixel image set. The bitmaps are loaded once into static fields shared by all instances. The
 * width argument is stored, but painting works from DisplayRectangle alone.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Seltenix.EcoTool
{
    public class GreenBackingStrip : Control
    {
        #region constclasses
        /// <summary>
        /// Each value equals the pixel height in the file names of its image set.
        /// </summary>
        public enum StripSize
        {
            Small = 13,
            Large = 17

        };
        #endregion


        #region members

        //images for selected scenario

        //for 13 pixel tall control-strip
        private static Image buttonLeft13 = new Bitmap(typeof(EcoToolForm), "Resources.Buttons.button_left_h13.png");
        private static Image buttonMid13 = new Bitmap(typeof(EcoToolForm), "Resources.Buttons.button_mid_h13.png");
        private static Image buttonRight13 = new Bitmap(typeof(EcoToolForm), "Resources.Buttons.button_right_h13.png");
        
        //for 17 pixel tall control-strip
          private static Image buttonLeft17 = new Bitmap(typeof(EcoToolForm), "Resources.Buttons.button_left_h17.png");
          private static Image buttonMid17 = new Bitmap(typeof(EcoToolForm), "Resources.Buttons.button_mid_h17.png");
          private static Image buttonRight17 = new Bitmap(typeof(EcoToolForm), "Resources.Buttons.button_right_h17.png");

        

        private StripSize stripSize;
        private int widthControl;

        #endregion members


        #region constructors
        public GreenBackingStrip(StripSize size, int width)
        {
            stripSize = size;
            widthControl = width;

        }
        #endregion constructors


        #region methods

        #region graphics
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Image buttonLeft; 
            Image buttonMid;
            Image buttonRight;

            Graphics g = e.Graphics;
            switch (stripSize)
            {
                case StripSize.Small:
                    buttonLeft = buttonLeft13;
                    buttonRight = buttonRight13;
                    buttonMid = buttonMid13;
                    break;
                // Every value other than Small, including an integer cast to StripSize, uses the
                // 17-pixel images.
                default:
                    buttonLeft = buttonLeft17;
                    buttonRight = buttonRight17;
                    buttonMid = buttonMid17;
                    break;
            }

            //Make images look better
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

            e.Graphics.DrawImage(buttonLeft, DisplayRectangle.X, DisplayRectangle.Y);
            // The middle image is stretched to the gap between the caps and to the full control
            // height. For example, in a 400-wide control with 5-pixel caps, it covers 390 pixels
            // starting at x=5.
            e.Graphics.DrawImage(buttonMid, DisplayRectangle.X + buttonLeft.Width, DisplayRectangle.Y,
                DisplayRectangle.Width - (buttonLeft.Width + buttonRight.Width), DisplayRectangle.Height);
            // The right cap ends exactly at the control's right edge, drawn after the middle so it
            // sits on top.
            e.Graphics.DrawImage(buttonRight, DisplayRectangle.Right - buttonRight.Width, DisplayRectangle.Y);


        }
        #endregion graphics
        #endregion methods
    }
}

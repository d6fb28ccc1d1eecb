/*
 * A text control that draws only its string, letting the parent's drawing show through behind it.
 * The transparent extended window style plus an empty OnPaintBackground stop the control painting
 * its own background. Because of that, changing Text invalidates the matching area of the parent,
 * including child controls, so the parent's repaint clears the old text before the new string is
 * drawn.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Seltenix.EcoTool {
    public class TransparentLabel : Control {

        int widthControl;
        string label;
        Color color;
		Font font;
  
        #region Declarations

        #endregion
        #region Constructors
        public TransparentLabel(string label, int width, Color color, Font myFont) {
            this.label = label;
            this.color = color;
            widthControl = width;
            font = myFont;
        }
        #endregion

        #region Events
        #endregion

        protected override CreateParams CreateParams {
            get {
                CreateParams cp = base.CreateParams;
                // Applied when the window handle is created, so the style takes effect only for
                // the control's window from then on.
                cp.ExStyle |= (int)WS_EX.TRANSPARENT;
                return cp;
            }
        }

        /// <summary>
        /// Left empty so nothing covers what the parent drew.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) {
        }

        protected void InvalidateEx() {
            if (Parent == null)
                return;
            // Parent coordinates: the label's location and size give the area of the parent to
            // repaint.
            Rectangle rc = new Rectangle(this.Location, this.Size);
            Parent.Invalidate(rc, true);
        }

        protected override void OnPaint(PaintEventArgs e) {

            base.OnPaint(e);
            Graphics gr = e.Graphics;
            SolidBrush blackBrush = new SolidBrush(Color.Transparent);
            gr.FillRectangle(blackBrush, this.DisplayRectangle);
            gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            gr.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Near;
            format.LineAlignment = StringAlignment.Center;
            SolidBrush textBrush = new SolidBrush(this.color);
            gr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            // Text is left-aligned and vertically centred on a point 10 pixels below the top of
            // the display area, using the font and colour given to the constructor.
            gr.DrawString(this.label, font, textBrush, this.DisplayRectangle.Left, this.DisplayRectangle.Top + 10, format);
            blackBrush.Dispose();
            format.Dispose();
            textBrush.Dispose();
        }

        #region Properties
        public override string Text {
            get {
                return label;
            }
            set {
                label = value;
                InvalidateEx();
            }
        }
        #endregion
        #region Methods

        #endregion
    }
}

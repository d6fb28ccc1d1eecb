/*
 * Shows a panel with a background image and two buttons, register and cancel, side by side near
 * the bottom edge. The buttons are public fields, so the owning form wires their click handling;
 * this class only sizes, labels and places them and paints the background.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Seltenix.EcoTool {
    internal class ActivateRegistrationPopup : UserControl
    {
        #region Instance varibles
        private static Image background = new Bitmap(typeof(EcoToolForm), "Resources.pane_bg.png");
        public GreenButton btnRegister;
        public GreenButton btnCancel;
        #endregion

        #region Constructors

        public ActivateRegistrationPopup()
        {
            // Both buttons share the same strip size and second argument; only their widths and x
            // positions differ.
            btnRegister = new GreenButton(GreenButton.StripSize.Large,30);
            btnCancel = new GreenButton(GreenButton.StripSize.Large,30);
            btnRegister.Size = new System.Drawing.Size(60, 17);
            btnRegister.Location = new System.Drawing.Point(20, 140 );
            btnCancel.Location = new Point(95,140);
            btnCancel.Size = new System.Drawing.Size(50, 17);
            btnRegister.Text = MainResources.ActivateRegistrationRegister;
            btnCancel.Text = MainResources.ActivateRegistrationCancel;
            this.Controls.AddRange(new Control[] {btnRegister, btnCancel});
        }



        #endregion

        #region Event handlers

        protected override void OnPaint(PaintEventArgs e) {

            base.OnPaint(e);

        }

        protected override void OnPaintBackground(PaintEventArgs e) {
            base.OnPaintBackground(e);

            Graphics g = e.Graphics ;
            g.PixelOffsetMode = PixelOffsetMode.HighQuality;
            // Drawn after the base background so the image covers it, unscaled, from the control's
            // top-left corner.
            g.DrawImage(background, new System.Drawing.Point(0, 0));

        }

        #endregion



    }

}

/*
 * Draws a fixed 375 by 150 overlay. OnPaintBackground lays down a translucent gray fill, a
 * background graphic and a logo, and OnPaint then draws the product name and the InfoText string
 * over them. A close picture box swaps between two images as the mouse enters and leaves, and
 * clicking it hides the whole control. The four images are static, so every instance shares them.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Seltenix.StarGate.SDK;

namespace Seltenix.EcoTool {
    public class AboutBox : UserControl {

        /// <summary>
        /// Bitmap(Type, string) reads an embedded resource from EcoToolForm's assembly, resolving
        /// the name against that type's namespace. A missing resource makes the constructor throw
        /// during static initialization, on first use of the class.
        /// </summary>
        private static Image closeHoverImage = new Bitmap(typeof(EcoToolForm), "Resources.close.png");
        private static Image backgroundImage = new Bitmap(typeof(EcoToolForm), "Resources.overlay.background.png");
        private static Image seltenixLogo = new Bitmap(typeof(EcoToolForm), "Resources.powered_by_seltenix.png");
        private static Image closeImage = new Bitmap(typeof(EcoToolForm), "Resources.close2.png");
        
        public PictureBox closeButton;
        public PictureBox backgroundGraphic;
        private string titletext;
        private string infotext;
        private System.Drawing.SolidBrush grayBrush;
        private System.Drawing.SolidBrush greenBrush;
        private System.Drawing.Font fontSmall;
        private System.Drawing.StringFormat format;
        private System.Drawing.SolidBrush grayBgBrush;
         
        public AboutBox() {
            InitializeComponent();
        }


        public void InitializeComponent() {

            SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            this.closeButton = new PictureBox();
            AssertHelper.Check(!(this.closeButton == null));

            this.closeButton.Image = closeImage;
            this.closeButton.BackColor = Color.Transparent;
            this.closeButton.SizeMode = PictureBoxSizeMode.AutoSize;
            this.closeButton.Location = new System.Drawing.Point(250, 75);

            this.Controls.AddRange(new Control[] { this.closeButton });
            this.Size = new System.Drawing.Size(375, 150);
            AssertHelper.Check(!(this.Size == null));

            fontSmall = SeltenixFonts.Small;
            format = new System.Drawing.StringFormat();
            grayBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(99, 101, 104));
            greenBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(14, 68, 47));

            grayBgBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(210, 173, 177, 167));

            closeButton.Click += new System.EventHandler(this.buttonClose_Click);
            closeButton.MouseEnter += new System.EventHandler(this.closeButton_MouseEnter);
            closeButton.MouseLeave += new System.EventHandler(this.closeButton_MouseLeave);


        }

        void closeButton_MouseLeave(Object sender, System.EventArgs e) {
            closeButton.Image = closeImage;
        }

        void closeButton_MouseEnter(Object sender, System.EventArgs e) {
            closeButton.Image = closeHoverImage;
        }

        protected override void OnPaint(PaintEventArgs e) {

            base.OnPaint(e);

            Graphics g = e.Graphics;

            g.InterpolationMode = InterpolationMode.NearestNeighbor;
            g.PixelOffsetMode = PixelOffsetMode.HighQuality;

            format.Alignment = StringAlignment.Near;
            format.LineAlignment = StringAlignment.Center;

            // These sizes are in world units, which match pixels while no transform is set. The
            // fonts are built on every paint and disposed at the end of this method.
            Font titleFont = new Font("Arial", 12, FontStyle.Bold, System.Drawing.GraphicsUnit.World);

            Font mediumFont = new Font("Arial", 9, FontStyle.Bold, System.Drawing.GraphicsUnit.World);

            Font infoFont = new Font("Arial", 7, FontStyle.Bold, System.Drawing.GraphicsUnit.World);

            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            // draw title text
            g.DrawString(MainResources.ProductName,titleFont, grayBrush, 80f, 85f);
            g.DrawString(InfoText, infoFont, greenBrush, 25f, 130f);

            titleFont.Dispose();
            mediumFont.Dispose();
            infoFont.Dispose();

        }

        /// <summary>
        /// Does not call the base, so the fill and images drawn here replace the default background
        /// entirely.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) {
            Graphics g = e.Graphics;
            g.FillRectangle(grayBgBrush, DisplayRectangle);
            g.DrawImage(backgroundImage, 15, 65);
            g.DrawImage(seltenixLogo, 85, 103);
        }

        private void buttonClose_Click(object sender, EventArgs e) {
            // Hide only makes the control invisible, so the owner can show it again later.
            Hide();
        }

        public string TitleText {
            get {
                return titletext;
            }
            set {
                titletext = value;
            }
        }
        public string InfoText {
            get {
                return infotext;
            }
            set {
                infotext = value;
            }
        }

    }
}

/*
 * Shows a nearly opaque gray pop-up with a title and body text at fixed positions. Its picture-box
 * close button swaps images while the mouse hovers over it. Brushes, font and format are built
 * once in InitializeComponent and reused on every paint. TitleText and InfoText only store
 * strings, so a caller must invalidate the pop-up to show new text. No click handler is attached
 * here; closeButton is public.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Seltenix.EcoTool
{
    public class InfoPopup : UserControl
    {
        private static Image closeHoverImage = new Bitmap(typeof(EcoToolForm), "Resources.close.png");
        private static Image closeImage = new Bitmap(typeof(EcoToolForm), "Resources.close2.png");

        public PictureBox closeButton;

        private string titletext;
        private string infotext;

        private SolidBrush grayBrush;
        private SolidBrush greenBrush;
        /// <summary>
        /// An alpha of 240 out of 255 keeps the background fill nearly opaque.
        /// </summary>
        private SolidBrush grayBgBrush;
        private Font font;
        private StringFormat format;



        public InfoPopup(string titletext, string infotext)
        {
            this.titletext = titletext;
            this.infotext = infotext;

            InitializeComponent();
        }

        

        public void InitializeComponent()
        {
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            closeButton = new PictureBox();
            closeButton.Image = closeImage;
            closeButton.BackColor = Color.Transparent;
            closeButton.SizeMode = PictureBoxSizeMode.AutoSize;
            closeButton.Location = new Point(255, 8);
            this.closeButton.MouseEnter += new EventHandler(closeButton_MouseEnter);
            this.closeButton.MouseLeave += new EventHandler(closeButton_MouseLeave);

            this.Controls.AddRange(new Control[]{closeButton});

            this.Size = new Size(375, 150);

            grayBrush = new SolidBrush(Color.FromArgb(99, 101, 104));
            greenBrush = new SolidBrush(Color.FromArgb(14, 68, 47));

            grayBgBrush = new SolidBrush(Color.FromArgb(240, 173, 177, 167));
            font = SeltenixFonts.Standard;
            format = new StringFormat();



        }

        private void closeButton_MouseEnter(object sender, EventArgs e)
        {
            closeButton.Image = closeHoverImage;
        }

        private void closeButton_MouseLeave(object sender, EventArgs e)
        {
            closeButton.Image = closeImage;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;


            //Render text
            format.Alignment = StringAlignment.Near;
            format.LineAlignment = StringAlignment.Center;

            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            g.DrawString(titletext, font, grayBrush, 9, 35);

            //Change height of info text for reserved text help info
            int infoY = 85;
            // Long text starts 25 pixels higher to fit: 501 characters draw at y=60, while 500
            // characters draw at y=85.
            if (infotext.Length > 500)
                infoY = 60;

            g.DrawString(infotext, font, greenBrush, 9, infoY);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            g.FillRectangle(grayBgBrush, DisplayRectangle);
        }


        #region properties
        public string TitleText
        {
            set { titletext = value; }
            get { return titletext; }
        }

        public string InfoText
        {
            set { infotext = value; }
            get { return infotext; }
        }
        #endregion properties
    }
}

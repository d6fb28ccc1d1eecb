/*
 * EcoToolButtonLarge extends the three-slice button with a large strip that paints its own
 * DisplayText, and RoundedForm is a form base that paints its own shadow bands and corners.
 * EcoToolButtonLarge draws after GreenButton.OnPaint, so its text lands on top of the slices.
 * RoundedForm also asks the system for a drop shadow when running on NT 5.1 or later. Its colours
 * are static fields set by the static constructor, so SetBGColor changes them for every instance
 * at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Seltenix.EcoTool {
    public class EcoToolButtonLarge : GreenButton {

        private string displayText;

        /// <summary>
        /// Always uses the Large strip and passes the width to the base unchanged.
        /// </summary>
        public EcoToolButtonLarge(string text, int width) : base(StripSize.Large, width) {
            displayText = text;
        }

        /// <summary>
        /// Setting the text invalidates the control so the new string appears on the next paint.
        /// </summary>
        public string DisplayText {
            set {
                this.displayText = value;
                this.Invalidate();
            }
            get { return displayText; }
        }

        protected override void OnMouseDown(MouseEventArgs mevent) {
            base.OnMouseDown(mevent);
        }

        protected override void OnMouseUp(MouseEventArgs mevent) {
            base.OnMouseUp(mevent);
        }

        /// <summary>
        /// Draws displayText centred in white with SeltenixFonts.Standard, on top of everything the
        /// base painted.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);

            Graphics g = e.Graphics;

            Font f = SeltenixFonts.Standard;

            StringFormat strFmt = new StringFormat();
            strFmt.Alignment = StringAlignment.Center;
            strFmt.LineAlignment = StringAlignment.Center;

            SolidBrush sbrush = new SolidBrush(Color.White);

            g.DrawString(displayText, f, sbrush, this.DisplayRectangle, strFmt);

            strFmt.Dispose();
            sbrush.Dispose();
        }

    }
} //EcoToolButtonLarge

// for custom rounded forms across the board
namespace Seltenix.EcoTool {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Security.Permissions;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// Summary description for RoundedForm.
    /// </summary>
    public class RoundedForm : Form {
        /// <summary>
        /// shadowSize is the thickness of each painted shadow band and of each corner image.
        /// shadowMargin offsets where the bands and corners start from the top and left edges.
        /// </summary>
        private int shadowSize = 5;
        private int shadowMargin = 2;

        /// <summary>
        /// Shared by every form and loaded once from embedded resources named under RoundedForm's
        /// namespace.
        /// </summary>
        private static Image shadowDownRight = new Bitmap(typeof(RoundedForm), "Resources.tshadowdownright.png");
        private static Image shadowDownLeft = new Bitmap(typeof(RoundedForm), "Resources.tshadowdownleft.png");
        private static Image shadowDown = new Bitmap(typeof(RoundedForm), "Resources.tshadowdown.png");
        private static Image shadowRight = new Bitmap(typeof(RoundedForm), "Resources.tshadowright.png");
        private static Image shadowTopRight = new Bitmap(typeof(RoundedForm), "Resources.tshadowtopright.png");

        /// <summary>
        /// A Win32 class style that asks the system to draw a drop shadow under the window.
        /// </summary>
        private const int CS_DROPSHADOW = 0x00020000;

        /// <summary>
        /// Static, so one value applies to all RoundedForm instances.
        /// </summary>
        private static Color m_bgColor;
        private static Color m_gradColor;
        private static Color m_penColor;

        protected bool m_fShowGradient;

        static RoundedForm() {
            m_bgColor = Color.FromArgb(136, 166, 146);
            m_gradColor = Color.FromArgb(65, 111, 165);
            m_penColor = Color.Black;
        }

        public RoundedForm() {
            m_fShowGradient = true;
        }

        public RoundedForm(bool fShowGradient) {
            m_fShowGradient = fShowGradient;
        }

        /// <summary>
        /// Indicates whether the parent system supports drop shadow
        /// </summary>
        public static bool DropShadowSupported {
            get {
                return IsWindowsXPOrAbove;
            }
        }

        /// <summary>
        /// True only on the Win32NT platform at version 5.1 or later. For example, 6.1 compares
        /// greater than 5.1 and passes, while 5.0 fails, and any non-NT platform fails regardless
        /// of its version.
        /// </summary>
        public static bool IsWindowsXPOrAbove {
            get {
                OperatingSystem os = Environment.OSVersion;

                bool isXPOrLater = os.Platform == PlatformID.Win32NT &&
                    os.Version.CompareTo(new Version(5, 1, 0, 0)) >= 0;

                return isXPOrLater;
            }
        }

        /// <summary>
        /// Inherited. Turns on shadow if supported
        /// </summary>
        protected override CreateParams CreateParams {
            [SecurityPermissionAttribute(SecurityAction.LinkDemand, UnmanagedCode = true)]
            get {
                CreateParams cp = base.CreateParams;

                // The flag is ORed into the class style, not the window style. CreateParams is
                // read when the window handle is created.
                if (DropShadowSupported) {
                    cp.ClassStyle = cp.ClassStyle | CS_DROPSHADOW;
                }

                return cp;
            }
        }
        protected override void OnPaintBackground(PaintEventArgs e) {
            base.OnPaintBackground(e);

            Graphics g = e.Graphics;

            // Tile mode repeats the small shadow images along each band. The translations move
            // each texture's origin to its band's edge, so the tiles line up with the band rather
            // than with the form's origin.
            TextureBrush tbShadowRight = new TextureBrush(shadowRight, WrapMode.Tile);
            TextureBrush tbShadowDown = new TextureBrush(shadowDown, WrapMode.Tile);

            tbShadowDown.TranslateTransform(0, Height - shadowSize);
            tbShadowRight.TranslateTransform(Width - shadowSize, 0);

            // Example: a 200x100 form gives a bottom band at (7,95) sized 188x5 and a right band
            // at (195,7) sized 5x88. Each band stops exactly where the corner images begin.
            Rectangle rDown = new Rectangle(shadowSize + shadowMargin, Height - shadowSize, Width - (shadowSize * 2 + shadowMargin), shadowSize);
            Rectangle rRight = new Rectangle(Width - shadowSize, shadowSize + shadowMargin, shadowSize, Height - (shadowSize * 2 + shadowMargin));

            g.FillRectangle(tbShadowDown, rDown);
            g.FillRectangle(tbShadowRight, rRight);

            // For the same 200x100 form, the corners go at (195,2), (195,95) and (2,95), each 5x5.
            g.DrawImage(shadowTopRight, new Rectangle(Width - shadowSize, shadowMargin, shadowSize, shadowSize));
            g.DrawImage(shadowDownRight, new Rectangle(Width - shadowSize, Height - shadowSize, shadowSize, shadowSize));
            g.DrawImage(shadowDownLeft, new Rectangle(shadowMargin, Height - shadowSize, shadowSize, shadowSize));

            Rectangle r = new Rectangle(1, 1, Width - (shadowSize + 2), Height - (shadowSize + 2));

            tbShadowDown.Dispose();
            tbShadowRight.Dispose();

            tbShadowDown = null;
            tbShadowRight = null;
        }

        /// <summary>
        /// Replaces the shared static background colour, so every RoundedForm sees the change. Each
        /// component must be 0 to 255, or Color.FromArgb throws.
        /// </summary>
        public void SetBGColor(int R, int G, int B) {
            m_bgColor = Color.FromArgb(R, G, B);
        }
    }
}//round form

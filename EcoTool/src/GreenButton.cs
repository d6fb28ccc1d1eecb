/*
 * Draws a custom push button from three bitmap slices (a left cap, a stretchable middle and a
 * right cap) in one of two heights. It swaps between normal, hover and disabled slice sets as the
 * mouse and the Enabled state change. The constructor picks the normal set for the chosen strip
 * size. OnMouseEnter, OnMouseLeave, OnMouseUp and OnEnabledChanged reassign the left, mid and
 * right fields and call Invalidate, and OnPaint then draws whatever set those fields hold. The
 * bitmaps are static, so every instance shares the same loaded images, and the three fields only
 * ever point at one of them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Seltenix.EcoTool;

public class GreenButton : Button {

    /// <summary>
    /// The values equal the pixel heights in the h13 and h17 resource names, but this class only
    /// compares against them and never calculates with the numbers.
    /// </summary>
    public enum StripSize { Small = 13, Large = 17 };

    /// <summary>
    /// Fixed at construction, and every image swap branches on it so the button stays within the
    /// same height family.
    /// </summary>
    private StripSize stripSize;
    private int widthControl;

    // PNG resources for button 
    static private Image buttonLeft13 = new Bitmap(typeof(Seltenix.EcoTool.EcoToolForm), "Resources.Buttons.button_left_h13.png");
    /// <summary>
    /// Bitmap(Type, string) looks the name up as an embedded resource in that type's assembly,
    /// prefixed with the type's namespace. These images load once when the class is first used, and
    /// a missing resource makes the constructor throw.
    /// </summary>
    static private Image buttonMid13 = new Bitmap(typeof(Seltenix.EcoTool.EcoToolForm), "Resources.Buttons.button_mid_h13.png");
    static private Image buttonRight13 = new Bitmap(typeof(Seltenix.EcoTool.EcoToolForm), "Resources.Buttons.button_right_h13.png");
    static private Image buttonLeft13down = new Bitmap(typeof(Seltenix.EcoTool.EcoToolForm), "Resources.Buttons.button_left_down_h13.png");
    static private Image buttonMid13down = new Bitmap(typeof(Seltenix.EcoTool.EcoToolForm), "Resources.Buttons.button_mid_down_h13.png");
    static private Image buttonRight13down = new Bitmap(typeof(Seltenix.EcoTool.EcoToolForm), "Resources.Buttons.button_right_down_h13.png");
    static private Image buttonLeft13disabled = new Bitmap(typeof(Seltenix.EcoTool.EcoToolForm), "Resources.Buttons.button_left_disabled_h13.png");
    static private Image buttonMid13disabled = new Bitmap(typeof(Seltenix.EcoTool.EcoToolForm), "Resources.Buttons.button_mid_disabled_h13.png");
    static private Image buttonRight13disabled = new Bitmap(typeof(Seltenix.EcoTool.EcoToolForm), "Resources.Buttons.button_right_disabled_h13.png");

    static private Image buttonLeft17 = new Bitmap(typeof(Seltenix.EcoTool.EcoToolForm), "Resources.Buttons.button_left_h17.png");
    static private Image buttonMid17 = new Bitmap(typeof(Seltenix.EcoTool.EcoToolForm), "Resources.Buttons.button_mid_h17.png");
    static private Image buttonRight17 = new Bitmap(typeof(Seltenix.EcoTool.EcoToolForm), "Resources.Buttons.button_right_h17.png");
    static private Image buttonLeft17down = new Bitmap(typeof(Seltenix.EcoTool.EcoToolForm), "Resources.Buttons.button_left_down_h17.png");
    static private Image buttonMid17down = new Bitmap(typeof(Seltenix.EcoTool.EcoToolForm), "Resources.Buttons.button_mid_down_h17.png");
    static private Image buttonRight17down = new Bitmap(typeof(Seltenix.EcoTool.EcoToolForm), "Resources.Buttons.button_right_down_h17.png");
    static private Image buttonLeft17disabled = new Bitmap(typeof(Seltenix.EcoTool.EcoToolForm), "Resources.Buttons.button_left_disabled_h17.png");
    static private Image buttonMid17disabled = new Bitmap(typeof(Seltenix.EcoTool.EcoToolForm), "Resources.Buttons.button_mid_disabled_h17.png");
    static private Image buttonRight17disabled = new Bitmap(typeof(Seltenix.EcoTool.EcoToolForm), "Resources.Buttons.button_right_disabled_h17.png");

    /// <summary>
    /// The slice set currently shown. The event handlers swap it, and only OnPaint reads it.
    /// </summary>
    private Image left;
    private Image mid;
    private Image right;

    private Font smallFont;
    private Font largeFont;
    private Font font;

    /// <summary>
    /// Starts with the normal slices (not hover, not disabled) and the font for the given size.
    /// </summary>
    public GreenButton(StripSize size, int width) {
        stripSize = size;
        widthControl = width;

        largeFont = SeltenixFonts.Button;
        smallFont = SeltenixFonts.Button;

        if (stripSize == StripSize.Small) {
            this.left = buttonLeft13;
            this.right = buttonRight13;
            this.mid = buttonMid13;
            this.font = smallFont;
        } else {
            this.left = buttonLeft17;
            this.right = buttonRight17;
            this.mid = buttonMid17;
            this.font = largeFont;
        }
    }

    /// <summary>
    /// Releasing the mouse restores the normal slices even while the pointer is still over the
    /// button, so the hover look comes back only on the next OnMouseEnter.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs mevent) {
        base.OnMouseUp(mevent);

        // mouse button image swap
        if (this.Enabled) {
            if (stripSize == StripSize.Small) {
                this.left = buttonLeft13;
                this.right = buttonRight13;
                this.mid = buttonMid13;
            } else {
                this.left = buttonLeft17;
                this.right = buttonRight17;
                this.mid = buttonMid17;
            }
            this.Invalidate();
        }
    }

    /// <summary>
    /// Hovering shows the down slice set. This class has no OnMouseDown override, so pressing the
    /// button does not change the image any further.
    /// </summary>
    protected override void OnMouseEnter(EventArgs e) {
        base.OnMouseEnter(e);

        // image swap
        if (this.Enabled) {
            if (stripSize == StripSize.Small) {
                this.left = buttonLeft13down;
                this.right = buttonRight13down;
                this.mid = buttonMid13down;
            } else {
                this.left = buttonLeft17down;
                this.right = buttonRight17down;
                this.mid = buttonMid17down;
            }
            this.Invalidate();
        }
    }

    protected override void OnMouseLeave(EventArgs e) {
        base.OnMouseLeave(e);

        // image swap
        if (this.Enabled) {
            if (stripSize == StripSize.Small) {
                this.left = buttonLeft13;
                this.right = buttonRight13;
                this.mid = buttonMid13;
            } else {
                this.left = buttonLeft17;
                this.right = buttonRight17;
                this.mid = buttonMid17;
            }
            this.Invalidate();
        }
    }

    /// <summary>
    /// While disabled, the mouse handlers skip their swaps because each one checks Enabled, so the
    /// disabled slices stay until the button is re-enabled, which resets it to the normal set.
    /// </summary>
    protected override void OnEnabledChanged(EventArgs e) {
        base.OnEnabledChanged(e);

        if (this.Enabled) {
            if (stripSize == StripSize.Small) {
                this.left = buttonLeft13;
                this.right = buttonRight13;
                this.mid = buttonMid13;
            } else {
                this.left = buttonLeft17;
                this.right = buttonRight17;
                this.mid = buttonMid17;
            }
        } else {
            if (stripSize == StripSize.Small) {
                this.left = buttonLeft13disabled;
                this.right = buttonRight13disabled;
                this.mid = buttonMid13disabled;
            } else {
                this.left = buttonLeft17disabled;
                this.right = buttonRight17disabled;
                this.mid = buttonMid17disabled;
            }
        }
        this.Invalidate();
    }

    /// <summary>
    /// base.OnPaint runs first, so the slices and text drawn after it cover whatever the Button
    /// base painted.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e) {
        base.OnPaint(e);

        Graphics g = e.Graphics;

        // Nearest-neighbour sampling keeps the stretched middle slice's pixels hard-edged instead
        // of blending neighbouring pixels.
        e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
        e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

        // The caps keep their bitmap size, and only the middle slice is stretched to the
        // rectangle's width and height. Example: a DisplayRectangle at X=0 and 100 wide with
        // 5-pixel caps puts the left cap at x=0, stretches the middle to 90 pixels starting at
        // x=5, and puts the right cap at x=95.
        e.Graphics.DrawImage(this.left, this.DisplayRectangle.X, this.DisplayRectangle.Y);
        e.Graphics.DrawImage(this.mid, this.DisplayRectangle.X + this.left.Width, this.DisplayRectangle.Y, this.DisplayRectangle.Width - (this.left.Width + this.right.Width), this.DisplayRectangle.Height);
        e.Graphics.DrawImage(this.right, this.DisplayRectangle.Right - this.right.Width, this.DisplayRectangle.Y);

        // The text is centred both ways in white, using the font chosen for the strip size. Empty
        // text skips creating the format and the brush.
        if (Text.Length > 0) {
            StringFormat strFmt = new StringFormat();
            strFmt.Alignment = StringAlignment.Center;
            strFmt.LineAlignment = StringAlignment.Center;

            SolidBrush sbrush = new SolidBrush(Color.White);

            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            g.DrawString(Text, font, sbrush, this.DisplayRectangle, strFmt);            
            strFmt.Dispose();
            sbrush.Dispose();
        }

        // The focus rectangle is inset 3 pixels on every side. Example: a 100x17 rectangle at the
        // origin gives a dotted silver rectangle at (3,3) sized 94x11.
        if (this.Focused) {
            // Draw the focus rectangle
            Pen focusPen = new Pen(new System.Drawing.SolidBrush(System.Drawing.Color.Silver), 1);
            focusPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

            // Inside the button
            int insetX = 3;
            int insetY = 3;
            Rectangle focusRect = new Rectangle(new System.Drawing.Point(DisplayRectangle.X + insetX, this.DisplayRectangle.Y + insetY),
                new System.Drawing.Size(this.DisplayRectangle.Width - insetX*2, this.DisplayRectangle.Height - insetY*2));
            
            e.Graphics.DrawRectangle(focusPen,focusRect);
            focusPen.Dispose();
        }

    } //end OnPaint
   
} //GreenButton

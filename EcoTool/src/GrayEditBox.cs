using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using Seltenix.EcoTool;

/// <summary>
/// A borderless TextBox that covers itself with one overlay bitmap on every WM_PAINT and hides the
/// caret each time.
/// </summary>
[ToolboxBitmap(typeof(TextBox))]
public class GrayEditBox : TextBox
{


    #region members

    private int width;

    #region Seltenix-Members
	#region DLLImports [Seltenix-Added]
	
	// This import will allow the hiding of the Windows "caret"
	// which is the black bar that appears as the default
	// cursor in a Windows textbox
	[DllImport("User32.dll")]
	static extern bool HideCaret(IntPtr hWnd);
	#endregion DLLImports
	#endregion Seltenix-Members

	#endregion members
	
    #region constructors

    #region Microsoft-Constructors
    public GrayEditBox()
    {
        //don't use a border style
        this.BorderStyle = BorderStyle.None;
    }

    #endregion

    #region Seltenix-Constructors
    public GrayEditBox(int widthBox)
    {
        //don't use a border style
        this.BorderStyle = BorderStyle.None;
        width = widthBox;
        
    }
    #endregion
    #endregion constructors



    #region methods

    #region Seltenix-Graphics-Methods
    private static Image textboxLeft = new Bitmap(typeof(EcoToolForm), "Resources.input_left.png");
    private static Image textboxRight = new Bitmap(typeof(EcoToolForm), "Resources.input_right.png");
    private static Image textboxMid = new Bitmap(typeof(EcoToolForm), "Resources.input_mid.png");

    //Single resource bitmap
    private static Image textBoxFixed = new Bitmap(typeof(EcoToolForm), "Resources.overlay_text_input.png");

    /// <summary>
    /// This draws through a Graphics taken from the window handle rather than from PaintEventArgs,
    /// so it has to be disposed here. WndProc calls it before base.WndProc, so the TextBox's own
    /// painting comes after the overlay.
    /// </summary>
    protected void TBPaint()
    {
        // The caret is hidden again on every paint, not only once.
        HideCaret(base.Handle);
        //y is a graphics Handler so we can use draw image
        Graphics y = Graphics.FromHwnd(base.Handle);
        y.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
        y.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
        y.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

        // The rectangle runs from -1 to Width on each axis. For a 40-pixel-wide box it is 41
        // pixels wide, so the bitmap spills one pixel past every edge.
        Rectangle graphicsRect = new Rectangle(-1, -1, this.Width + 1, this.Height + 1);
        y.DrawImage(textBoxFixed, graphicsRect);
        y.Dispose();
    }
    #endregion Seltenix-Graphics-Methods
    #region Seltenix-Events-Methods
    /// <summary>
    /// 0xF is WM_PAINT. Every other message goes straight to the base handler.
    /// </summary>
    protected override void WndProc(ref  System.Windows.Forms.Message m)
    {
        // this is our custom repaint here
        if (m.Msg == 0xF)
        {
            TBPaint();
        }

        // this is the default message handling procedure 
        // inherited from base windows control (as all other WndProc methods are)
        base.WndProc(ref m);

    }
    #endregion Seltenix-Events-Methods
	#endregion methods

}

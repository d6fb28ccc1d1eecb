/*
 * Paints a wide green button, then draws a fixed yellow caption and a white savings figure on top
 * of it. Setting SavingsText stores the string and invalidates the control, so the next OnPaint
 * shows the new value. The mouse overrides only pass the events on to the base class.
 */
using System.Windows.Forms;
using System.Drawing;


public class EstimatedUsageButton : GreenButton
{
    private string savingsText;

    /// <summary>
    /// The text starts as "$0", so the first paint has a figure to draw before any caller sets one.
    /// </summary>
    public EstimatedUsageButton() :base(StripSize.Large, 400)
    {
        //set default values
        savingsText = "$0";
    }

    public string SavingsText
    {
        get
        {
            return savingsText;

        }
        set
        {
            //change savings text
            savingsText = value;

            //force repaint
            this.Invalidate();
        }

    }

    #region eventlisteners
    protected override void OnMouseDown(MouseEventArgs mevent)
    {
        base.OnMouseDown(mevent);
    }

    protected override void OnMouseUp(MouseEventArgs mevent)
    {
        base.OnMouseUp(mevent);
    }
    #endregion eventlisteners


    #region graphics
    protected override void OnPaint(PaintEventArgs e)
    {

        //start with regular green button
        base.OnPaint(e);

        Graphics g = e.Graphics;

        //give the text a specific style
        System.Drawing.Font textFont = new System.Drawing.Font("Futura Hv", 9, FontStyle.Regular);

        StringFormat sf = new StringFormat();
        sf.Alignment = StringAlignment.Near;
        sf.LineAlignment = StringAlignment.Center;

        Color estimateColor = Color.FromArgb(229, 229, 0);
        SolidBrush estimateBrush = new SolidBrush(estimateColor);

        Color savingsColor = Color.White;
        SolidBrush savingsBrush = new SolidBrush(savingsColor);
        

        //draw button text

        g.DrawString("Estimated Annual Savings", textFont, estimateBrush, new RectangleF(5, 0, Width - 5, Height), sf);
        // The savings figure gets its own rectangle starting at x=160, to the right of the
        // caption's rectangle at x=5. The shared StringFormat centres both vertically within the
        // control's height.
        g.DrawString(savingsText, textFont, savingsBrush, new RectangleF(160, 0, Width - 160, Height), sf);

        // The font, format and brushes are created anew on every paint, so each one is disposed
        // here to release its GDI resources.
        textFont.Dispose();
        sf.Dispose();
        estimateBrush.Dispose();
        savingsBrush.Dispose();
    }

    #endregion graphics
}

/*
 * Builds a small panel with a header label, a body label and one or two buttons sized to their
 * text, laid out top to bottom. Every constructor funnels into Initialize, where each control's
 * position depends on the sizes of the controls placed above it. Callers attach click behaviour
 * afterwards through two write-only properties.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NUnit.Framework;

using Seltenix.StarGate.SDK;

namespace Seltenix.EcoTool
{
    /// <summary>
    /// This class will simplify popup creation...when a window needs to display
    /// a simple yes/no choice with an OK button.  Only set the events you want
    /// the buttons to have.
    /// </summary>
    public class SimplePopup : UserControl
    {
        /// <summary>
        /// Both buttons always exist, but button2 is added to Controls only when a second caption
        /// is given.
        /// </summary>
        private GreenButton button1 = new GreenButton(GreenButton.StripSize.Large, 30);
        private GreenButton button2 = new GreenButton(GreenButton.StripSize.Large, 30);
        private Label headerLabel = new Label();
        private Label bodyLabel = new Label();

        public SimplePopup(string headerText, string bodyText)
        {
            // The two-argument form gives the popup OK and Cancel buttons.
            Initialize(headerText, bodyText, "OK", "Cancel", 0, 0);
        }

        public SimplePopup(string headerText, string bodyText, string btn1Text)
        {
            // A null second caption makes Initialize add only one button.
            Initialize(headerText, bodyText, btn1Text, null, 0, 0);
        }

        public SimplePopup(string headerText, string bodyText, string btn1Text, string btn2Text)
        {
            Initialize(headerText, bodyText, btn1Text, btn2Text, 0, 0);
        }

        public SimplePopup(string headerText, string bodyText, string btn1Text, string btn2Text, int fontSizeBody, int yPosButtons)
        {
            Initialize(headerText, bodyText, btn1Text, btn2Text, fontSizeBody, yPosButtons);
        }

        /// <summary>
        /// A fontSizeBody or yPosButtons of zero or less keeps the default font and layout.
        /// </summary>
        private void Initialize(string headerText, string bodyText, string btn1Text, string btn2Text, int fontSizeBody, int yPosButtons)
        {
            headerLabel.Location = new Point(10, 7);
            headerLabel.Font = SeltenixFonts.StandardHeader;
            headerLabel.ForeColor = System.Drawing.Color.DimGray;
            headerLabel.BackColor = System.Drawing.Color.Transparent;
            headerLabel.Text = headerText;
            headerLabel.AutoSize = true;

            // The body sits 15 pixels below the header. With a custom font size, the gap narrows
            // to 5 and the body switches to bold Arial measured in world units.
            bodyLabel.Location = new Point(10, headerLabel.Location.Y + headerLabel.Size.Height + 15);
            bodyLabel.Font = SeltenixFonts.Standard;
            if(fontSizeBody > 0)
            {
                bodyLabel.Location = new Point(10, headerLabel.Location.Y + headerLabel.Size.Height + 5);
                bodyLabel.Font = new Font("Arial", fontSizeBody, FontStyle.Bold, System.Drawing.GraphicsUnit.World);
            }
            bodyLabel.ForeColor = System.Drawing.Color.DimGray;
            bodyLabel.BackColor = System.Drawing.Color.Transparent;
            bodyLabel.Text = bodyText;
            bodyLabel.AutoSize = true;

            // Reading Handle creates the control's window if it does not yet exist, so that text
            // can be measured before the control is shown.
            Graphics gfx = Graphics.FromHwnd(this.Handle);
            SizeF measurement = gfx.MeasureString(btn1Text,
                                    SeltenixFonts.Button);
            button1.Font = SeltenixFonts.Button;
            // By default the buttons start 50 pixels below the body. A positive yPosButtons
            // replaces that with an absolute Y position.
            button1.Location = new Point(10, bodyLabel.Location.Y + bodyLabel.Size.Height + 50);
            if(yPosButtons > 0)
                button1.Location = new Point(10, yPosButtons);
            // Each button is its measured caption size plus 5 pixels in each direction.
            button1.Size = measurement.ToSize() + new Size(5, 5);
            button1.TabIndex = 0;
            button1.Text = btn1Text;
            if(btn2Text != null)
            {
                SizeF measurement2 = gfx.MeasureString(btn2Text,
                               SeltenixFonts.Button);
                button2.Font = SeltenixFonts.Button;
                // Placed 5 pixels right of button1, on the same row.
                button2.Location = new Point(button1.Location.X + button1.Size.Width + 5,
                                                button1.Location.Y);
                button2.Size = measurement2.ToSize() + new Size(5, 5);
                button2.TabIndex = 1;
                button2.Text = btn2Text;
                this.Controls.AddRange(new Control[4] { headerLabel, bodyLabel, button1, button2 });
            }
            else
            {
                this.Controls.AddRange(new Control[3] { headerLabel, bodyLabel, button1 });
            }
            gfx.Dispose();
        }
        /// <summary>
        /// Each assignment adds another handler with +=, and none are ever removed. Assigning the
        /// same handler twice makes it run twice per click.
        /// </summary>
        public EventHandler OnButton1Click
        {
            set
            {
                button1.Click += value;
            }
        }
        /// <summary>
        /// On a one-button popup this still attaches to button2, which is never added to the panel
        /// and so never receives a click.
        /// </summary>
        public EventHandler OnButton2Click
        {
            set
            {
                button2.Click += value;
            }
        }
    }
}

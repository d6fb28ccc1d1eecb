/*
 * Lays out a settings panel over a bitmap background: edit boxes for energy cost, days per week
 * and hours per day, a power-supply check box and OK/Cancel buttons. ProcessKeyPreview filters
 * keystrokes bound for the three edit boxes, so letters, whitespace, punctuation and symbols never
 * reach them. When the energy cost box loses focus, its text is reparsed and normalised, or
 * replaced by startPowerCost if it does not parse.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Seltenix.EcoTool;

public class GrayOverlayWindow : UserControl
{
	#region members

    /// <summary>
    /// This value is written back into the energy cost box when that box's text fails to parse. It
    /// stays 0 unless a caller sets it.
    /// </summary>
    public double startPowerCost;

    public TextBox editboxEnergyCost = new TextBox();
    public TextBox editboxDaysPerWeek = new TextBox();
    public TextBox editboxHoursPerDay = new TextBox();
    public GreenButton okButton = new GreenButton(GreenButton.StripSize.Large, 30);
    public GreenButton cancelButton = new GreenButton(GreenButton.StripSize.Large, 60);
    public Label infoText = new Label();
    public CheckBox psuCheckBox = new CheckBox();
    public Label headLabel = new Label();

    private ToolTip psuToolTip = new ToolTip();

    public Label headerComputerIsUsed = new Label();
    public Label headerDaysPerWeek = new Label();
    public Label headerHoursPerDay = new Label();
    public Label headerEnergyCostPrefix = new Label();
    public Label headerEnergyCostPostFix = new Label();

    private static Image background = new Bitmap(typeof(EcoToolForm), "Resources.pane_bg.png");
	#endregion members

	#region constructors
	
	public GrayOverlayWindow()
	{
		InitializeComponent();

    }
	
	#endregion constructors
	
	#region methods
	
	#region Seltenix-Graphics-Methods
	
	/// <summary>
	/// The three edit boxes are created again here, replacing the instances from the field
	/// initializers. The Leave handler is attached to the new energy cost box.
	/// </summary>
	public void InitializeComponent()
	{
		//------
		//panel
		//------
		// initialize the text fields of the form
        
        headLabel.Location = new System.Drawing.Point(6, 7);
		headLabel.Size = new System.Drawing.Size(400, 30);
        headLabel.Text = "Advanced Settings";
        headLabel.Font = SeltenixFonts.StandardHeader;

        headLabel.ForeColor = System.Drawing.Color.DimGray;
        headLabel.BackColor = System.Drawing.Color.Transparent;

        headerEnergyCostPrefix.Location = new System.Drawing.Point(20, 35);
        headerEnergyCostPrefix.Size = new System.Drawing.Size(100, 20);
        headerEnergyCostPrefix.Text = MainResources.GrayOverlayEnergyCost;
        headerEnergyCostPrefix.Font = SeltenixFonts.Standard;

        headerEnergyCostPrefix.ForeColor = System.Drawing.Color.DimGray;
        headerEnergyCostPrefix.BackColor = System.Drawing.Color.Transparent;

        editboxEnergyCost = new TextBox();
        editboxEnergyCost.Location = new System.Drawing.Point(45, 55);
        editboxEnergyCost.Font = SeltenixFonts.EditBox;

        editboxEnergyCost.Size = new System.Drawing.Size(40, 5);

        editboxEnergyCost.MaxLength = 5;
        editboxEnergyCost.TabIndex = 0;
        editboxEnergyCost.Leave += new EventHandler(editboxEnergyCost_Leave);

        headerEnergyCostPostFix.Location = new System.Drawing.Point(90, 60);
        headerEnergyCostPostFix.Size = new System.Drawing.Size(100, 20);
        headerEnergyCostPostFix.Text = MainResources.GrayOverlayPerkWh;
        headerEnergyCostPostFix.Font = SeltenixFonts.Standard;

        headerEnergyCostPostFix.ForeColor = System.Drawing.Color.DimGray;
        headerEnergyCostPostFix.BackColor = System.Drawing.Color.Transparent;

        headerComputerIsUsed.Location = new System.Drawing.Point(20, 85);
        headerComputerIsUsed.Size = new System.Drawing.Size(200, 20);
        headerComputerIsUsed.Text = MainResources.GrayOverlayComputerIsUsed;
        headerComputerIsUsed.Font = SeltenixFonts.Standard;

        headerComputerIsUsed.ForeColor = System.Drawing.Color.DimGray;
        headerComputerIsUsed.BackColor = System.Drawing.Color.Transparent;

        headerDaysPerWeek.Location = new System.Drawing.Point(90, 110);
        headerDaysPerWeek.Size = new System.Drawing.Size(200, 20);
        headerDaysPerWeek.Text = MainResources.GrayOverlayDaysPerWeek;
        headerDaysPerWeek.Font = SeltenixFonts.Standard;

        headerDaysPerWeek.ForeColor = System.Drawing.Color.DimGray;
        headerDaysPerWeek.BackColor = System.Drawing.Color.Transparent;

        editboxDaysPerWeek = new TextBox();
        editboxDaysPerWeek.Font = SeltenixFonts.EditBox;
        editboxDaysPerWeek.Location = new System.Drawing.Point(45, 105);

        editboxDaysPerWeek.Size = new System.Drawing.Size(40, 5);
        
        editboxDaysPerWeek.MaxLength = 1;
        editboxDaysPerWeek.TabIndex = 1;

        headerHoursPerDay.Location = new System.Drawing.Point(90, 135);
        headerHoursPerDay.Size = new System.Drawing.Size(200, 20);
        headerHoursPerDay.Text = MainResources.GrayOverlayHoursPerDay;
        headerHoursPerDay.Font = SeltenixFonts.Standard;

        headerHoursPerDay.ForeColor = System.Drawing.Color.DimGray;
        headerHoursPerDay.BackColor = System.Drawing.Color.Transparent;

        editboxHoursPerDay = new TextBox();
        editboxHoursPerDay.Location = new System.Drawing.Point(45, 130);
        editboxHoursPerDay.Font = SeltenixFonts.EditBox;

        editboxHoursPerDay.Size = new System.Drawing.Size(40, 5);
        
        editboxHoursPerDay.MaxLength = 2;
        editboxHoursPerDay.TabIndex = 2;

        infoText.Font = SeltenixFonts.Small;
        infoText.Location = new System.Drawing.Point(5, 190);
        infoText.Text = MainResources.MoreSettingsAssumptions;
        infoText.BackColor = System.Drawing.Color.Transparent;
        infoText.ForeColor = Color.Black;
        infoText.AutoSize = true;

        psuCheckBox.Font = SeltenixFonts.Standard;
        psuCheckBox.Text = "80 PLUS Power Supply";
        psuCheckBox.Location = new System.Drawing.Point(45, 160);
        psuCheckBox.Size = new System.Drawing.Size(180, 25);
        psuCheckBox.ForeColor = Color.DimGray;
        psuCheckBox.BackColor = Color.Transparent;
        psuCheckBox.TabIndex = 3;

        psuToolTip = new ToolTip();
        psuToolTip.SetToolTip(psuCheckBox, MainResources.GrayOverlayPSUToolTip);
        psuToolTip.InitialDelay = 0;
        psuToolTip.UseFading = false;


        okButton.Text = "OK";

        okButton.Location = new System.Drawing.Point(170, 260);
        okButton.Size = new Size(30, 17);

        okButton.TabIndex = 4;

        cancelButton.Text = "Cancel";

        cancelButton.Location = new System.Drawing.Point(210, 260);
        cancelButton.Size = new Size(60, 17);

        cancelButton.TabIndex = 5;

        this.Controls.AddRange(new Control[] { headLabel, headerComputerIsUsed,headerDaysPerWeek, headerEnergyCostPostFix, headerEnergyCostPrefix, headerHoursPerDay, editboxDaysPerWeek, editboxEnergyCost, editboxHoursPerDay, okButton, cancelButton, psuCheckBox, infoText});
    }
    protected override void OnPaintBackground(PaintEventArgs e)
    {
        //use the background picture graphic
        Graphics g = e.Graphics;
        // The bitmap is drawn 4 pixels left of the origin. Nothing else fills the background.
        g.DrawImage(background, new Point(-4, 0));

    }

    protected override bool ProcessKeyPreview(ref Message m) 
    {
      // Test for keys going to edit boxes:
      if ((m.HWnd == editboxEnergyCost.Handle) ||
          (m.HWnd == editboxDaysPerWeek.Handle) ||
          (m.HWnd == editboxHoursPerDay.Handle))
      {
          // Casting to ushort keeps the low 16 bits of WParam. For key-down messages these hold
          // the key code, and for WM_CHAR they hold the typed character.
          int keycode = (ushort)m.WParam.ToInt32();

          // delete key is special - only the energy cost box lets it through
          if (keycode == (int)Keys.Delete)
          {
              // Returning true marks the message as handled, so it never reaches the box.
              return m.HWnd != editboxEnergyCost.Handle;
          }

          // Let movement keys through (not a typed character with the same code: 0x102 is WM_CHAR)
          if (m.Msg != 0x102 &&
              ((keycode == (int)Keys.Left) ||
              (keycode == (int)Keys.Right) ||
              (keycode == (int)Keys.Home) ||
              (keycode == (int)Keys.End)))
          {
              // Returning false lets the box handle the key normally.
              return false;
          }

          // The same character test covers key codes and WM_CHAR characters. For a typed '5'
          // nothing matches and the message goes on to the box; for 'a' IsLetter matches and the
          // message is dropped.
          char character = (char)m.WParam.ToInt32();

          // Character check:   
          if (char.IsLetter(character) ||
              char.IsSeparator(character) ||
              char.IsSymbol(character) ||
              char.IsWhiteSpace(character) ||
              char.IsSurrogate(character) ||
              char.IsPunctuation(character))
          {
              // Block anything that is not a number
              return true;
          }
      }
      // Messages for other controls, and keys that passed the checks above, get the normal preview
      // handling.
      return base.ProcessKeyPreview( ref m);
    }

    private void editboxEnergyCost_Leave(object sender, EventArgs e)
    {
        double doubleNumber;

        // The text is parsed with the current culture and rewritten in double.ToString form. A
        // single decimal digit is then padded to two: "0.1" becomes "0.10", while "0.125" and "12"
        // stay as they are. The padding looks only for '.'.
        if (double.TryParse(editboxEnergyCost.Text, out doubleNumber))
        {
            editboxEnergyCost.Text = doubleNumber.ToString();

            int decimalPos = editboxEnergyCost.Text.IndexOf(".");

            if (decimalPos > 0)
            {
                if (decimalPos == (editboxEnergyCost.Text.Length - 2))
                {
                    editboxEnergyCost.Text += "0";
                }
                else if (editboxEnergyCost.Text.EndsWith("."))
                {
                    editboxEnergyCost.Text = editboxEnergyCost.Text.Remove(editboxEnergyCost.Text.Length - 1);
                }
            }
        }
        else
        {
            // Unparsable or empty text is replaced with startPowerCost as is, with no padding. For
            // example, "abc" becomes "0.1" when startPowerCost is 0.1.
            editboxEnergyCost.Text = this.startPowerCost.ToString();
        }

    }
	#endregion Seltenix-Graphics-Methods

	#endregion methods
}

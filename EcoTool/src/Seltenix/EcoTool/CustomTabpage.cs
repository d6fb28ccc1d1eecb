using System.Windows.Forms;

namespace Seltenix.EcoTool
{
	/// <summary>
    /// Custom TabPage for overriding the OnPaintBackground event
	/// </summary>
	internal class CustomTabpage : TabPage
	{

        #region trap overloaded functions
        /// <summary>
        /// The single place to change background painting; it currently paints exactly as TabPage
        /// does.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e); 
        }
        #endregion
	}
}

/*
 * Creates each Arial font once and hands it out through static read-only properties. Every caller
 * therefore receives the same shared Font instance, and disposing it would break all other users.
 * Sizes are given in world units rather than points.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Seltenix.EcoTool
{
    internal class SeltenixFonts
    {
        private static System.Drawing.Font fontStandardHeader = new Font("Arial", 13, FontStyle.Bold, GraphicsUnit.World);
        private static System.Drawing.Font fontStandard = new Font("Arial", 11, FontStyle.Bold, GraphicsUnit.World);
        private static System.Drawing.Font fontButton = new Font("Arial", 10, FontStyle.Bold, GraphicsUnit.World);
        /// <summary>
        /// Small and EditBox use the overload without a FontStyle, so they are regular weight,
        /// while the other three are bold.
        /// </summary>
        private static System.Drawing.Font fontSmall = new Font("Arial", 9, GraphicsUnit.World);
        private static System.Drawing.Font fontEditBox = new Font("Arial", 12, GraphicsUnit.World);

        public static Font Button
        {
            get { return fontButton; }
        }
        public static Font StandardHeader
        {
            get { return fontStandardHeader; }
        }
        public static Font Standard
        {
            get { return fontStandard; }
        }
        public static Font EditBox
        {
            get { return fontEditBox; }
        }
        public static Font Small
        {
            get { return fontSmall; }
        }
    }
}

/*
 * Reports whether the window behind a handle renders at a horizontal DPI above 96. The private
 * constructor leaves only the static method usable.
 */
using System;
using System.Drawing;

namespace Seltenix.EcoTool
{
    internal class GraphicsUtility
    {
        private GraphicsUtility()
        {
        }
        
        public static bool LargerFonts(IntPtr handle)
        {
            //Is the DPI setting > normal 96 DPI?
            using (Graphics graphics = Graphics.FromHwnd(handle))
            {
                if (graphics.DpiX > 96) 
                    return true;
            }
                
            return false;
        }
    }
}

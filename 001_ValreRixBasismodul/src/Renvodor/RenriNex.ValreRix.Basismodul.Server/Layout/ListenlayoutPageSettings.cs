/*
 * Margin presets in hundredths of an inch, ordered left, right, top, bottom as Margins expects;
 * NormalMargins seeds every new Listenlayout. The instance properties carry orientation, margins
 * and paper name together.
 */
using System.Drawing.Printing;

namespace RenriNex.ValreRix.Basismodul
{
    public class ListenlayoutPageSettings
    {
        /// <summary>
        /// A value of 100 is one inch, which Listenlayout.MarginLeftM reports as 25.4 mm.
        /// </summary>
        public static readonly Margins NormalMargins = new Margins(100, 100, 100, 78);
        public static readonly Margins SmallMargins = new Margins(50, 50, 50, 50);
        public static readonly Margins MediumMargins = new Margins(75, 75, 100, 100);
        public static readonly Margins LargeMargins = new Margins(200, 200, 100, 100);
        public static readonly Margins CustomMargins = new Margins(100, 100, 100, 80);
        
        public bool Landscape { get; set; }
        public Margins Margins { get; set; }
        public string PaperSizeName { get; set; }
    }
}

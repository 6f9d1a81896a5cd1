/*
 * Registry of supported paper sizes, width and height in millimetres, filled once by the static
 * constructor with A4 and A3. Instances are created only there, so Find hands out one shared
 * object per name. Listenlayout.PaperSize resolves its PaperSizeName this way.
 */
using System.Collections.Generic;

namespace RenriNex.ValreRix.Basismodul
{
    public class ListenlayoutPaperSize
    {
        private static Dictionary<string, ListenlayoutPaperSize> dict;

        private readonly string name;
        private readonly double widthM;
        private readonly double heightM;

        private ListenlayoutPaperSize(string name, double widthM, double heightM)
        {
            this.name = name;
            this.widthM = widthM;
            this.heightM = heightM;
        }

        static ListenlayoutPaperSize()
        {
            dict = new Dictionary<string, ListenlayoutPaperSize>();

            dict.Add("A4", new ListenlayoutPaperSize("A4", 210, 297));
            dict.Add("A3", new ListenlayoutPaperSize("A3", 297, 420));
        }

        public double HeightM
        {
            get { return heightM; }
        }

        public double WidthM
        {
            get { return widthM; }
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Case-sensitive, so a4 returns null like any unregistered name; a null name throws from
        /// ContainsKey.
        /// </summary>
        public static ListenlayoutPaperSize Find(string name)
        {
            if (dict.ContainsKey(name))
                return dict[name];
            return null;
        }
    }
}

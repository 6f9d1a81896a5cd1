/*
 * Holds tabular form data as headers plus rows of cells, with two lookup dictionaries keyed by
 * string.
 */
using System.Collections.Generic;

namespace RenriNex.ValreRix.Basismodul
{
    public class FormularDataSource
    {
        /// <summary>
        /// Both dictionaries are created with the object and have no setters, so callers fill them
        /// in place.
        /// </summary>
        private readonly Dictionary<string, string> displayNames = new Dictionary<string, string>();
        private readonly Dictionary<string, byte[]> dictImagesBytes = new Dictionary<string, byte[]>();

        public Dictionary<string, string> DisplayNames
        {
            get { return displayNames; }
        }
        public Dictionary<string, byte[]> DictImagesBytes
        {
            get { return dictImagesBytes; }
        }

        public string[] Headers { get; set; }
        public string[][] Cells { get; set; }
    }
}

/*
 * Data carriers marked JsonSerializable for remoting. One carries a form document with its display
 * names, row data and image bytes, and the other carries a grid's column definitions and layout.
 */
using System.Collections.Generic;

namespace RenriNex.ValreRix.Basismodul
{
    [Remoting.JsonSerializable]
    public class FormularViewModelDefinition : Remoting.ReferenceDefinition
    {
        public string Dateityp { get; set; }
        public byte[] Document { get; set; }
        public Dictionary<string, string> DisplayNames { get; set; }
        /// <summary>
        /// Each array element is one row, mapping a name to its value.
        /// </summary>
        public Dictionary<string, object>[] DataSource { get; set; }
        public Dictionary<string, byte[]> DictImageBytes { get; set; }
    }

    [Remoting.JsonSerializable]
    public class GridViewModelDefinition : Remoting.ReferenceDefinition
    {
        /// <summary>
        /// Columns as produced by an IListenlayoutDefinition, such as its primary and rest columns.
        /// </summary>
        public IEnumerable<ListenlayoutColumnDefinition> ColumnDefinitions { get; set; }
        public GridLayout Layout { get; set; }
    }
}

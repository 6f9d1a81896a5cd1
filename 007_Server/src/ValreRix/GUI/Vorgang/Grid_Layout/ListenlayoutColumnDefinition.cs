/*
 * Describes one list layout column for JSON serialization: a header, a data path, a property name
 * and a column type. The property name and type are fixed at construction, while the header and
 * path can be replaced later through SetHeader and SetPath.
 */
using RenriNex.Remoting;

namespace RenriNex.ValreRix.Basismodul
{
    [JsonSerializable]
    public class ListenlayoutColumnDefinition
    {
        private readonly string propertyName;
        private readonly ListenlayoutColumnType type;
        private string header;
        private string path;

        /// <summary>
        /// The column type defaults to Text when none is given.
        /// </summary>
        public ListenlayoutColumnDefinition(string header, string path, string propertyName, ListenlayoutColumnType type = ListenlayoutColumnType.Text)
        {
            this.header = header;
            this.path = path;
            this.propertyName = propertyName;
            this.type = type;
        }

        public string Header { get { return header; } }

        public string Path { get { return path; } }

        public string PropertyName { get { return propertyName; } }

        public ListenlayoutColumnType Type { get { return type; } }

        /// <summary>
        /// Returns the header, so a column shows up by its caption wherever it is turned into text.
        /// </summary>
        public override string ToString() { return Header; }

        public void SetPath(string path)
        {
            this.path = path;
        }

        public void SetHeader(string header)
        {
            this.header = header;
        }
    }
}

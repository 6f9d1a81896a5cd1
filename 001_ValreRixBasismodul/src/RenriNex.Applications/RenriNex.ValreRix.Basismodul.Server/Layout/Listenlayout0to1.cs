/*
 * Turns a version 0 layout document into the version 1 format. The old document keeps its grid
 * settings as an embedded XML string. Convert reads that string and builds a GridLayout of group
 * count, sort items, total summaries and columns, then serializes the whole object again. The
 * class mirrors the old root element so XmlHelper can read and write it.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    [XmlRoot("Listenlayout")]
    public class Listenlayout0To1
    {
        /// <summary>
        /// SerializedLayout must hold well-formed XML; only the $GridControl child of its first
        /// element is read. Without that section the result keeps an empty GridLayout, with no Nr
        /// column, and still gets version 1.
        /// </summary>
        internal static string Convert(string xml)
        {
            var layout = XmlHelper.Deserialize<Listenlayout0To1>(xml);
            layout.GridLayout = new GridLayout();

            using (var reader = new StringReader(layout.SerializedLayout))
            {
                var doc = XDocument.Load(reader);
                var root = doc.Elements().First();

                var gridControlSection = root.FirstOrDefaultElement("$GridControl");

                if (gridControlSection != null)
                {
                    layout.GridLayout.GroupCount = gridControlSection.FirstOrDefaultInt("GroupCount");

                    foreach (var element in gridControlSection.AllElements("SortInfo"))
                    {
                        var item = new GridSortInfoItem();

                        var sortOrder = element.FirstOrDefaultString("SortOrder");
                        // Any value other than Ascending, including a missing one, becomes
                        // Descending.
                        item.SortOrder = (sortOrder == "Ascending") ? SortDirection.Ascending : SortDirection.Descending;

                        item.ColumnName = element.FirstOrDefaultConvertedColumnName("FieldName");

                        // Entries whose field name converts to null are dropped.
                        if (item.ColumnName != null)
                            layout.GridLayout.SortInfoItems.Add(item);
                    }

                    foreach (var element in gridControlSection.AllElements("TotalSummary"))
                    {
                        var item = new GridTotalSummaryItem();

                        var summaryType = element.FirstOrDefaultString("SummaryType");

                        switch (summaryType)
                        {
                            case "Average":
                                item.SummaryType = GridSummaryType.Average;
                                break;
                            case "Count":
                                item.SummaryType = GridSummaryType.Count;
                                break;
                            case "Max":
                                item.SummaryType = GridSummaryType.Max;
                                break;
                            case "Min":
                                item.SummaryType = GridSummaryType.Min;
                                break;
                            case "Sum":
                                item.SummaryType = GridSummaryType.Sum;
                                break;
                            // Unknown or missing summary types fall back to Count.
                            default:
                                item.SummaryType = GridSummaryType.Count;
                                break;
                        }

                        item.ColumnName = element.FirstOrDefaultConvertedColumnName("FieldName");
                        item.ShowInColumnName = element.FirstOrDefaultConvertedColumnName("ShowInColumn");

                        if (item.ColumnName != null)
                            layout.GridLayout.TotalSummaryItems.Add(item);
                    }

                    // Nr hinzufügen "von Hand"
                    layout.GridLayout.Columns.Add(new GridColumnLayout()
                                                      {
                                                          ColumnName = "Nr",
                                                          ActualWidth = 40
                                                      });

                    var columnsSection = gridControlSection;

                    // Ordering by VisibleIndex makes the new list follow the old on-screen order
                    // after Nr. A column is left out when it has no name, when it is hidden
                    // (Visible counts as true when absent) or when IsGrouped reports it. IsGrouped
                    // is asked only after GroupCount and the sort items are filled in.
                    foreach (var element in columnsSection.AllElements("Columns").OrderBy(e => e.FirstOrDefaultInt("VisibleIndex")))
                    {
                        var item = new GridColumnLayout();
                        item.ColumnName = element.FirstOrDefaultString("Name");
                        item.ActualWidth = element.FirstOrDefaultDouble("ActualWidth");

                        var visible = element.FirstOrDefaultBool("Visible", true);
                        var isGrouped = layout.GridLayout.IsGrouped(item.ColumnName);

                        if (item.ColumnName != null && visible && !isGrouped)
                            layout.GridLayout.Columns.Add(item);
                    }
                }
            }

            // With version 1 set, Listenlayout.ConvertToCurrentVersion carries the layout on from
            // step 1.
            layout.Version = 1;
            return XmlHelper.Serialize(layout);
        }

        [XmlAttribute]
        public int Version { get; set; }
        
        /// <summary>
        /// Embedded XML text of the old grid; as an element it is written back out alongside the
        /// new GridLayout.
        /// </summary>
        [XmlElement]
        public string SerializedLayout { get; set; }
        [XmlElement]
        public GridLayout GridLayout { get; set; }

        [XmlAttribute]
        public SchülerFilter SchülerFilter { get; set; }
        [XmlAttribute]
        public DateTime LastWriteAccess { get; set; }
        [XmlAttribute]
        public string ListenTitel { get; set; }
    }
}

/*
 * Imports pupil records from a DataTable into new SchülerBewegung entities, guided by a column
 * mapping and per-field value mappings that are stored as JSON in the global import settings.
 * ImportSchülerContext holds the state that all import steps share. Setting Table loads the stored
 * mapping whose column set matches the table, or creates a new one. UpdateColumnMapping builds the
 * target fields and the column mapping, and UpdateDataMappings builds the value mappings from the
 * distinct cell values; GetCellError and Import depend on both and must run after them.
 * ImportSchülerWorkflow registers one context and chains the steps: file choice, column mapping,
 * value mapping, review, summary, then a duplicate check on ErzbPerson.
 */
using ClosedXML.Excel;
using RenriNex.Ambassador.Messaging.Server;
using RenriNex.Ambassador.Platform.Server;
using RenriNex.Entities;
using RenriNex.Entities.Persistence;
using RenriNex.ValreRix.Basismodul.Properties;
using RenriNex.ValreRix.Basismodul.ViewModels.Views;
using RenriNex.ValreRix.Platform;
using RenriNex.ObjectAccess;
using RenriNex.ViewModels;
using GenericParsing;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Shared import state: the source table, the target fields, the ImportMapping being edited,
    /// and the value-mapping instances keyed by their ImportDataMapping.
    /// </summary>
    public class ImportSchülerContext
    {
        /// <summary>
        /// Source header to target path pairs, applied in UpdateColumnMapping after the instance
        /// has been built from the stored mapping.
        /// </summary>
        private static readonly IEnumerable<ImportSourceTargetMappingItem> defaultColumnMappingItems;

        static ImportSchülerContext()
        {
            defaultColumnMappingItems = new List<ImportSourceTargetMappingItem>
            {
                new ImportSourceTargetMappingItem { Source = "BZPnam", Target = "Schüler.Name" },
                new ImportSourceTargetMappingItem { Source = "BZPvor", Target = "Schüler.Vorname" },
                new ImportSourceTargetMappingItem { Source = "BZPgeschl", Target = "Schüler.Geschlecht" },
                new ImportSourceTargetMappingItem { Source = "BZPgeb", Target = "Schüler.Geburtsdatum" },
                new ImportSourceTargetMappingItem { Source = "BZPgor", Target = "Schüler.Geburtsort" },
                new ImportSourceTargetMappingItem { Source = "BZPaHwStr", Target = "Schüler.Adresse.StrasseOhneHausnummer" },
                new ImportSourceTargetMappingItem { Source = "BZPaHwHnrk", Target = "Schüler.Adresse.Hausnummer" },
                new ImportSourceTargetMappingItem { Source = "BZPaHwPlz", Target = "Schüler.Adresse.PLZ" },
                new ImportSourceTargetMappingItem { Source = "BZPaHwOrt", Target = "Schüler.Adresse.Ort" },
                new ImportSourceTargetMappingItem { Source = "BZPaHwOrtsteil", Target = "Schüler.Adresse.Ortsteil" },
                new ImportSourceTargetMappingItem { Source = "BZPstb", Target = "Schüler.Nationalität" },
                new ImportSourceTargetMappingItem { Source = "BZPrel", Target = "Schüler.Konfession" },
                new ImportSourceTargetMappingItem { Source = "BZPid", Target = "Schüler.SchülerId" },
                new ImportSourceTargetMappingItem { Source = "Vertragsgegenstand", Target = "LlsVertragsgegenstand" },
                new ImportSourceTargetMappingItem { Source = "GeschäftspartnerID", Target = "LlsGeschaeftspartnerSb" },
                new ImportSourceTargetMappingItem { Source = "SBID", Target = "EwoMerkmalSb" },
                new ImportSourceTargetMappingItem { Source = "MUTnam", Target = "Schüler.Mutter.Name" },
                new ImportSourceTargetMappingItem { Source = "MUTvor", Target = "Schüler.Mutter.Vorname" },
                new ImportSourceTargetMappingItem { Source = "MUTstr", Target = "Schüler.Mutter.Adresse.StrasseOhneHausnummer" },
                new ImportSourceTargetMappingItem { Source = "MUThnr", Target = "Schüler.Mutter.Adresse.Hausnummer" },
                new ImportSourceTargetMappingItem { Source = "MUTplz", Target = "Schüler.Mutter.Adresse.PLZ" },
                new ImportSourceTargetMappingItem { Source = "MUTort", Target = "Schüler.Mutter.Adresse.Ort" },
                new ImportSourceTargetMappingItem { Source = "MUTortsteil", Target = "Schüler.Mutter.Adresse.Ortsteil" },
                new ImportSourceTargetMappingItem { Source = "VATnam", Target = "Schüler.Vater.Name" },
                new ImportSourceTargetMappingItem { Source = "VATvor", Target = "Schüler.Vater.Vorname" },
                new ImportSourceTargetMappingItem { Source = "VATstr", Target = "Schüler.Vater.Adresse.StrasseOhneHausnummer" },
                new ImportSourceTargetMappingItem { Source = "VAThnr", Target = "Schüler.Vater.Adresse.Hausnummer" },
                new ImportSourceTargetMappingItem { Source = "VATplz", Target = "Schüler.Vater.Adresse.PLZ" },
                new ImportSourceTargetMappingItem { Source = "VATort", Target = "Schüler.Vater.Adresse.Ort" },
                new ImportSourceTargetMappingItem { Source = "VATortsteil", Target = "Schüler.Vater.Adresse.Ortsteil" },
            };
        }

        /// <summary>
        /// The persistence service.
        /// </summary>
        private readonly ItemPersistenceService<BasisItemContext> persistenceService;
        /// <summary>
        /// Used to create transient entities and to build the list layout's rest columns; no
        /// imported entity is created from it.
        /// </summary>
        private readonly BasisItemContext contextDummy;
        /// <summary>
        /// Transient movement graph used only to resolve paths: their types, read-only state,
        /// member descriptions and, through its Context, the Stammdaten. It is never added to the
        /// import result.
        /// </summary>
        private readonly SchülerBewegung bewegungDummy;
        private DataTable table;
        /// <summary>
        /// Target fields. They are null until UpdateColumnMapping runs, so TargetPaths,
        /// UpdateDataMappings and GetColumnDisplayString fail before then.
        /// </summary>
        private ListenlayoutColumnDefinition[] felder;
        /// <summary>
        /// Set by LoadMapping. GetOrCreateDataMapping appends new value mappings to it, and
        /// SaveMapping stores it by its Guid.
        /// </summary>
        private ImportMapping mapping;
        /// <summary>
        /// Rebuilt completely by UpdateDataMappings, and keyed by object identity of the
        /// ImportDataMapping.
        /// </summary>
        private Dictionary<ImportDataMapping, ImportSourceTargetMappingInstance> dataMappinginstances = new Dictionary<ImportDataMapping, ImportSourceTargetMappingInstance>();
        /// <summary>
        /// Stored settings with any other Version make both LoadMapping and SaveMapping throw
        /// VersionException.
        /// </summary>
        private const int currentVersion = 0;

        /// <summary>
        /// Builds a transient movement whose pupil has Mutter, Vater and Sonstige, and links it
        /// back into the pupil's SchülerBewegungen. With this graph, a path such as
        /// "Schüler.Vater.Adresse.PLZ" has a non-null head object to resolve against.
        /// </summary>
        public ImportSchülerContext(ItemPersistenceService<BasisItemContext> persistenceService, BasisItemContext contextDummy)
        {
            this.persistenceService = persistenceService;
            this.contextDummy = contextDummy;
            this.bewegungDummy = contextDummy.CreateTransient<SchülerBewegung>();
            this.bewegungDummy.Schüler = contextDummy.CreateTransient<Schüler>();
            this.bewegungDummy.Schüler.Mutter = contextDummy.CreateTransient<ErzbPerson>();
            this.bewegungDummy.Schüler.Vater = contextDummy.CreateTransient<ErzbPerson>();
            this.bewegungDummy.Schüler.Sonstige = contextDummy.CreateTransient<ErzbPerson>();
            this.bewegungDummy.Schüler.SchülerBewegungen.Add(bewegungDummy);
        }

        public DataTable Table
        {
            get => table;
            set
            {
                table = value;

                // Setting the table loads the matching mapping at once, so the table must have its
                // columns before it is assigned, and a null value fails inside LoadMapping.
                LoadMapping();
            }
        }

        /// <summary>
        /// Returns a copy of the paths of the current target fields.
        /// </summary>
        public IEnumerable<string> TargetPaths => felder.Select(f => f.Path).ToList();

        public ImportSourceTargetMappingInstance ColumnMappingInstance { get; private set; }

        /// <summary>
        /// Column names in the table's column order.
        /// </summary>
        public IEnumerable<string> SourceColumns => Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();


        /// <summary>
        /// Takes the union of the list layout's primary and rest columns, removes or renames them,
        /// and adds virtual columns to get felder. It then builds ColumnMappingInstance from the
        /// source columns, using the path as target id and the header as display text, and seeds it
        /// from the stored mapping. A table must already be set, because mapping is null before
        /// LoadMapping.
        /// </summary>
        public void UpdateColumnMapping()
        {
            var layout = new SchülerBewegungListenlayoutDefinition();
            var primaryColumns = layout.CreatePrimaryColumns();
            var restColumns = layout.CreateRestColumns(contextDummy);
            var list = primaryColumns.Union(restColumns).ToList();

            // Bewegung Spalten entfernen
            foreach (var colDef in list.ToArray())
            {
                // Only the first matching branch runs for each column. Columns that are renamed or
                // have their header changed never reach the read-only check at the end.
                if (colDef.Path.StartsWith("Schüler.ErsteErzb"))
                {
                    list.Remove(colDef);
                }
                else if (colDef.Path == "Schüler.Adresse_Internet")
                {
                    // Internet noch nicht drin
                    list.Remove(colDef);
                }
                else if (colDef.Path == "Schuljahr")
                {
                    // Schuljahr noch nicht drin
                    list.Remove(colDef);
                }
                else if (colDef.Path == "Schüler.Adresse_Land_Bundesland")
                {
                    // nur der richtige Pfad wird unterstützt
                    colDef.SetPath("Schüler.Adresse.Land_Bundesland");
                }
                else if (colDef.Path == "Schüler.AdresseSchüler.Strasse")
                {
                    // Rewrites the layout's AdresseSchüler paths to Schüler.Adresse, so they
                    // resolve on the pupil's Adresse and match default targets such as
                    // "Schüler.Adresse.PLZ".
                    colDef.SetPath("Schüler.Adresse.Strasse");
                    colDef.SetHeader("Straße mit Hausnummer");
                }
                else if (colDef.Path == "Schüler.AdresseSchüler.StrasseOhneHausnummer")
                {
                    colDef.SetPath("Schüler.Adresse.StrasseOhneHausnummer");
                }
                else if (colDef.Path == "Schüler.AdresseSchüler.Hausnummer")
                {
                    colDef.SetPath("Schüler.Adresse.Hausnummer");
                }
                else if (colDef.Path == "Schüler.AdresseSchüler.PLZ")
                {
                    colDef.SetPath("Schüler.Adresse.PLZ");
                }
                else if (colDef.Path == "Schüler.AdresseSchüler.Ort")
                {
                    colDef.SetPath("Schüler.Adresse.Ort");
                }
                else if (colDef.Path == "Schüler.AdresseSchüler.Ortsteil")
                {
                    colDef.SetPath("Schüler.Adresse.Ortsteil");
                }
                else if (colDef.Path == "Schüler.Mutter.Adresse.Strasse")
                {
                    // These headers are changed so the full-street columns can be told apart from
                    // the "ohne Hausnummer" columns added below.
                    colDef.SetHeader("Mutter Straße mit Hausnummer");
                }
                else if (colDef.Path == "Schüler.Vater.Adresse.Strasse")
                {
                    colDef.SetHeader("Vater Straße mit Hausnummer");
                }
                else if (colDef.Path == "Schüler.Sonstige.Adresse.Strasse")
                {
                    colDef.SetHeader("Sonstige BP Straße mit Hausnummer");
                }
                else if (bewegungDummy.IsPathReadOnly(colDef.Path))
                {
                    // Any remaining column whose path is read-only on the dummy movement cannot be
                    // set by Import, so it is dropped.
                    list.Remove(colDef);
                }
            }

            // Virtuelle Spalten hinzufügen
            list.Add(new ListenlayoutColumnDefinition("Klassenstufe", "Klasse.Stufe", null, ListenlayoutColumnType.Text));
            // Both class columns resolve to the single "Klasse" value mapping, and GetCell joins
            // their cells into one value.
            list.Add(new ListenlayoutColumnDefinition("Klassen-Parallelkennung", "Klasse.Parallelkennung", null, ListenlayoutColumnType.Text));

            // Street and house-number columns for the parents and the other person, which the list
            // layout does not provide.
            list.Add(new ListenlayoutColumnDefinition("Mutter Hausnummer", "Schüler.Mutter.Adresse.Hausnummer", null, ListenlayoutColumnType.Text));
            list.Add(new ListenlayoutColumnDefinition("Mutter Straße ohne Hausnummer", "Schüler.Mutter.Adresse.StrasseOhneHausnummer", null, ListenlayoutColumnType.Text));
            list.Add(new ListenlayoutColumnDefinition("Vater Hausnummer", "Schüler.Vater.Adresse.Hausnummer", null, ListenlayoutColumnType.Text));
            list.Add(new ListenlayoutColumnDefinition("Vater Straße ohne Hausnummer", "Schüler.Vater.Adresse.StrasseOhneHausnummer", null, ListenlayoutColumnType.Text));
            list.Add(new ListenlayoutColumnDefinition("Sonstige BP Hausnummer", "Schüler.Sonstige.Adresse.Hausnummer", null, ListenlayoutColumnType.Text));
            list.Add(new ListenlayoutColumnDefinition("Sonstige BP Straße ohne Hausnummer", "Schüler.Sonstige.Adresse.StrasseOhneHausnummer", null, ListenlayoutColumnType.Text));

            // The OrtOrtsteil paths are not set directly. Import splits each such cell into Ort
            // and Ortsteil with SplitOrtOrtsteil, and GetCellError skips them.
            list.Add(new ListenlayoutColumnDefinition("Ort und Ortsteil", "Schüler.Adresse.OrtOrtsteil", null, ListenlayoutColumnType.Text));
            list.Add(new ListenlayoutColumnDefinition("Mutter Ort und Ortsteil", "Schüler.Mutter.Adresse.OrtOrtsteil", null, ListenlayoutColumnType.Text));
            list.Add(new ListenlayoutColumnDefinition("Vater Ort und Ortsteil", "Schüler.Vater.Adresse.OrtOrtsteil", null, ListenlayoutColumnType.Text));
            list.Add(new ListenlayoutColumnDefinition("Sonstige BP Ort und Ortsteil", "Schüler.Sonstige.Adresse.OrtOrtsteil", null, ListenlayoutColumnType.Text));

            felder = list.ToArray();

            // The target Id is the column path. Import, GetCell and GetCellError all read
            // target.Id as a path.
            ColumnMappingInstance = new ImportSourceTargetMappingInstance(
                this.SourceColumns,
                felder,
                f => (f as ListenlayoutColumnDefinition).Path,
                f => (f as ListenlayoutColumnDefinition).Header,
                (ImportSourceTargetMapping)mapping.ColumnMapping);

            // Default target mapping items
            foreach (var item in defaultColumnMappingItems)
            {
                // Runs after the stored mapping is applied, each pair going through
                // MapIfNoConflict.
                ColumnMappingInstance.MapIfNoConflict(item.Source, item.Target);
            }
        }

        /// <summary>
        /// For every target field that has a source column, gets its value mapping and keeps each
        /// mapping once. It then collects the distinct non-empty cell values of all mapped fields
        /// sharing that mapping, over all rows, and creates one instance from them. Example:
        /// sources mapped to Klasse.Stufe and Klasse.Parallelkennung both give "5b" through
        /// GetCell, so "Klasse" receives "5b" once. Calling GetOrCreateDataMapping here can add new
        /// mappings to the stored mapping.
        /// </summary>
        public void UpdateDataMappings()
        {
            dataMappinginstances = felder
                .Where(f => this.ColumnMappingInstance.GetSource(f.Path) != null)
                .Select(f => GetOrCreateDataMapping(f.Path))
                .Where(dm => dm != null).Distinct()
                .Select(dm =>
                {
                    // The source table is scanned once for every value mapping, so the cost grows
                    // with rows times mappings.
                    var sources = felder
                        .Where(f => GetOrCreateDataMapping(f.Path) == dm)
                        .Select(f => ColumnMappingInstance.GetSource(f.Path))
                        .Where(source => source != null)
                        .SelectMany(source => this.Table.Rows.Cast<DataRow>().Select(row => this.GetCell(row, source))).Distinct()
                        .Where(source => !string.IsNullOrEmpty(source)).ToList();

                    // The value list is fixed when the instance is created. Cells edited later
                    // through SetCellRaw appear only after this method is called again.
                    return new { dm, instance = dm.CreateInstance(sources, bewegungDummy.Context) };
                })
                .ToDictionary(x => x.dm, x => x.instance);
        }

        /// <summary>
        /// Returns the trimmed cell text. For a Klasse target it ignores the given column and
        /// returns Stufe plus Parallelkennung, e.g. "5" and " b " give "5b", or just "5" if no
        /// Parallelkennung column is mapped. It throws when the source has no target, and a DBNull
        /// cell gives an empty string.
        /// </summary>
        public string GetCell(DataRow row, string source)
        {
            var target = ColumnMappingInstance.GetTarget(source);
            if (target == null)
            {
                throw new Exception("target is null");
            }

            if (target.Id.StartsWith("Klasse."))
            {
                var sourceKlassenstufe = ColumnMappingInstance.GetSource("Klasse.Stufe");
                var sourceParallelkennung = ColumnMappingInstance.GetSource("Klasse.Parallelkennung");
                var stufe = sourceKlassenstufe == null ? string.Empty : row[sourceKlassenstufe].ToString().Trim();
                var parallel = sourceParallelkennung == null ? string.Empty : row[sourceParallelkennung].ToString().Trim();

                return stufe + parallel;
            }
            else
            {
                return row[source].ToString().Trim();
            }
        }

        /// <summary>
        /// Zeilen ohne Name und Vorname werden nicht eingelesen.
        /// </summary>
        public bool IsNichtEingelesen(DataRow row)
        {
            // A row is dropped only when both name fields are unmapped or empty. One non-empty
            // field is enough for the row to be imported.
            var sourceName = ColumnMappingInstance.GetSource("Schüler.Name");
            var sourceVorname = ColumnMappingInstance.GetSource("Schüler.Vorname");
            return (sourceName == null || string.IsNullOrEmpty(GetCellRaw(row, sourceName)))
                && (sourceVorname == null || string.IsNullOrEmpty(GetCellRaw(row, sourceVorname)));
        }

        /// <summary>
        /// Reads a cell without a target lookup, so it works for unmapped columns and does not join
        /// the class columns the way GetCell does.
        /// </summary>
        public string GetCellRaw(DataRow row, string source)
        {
            return row[source].ToString().Trim();
        }

        /// <summary>
        /// Writes the value without trimming. Readers trim again when they read it.
        /// </summary>
        public void SetCellRaw(DataRow row, string source, string value)
        {
            row[source] = value;
        }

        public ImportSourceTargetMappingInstance GetDataMappingInstance(string path)
        {
            // The "Klasse." prefix is folded to "Klasse" inside GetOrCreateDataMapping. The
            // indexer below throws when the mapping is not in the dictionary, which happens when
            // no mapped column uses it or UpdateDataMappings has not run since.
            var dm = GetOrCreateDataMapping(path);
            if (dm != null)
            {
                return dataMappinginstances[dm];
            }
            return null;
        }

        /// <summary>
        /// The number of distinct value mappings from the last UpdateDataMappings.
        /// </summary>
        public int DataMappingCount => dataMappinginstances.Count();

        public ImportSourceTargetMappingInstance GetDataMappingInstance(int index)
        {
            // Positions follow the dictionary's Values order. MapHeuristic is applied on every
            // call, not only the first.
            var mappingInstance = dataMappinginstances.Values.ToArray()[index];
            mappingInstance.MapHeuristic(bewegungDummy.Context);
            return mappingInstance;
        }

        public string GetColumnDisplayString(string path)
        {
            // Returns the first header with this path, or null when there is none.
            return felder.Where(f => f.Path == path).Select(f => f.Header).FirstOrDefault();
        }

        /// <summary>
        /// Chooses the value mapping for a field: one per Stammdaten table, one per Gender,
        /// Händigkeit or bool type, and one for Klasse. Any other field returns null and is
        /// converted directly. A missing mapping is created and appended to the stored mapping, so
        /// SaveMapping also persists it.
        /// </summary>
        private ImportDataMapping GetOrCreateDataMapping(string path)
        {
            if (path.StartsWith("Klasse."))
            {
                // Both class columns share the "Klasse" mapping, and the Klasse property of the
                // movement supplies its member description.
                path = "Klasse";
            }

            // Null when the path's head object is null on the dummy, which then falls through
            // every case to null.
            var km = GetFeldType(path);

            // Stammdaten
            var stammMemberDescription = km as StammdatenEintragMemberDescription;
            if (stammMemberDescription != null)
            {
                // Two fields backed by the same Stammdaten table share one mapping, matched by
                // table name.
                var mapping = this.mapping.DataMappings.FirstOrDefault(m => m is ImportStammdatenEintragMapping aa && aa.StammdatenTableName == stammMemberDescription.StammdatenTableName);
                if (mapping == null)
                {
                    mapping = new ImportStammdatenEintragMapping() { StammdatenTableName = stammMemberDescription.StammdatenTableName };
                    this.mapping.DataMappings.Add(mapping);
                }

                return mapping;
            }

            // Primitive Typen
            if (km != null && new Type[] { typeof(Gender?), typeof(Händigkeit?), typeof(bool?) }.Contains(km.PropInfo.PropertyType))
            {
                // The name of the non-nullable type, e.g. "Boolean" for bool?, is resolved to a
                // mapping type through ImportDataMappingBinder. Any existing mapping whose type is
                // assignable to that type is reused.
                var targetTypeName = km.PropInfo.PropertyType.GetNonNullableType().Name;
                var dataMappingType = new ImportDataMappingBinder().BindToType(null, targetTypeName);
                var mapping = this.mapping.DataMappings.FirstOrDefault(m => dataMappingType.IsAssignableFrom(m.GetType()));
                if (mapping == null)
                {
                    mapping = (ImportDataMapping)Activator.CreateInstance(dataMappingType);
                    this.mapping.DataMappings.Add(mapping);
                }

                return mapping;
            }

            // Klasse
            if (km != null && km.PropInfo.PropertyType == typeof(Klasse))
            {
                // There is only one Klasse mapping per ImportMapping.
                var mapping = this.mapping.DataMappings.FirstOrDefault(m => m is ImportKlasseMapping);
                if (mapping == null)
                {
                    mapping = new ImportKlasseMapping();
                    this.mapping.DataMappings.Add(mapping);
                }

                return mapping;
            }

            return null;
        }

        public Type GetBewegungPathType(string path)
        {
            // Resolved against the dummy movement, so paths through Mutter, Vater or Sonstige have
            // a type even though imported rows create those objects only when needed.
            return bewegungDummy.GetPathType(path);
        }

        /// <summary>
        /// Looks up the tail property in the member descriptions of the head object's type, e.g.
        /// "Adresse" and "PLZ" for "Schüler.Adresse.PLZ".
        /// </summary>
        public MemberDescription GetFeldType(string path)
        {
            var bi = bewegungDummy.GetPathHeadValue<BasisItem>(path);
            var propName = bewegungDummy.GetPathTailPropertyName(path);
            if (bi == null)
            {
                return null;
            }

            return bi.Type.MemberDescriptions[propName];
        }

        /// <summary>
        /// Finds the first Gemeinde whose name starts the value, ignoring case. Example: "Neustadt
        /// - Nord" with Gemeinde "Neustadt" sets Ort "Neustadt". If an entry with that prefix has a
        /// Gemeindeteil that ends the value, that Gemeindeteil becomes Ortsteil. Otherwise the rest
        /// of the value, trimmed of spaces, hyphens and slashes, becomes "Nord". With no prefix
        /// match, the whole value goes to Ort and Ortsteil is left as it was.
        /// </summary>
        public void SplitOrtOrtsteil(string sourceValue, Adresse adresse)
        {
            if (!string.IsNullOrWhiteSpace(sourceValue))
            {
                sourceValue = sourceValue.Trim();

                // gehört diese Anschrift (ohne Zusätze) zu einer Gemeinde?
                var gemeinde = bewegungDummy.Context.Stammdaten.Gemeinden.FirstOrDefault(g => sourceValue.StartsWith(g.Gemeinde, System.StringComparison.CurrentCultureIgnoreCase));
                if (gemeinde != null)
                {
                    adresse.Ort = gemeinde.Gemeinde;
                    var gemeinde2 = bewegungDummy.Context.Stammdaten.Gemeinden.FirstOrDefault(g => sourceValue.StartsWith(g.Gemeinde, System.StringComparison.CurrentCultureIgnoreCase) && sourceValue.EndsWith(g.Gemeindeteil, System.StringComparison.CurrentCultureIgnoreCase));
                    if (gemeinde2 != null)
                    {
                        adresse.Ortsteil = gemeinde2.Gemeindeteil;
                    }
                    else
                    {
                        adresse.Ortsteil = sourceValue.Substring(gemeinde.Gemeinde.Length).Trim(" -/".ToCharArray());
                    }
                }
                else
                {
                    adresse.Ort = sourceValue;
                }
            }
        }

        /// <summary>
        /// Legt je Zeile der Tabelle eine Schülerbewegung im laufenden Schuljahr an (mit Schüler, Mutter und Vater,
        /// soweit Spalten ihnen zugeordnet sind) und setzt die zugeordneten Felder: über die Wertezuordnung
        /// (Stammdaten, Geschlecht, Klasse, ...) oder den Zellwert, umgewandelt in den Typ des Felds.
        /// </summary>
        public IList<SchülerBewegung> Import(BasisItemContext context)
        {
            var bewegungen = new List<SchülerBewegung>();
            foreach (DataRow row in Table.Rows)
            {
                if (IsNichtEingelesen(row))
                {
                    continue;
                }
                // Entities are created in the passed context, not the dummy one, and belong to the
                // school's current school year.
                var bewegung = context.Create<SchülerBewegung>();
                bewegung.Schüler = context.Create<Schüler>();
                bewegung.Schuljahr = context.Schule.LaufendesSchuljahr;
                bewegung.IsImportiert = true;

                foreach (var item in ColumnMappingInstance.MappingItems)
                {
                    var path = item.Target.Id;
                    // GetCell joins the class columns, so both class mapping items produce the
                    // same value.
                    var cell = GetCell(row, item.Source);
                    if (string.IsNullOrEmpty(cell))
                    {
                        continue;
                    }
                    // Parent objects are created only once a non-empty cell targets them, with the
                    // gender set to w or m. Sonstige gets no gender. These objects must exist
                    // before the branches below can set paths on them.
                    if (path.StartsWith("Schüler.Mutter.") && bewegung.Schüler.Mutter == null)
                    {
                        bewegung.Schüler.Mutter = context.Create<ErzbPerson>();
                        bewegung.Schüler.Mutter.Geschlecht = Gender.w;
                    }
                    if (path.StartsWith("Schüler.Vater.") && bewegung.Schüler.Vater == null)
                    {
                        bewegung.Schüler.Vater = context.Create<ErzbPerson>();
                        bewegung.Schüler.Vater.Geschlecht = Gender.m;
                    }
                    if (path.StartsWith("Schüler.Sonstige.") && bewegung.Schüler.Sonstige == null)
                    {
                        bewegung.Schüler.Sonstige = context.Create<ErzbPerson>();
                    }

                    if (path.EndsWith(".OrtOrtsteil"))
                    {
                        // Removes the suffix to reach the address, e.g.
                        // "Schüler.Vater.Adresse.OrtOrtsteil" gives the Adresse at
                        // "Schüler.Vater.Adresse".
                        SplitOrtOrtsteil(cell, bewegung.GetPathValue<Adresse>(path.Substring(0, path.Length - ".OrtOrtsteil".Length)));
                    }
                    else if (path.StartsWith("Klasse."))
                    {
                        // Values that are not mapped give null, which clears Klasse. Both class
                        // columns write the same result.
                        bewegung.Klasse = (Klasse)GetMappedValue("Klasse", cell, context);
                    }
                    else if (GetDataMappingInstance(path) != null)
                    {
                        // Sets null when the cell value has no mapped target.
                        bewegung.SetPathValue(path, GetMappedValue(path, cell, context));
                    }
                    else if (bewegung.GetPathHeadValue(path) != null && !bewegung.IsPathReadOnly(path))
                    {
                        // Writes only when the head object exists and the path is writable. A cell
                        // that fails conversion is written as null.
                        bewegung.SetPathValue(path, ConvertCell(cell, bewegung.GetPathType(path)));
                    }
                }
                bewegungen.Add(bewegung);
            }
            return bewegungen;
        }

        /// <summary>
        /// Der Fehler des Zellwerts für sein Zielfeld (kein zugeordneter Wert, kein Datum, keine Zahl), sonst null.
        /// </summary>
        public string GetCellError(DataRow row, string source, string path)
        {
            var cell = GetCell(row, source);
            // Empty cells and OrtOrtsteil cells never report an error.
            if (string.IsNullOrEmpty(cell) || path.EndsWith(".OrtOrtsteil"))
            {
                return null;
            }
            var instance = GetDataMappingInstance(path.StartsWith("Klasse.") ? "Klasse" : path);
            if (instance != null)
            {
                // A value without a mapped target is reported, e.g. a class value "5x" that was
                // never assigned in the value mapping.
                return instance.GetTarget(cell) == null ? "Dem Wert ist kein Eintrag zugeordnet." : null;
            }
            var type = GetBewegungPathType(path);
            // String fields always pass. Other types fail when ConvertCell returns null, e.g.
            // "31.02.2010" for a DateTime gives the date message.
            if (type != null && type.GetNonNullableType() != typeof(string) && ConvertCell(cell, type) == null)
            {
                return type.GetNonNullableType() == typeof(DateTime) ? "Der Wert ist kein gültiges Datum." : "Der Wert hat nicht das Format des Felds.";
            }
            return null;
        }

        private object GetMappedValue(string path, string cell, BasisItemContext context)
        {
            var instance = GetDataMappingInstance(path);
            var target = instance?.GetTarget(cell);
            // Null when the path has no value mapping or the cell value has no target. Otherwise
            // the mapping resolves the target Id to a value in the given context.
            return target == null ? null : instance.GetValue(target.Id, context);
        }

        /// <summary>
        /// Parses with German culture, e.g. "12.03.2010" as a date and "1,5" as 1.5 for a double.
        /// Any parse or conversion failure returns null instead of throwing.
        /// </summary>
        private static object ConvertCell(string cell, Type type)
        {
            var targetType = type.GetNonNullableType();
            if (targetType == typeof(string))
            {
                return cell;
            }
            if (targetType == typeof(DateTime))
            {
                return DateTime.TryParse(cell, System.Globalization.CultureInfo.GetCultureInfo("de-DE"), System.Globalization.DateTimeStyles.None, out var datum) ? (object)datum : null;
            }
            try
            {
                return Convert.ChangeType(cell, targetType, System.Globalization.CultureInfo.GetCultureInfo("de-DE"));
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
            {
                return null;
            }
        }

        /// <summary>
        /// Runs inside a serializable transaction. It replaces a stored mapping with the same Guid,
        /// or adds the mapping, and writes all the settings back as JSON.
        /// </summary>
        public void SaveMapping()
        {
            using (var context = persistenceService.CreateContext())
            {
                context.Save(
                    tx =>
                    {
                        // Mapping speichern
                        var global = context.GetGlobal(tx);
                        // Type names are written and read through ImportDataMappingBinder, so
                        // derived ImportDataMapping types can be rebuilt on load. The serializer
                        // settings must match those used when writing.
                        var settings = context.Global.Import == null ? new ImportSettings() : JsonConvert.DeserializeObject<ImportSettings>(context.Global.Import, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Objects, SerializationBinder = new ImportDataMappingBinder() });

                        if (settings.Version != currentVersion)
                        {
                            throw new VersionException();
                        }

                        // Altes Mapping entfernen
                        var oldMapping = settings.ImportMappings.FirstOrDefault(im => im.Guid == mapping.Guid);
                        if (oldMapping != null)
                        {
                            settings.ImportMappings.Remove(oldMapping);
                        }

                        // Neues Mapping speichern
                        settings.ImportMappings.Add(mapping);

                        // Einstellungen als Json speichern
                        global.Import = JsonConvert.SerializeObject(settings, new JsonSerializerSettings
                        {
                            TypeNameHandling = TypeNameHandling.Objects,
                            SerializationBinder = new ImportDataMappingBinder()
                        });
                    },
                    System.Data.IsolationLevel.Serializable
                );
            }
        }

        private void LoadMapping()
        {
            // vorhandenes Mapping laden
            using (var context = persistenceService.CreateContext())
            {
                // vorhandene Mappings laden
                ImportSettings settings;
                if (context.Global.Import != null)
                {
                    // Uses the same type-name handling and binder as SaveMapping.
                    settings = JsonConvert.DeserializeObject<ImportSettings>(context.Global.Import, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Objects, SerializationBinder = new ImportDataMappingBinder() });
                }
                else
                {
                    settings = new ImportSettings();
                }

                if (settings.Version != currentVersion)
                {
                    throw new VersionException();
                }

                // Mapping für diese Datei laden
                var mapping = settings.ImportMappings.FirstOrDefault(
                    im => ListEquals(im.SourceColumns, Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList()));

                // Wenn noch keins vorhanden, eines generieren
                if (mapping != null)
                {
                    // The stored object itself is reused, so later edits change it until
                    // SaveMapping writes it back under the same Guid.
                    this.mapping = mapping;
                }
                else
                {
                    this.mapping = new ImportMapping();
                    this.mapping.SourceColumns = Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
                }
            }
        }

        /// <summary>
        /// Equal when the counts match and every item of each list appears in the other. Duplicates
        /// are not counted, so A, A, B equals A, B, B.
        /// </summary>
        private static bool ListEquals(System.Collections.IEnumerable list1, System.Collections.IEnumerable list2)
        {
            var l1 = list1.Cast<object>();
            var l2 = list2.Cast<object>();

            return l1.Count() == l2.Count() && l1.All(i1 => l2.Any(i2 => object.Equals(i1, i2))) && l2.All(i2 => l1.Any(i1 => object.Equals(i1, i2)));
        }
    }

    /// <summary>
    /// Wizard for the pupil import, guarded by the "SchuelerImportieren" ACL entry.
    /// </summary>
    [Workflow(typeof(AclWorkflow<>), typeof(PageWorkflow<>))]
    [AclWorkflow("SchuelerImportieren")]
    [DisplayName("Schüler importieren")]
    public class ImportSchülerWorkflow : GraphWorkflow
    {
        public ImportSchülerWorkflow(ViewModel owner)
            : base(owner)
        {
            var persistenceService = Resolve<ItemPersistenceService<BasisItemContext>>();
            // One context is registered for all steps. Its dummy entities live in a context
            // created for this workflow, while SaveMapping and LoadMapping open their own
            // contexts.
            RegisterInstance(new ImportSchülerContext(persistenceService, persistenceService.CreateContext(this)));

            // Steps run in a line: file choice, column mapping, value mapping, review, summary
            // grid, duplicate check of ErzbPerson in its own item context, then shutdown.
            AddNode<ImportFileChooserViewModel, NextGraphEdges<ImportColumnMappingViewModel>>();
            AddNode<ImportColumnMappingViewModel, NextGraphEdges<ImportDataMappingViewModel>>();
            AddNode<ImportDataMappingViewModel, NextGraphEdges<ImportDataReviewViewModel>>();
            AddNode<ImportDataReviewViewModel, NextGraphEdges<GridWorkflow<ImportSummaryViewModel>>>();
            AddNode<GridWorkflow<ImportSummaryViewModel>, NextGraphEdges<ItemContextWorkflow<ErzbPersonDuplikatWorkflow>>>();
            AddNode<ItemContextWorkflow<ErzbPersonDuplikatWorkflow>, ShutdownGraphEdges>();

            Start<ImportFileChooserViewModel>();
        }
    }
}

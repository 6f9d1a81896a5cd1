/*
 * Describes the "Schule" form: the field groups offered for it, its folder and how to build the
 * scope that field paths resolve against. Each Feld pairs a display label with a path. The first
 * segment of each path (Empfänger, Context or System) matches a property of SchuleFormularScope,
 * so the path strings and the scope's property names must stay in step.
 */
using System;
using System.Collections.Generic;
using ClosedXML.Excel;
using RenriNex.ValreRix.Platform;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    public class SchuleFormularDefinition : IFormularDefinition
    {
        /// <summary>
        /// This value serves as the definition name, the folder name and the title of the school
        /// field group.
        /// </summary>
        public const string Name = "Schule";

        public const string Briefbogen = "Briefbogen";

        string IFormularDefinition.Name => Name;

        public string Ordner => Name;

        public IEnumerable<object> FetchEmpfängers(BasisItemContext context, IEnumerable<ItemReference> references)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<Feldgruppe> CreateFeldgruppen(BasisItemContext context)
        {
            // Briefkopf and Fußzeile carry the type Picture, unlike the other fields. The
            // Context.Schule paths read the school held by the scope's context.
            return new[]
            {
                new Feldgruppe("Adresse und Anrede",
                    new Feld("Adressblock", "Empfänger.Adressblock"),
                    new Feld("Briefanrede", "Empfänger.Briefanrede")
                ),
                new Feldgruppe(Name,
                    new Feld("Briefkopf", "Context.Schule.Briefkopf", typeof(Picture)),
                    new Feld("Fußzeile", "Context.Schule.Fusszeile", typeof(Picture)),
                    new Feld("Schulname", "Context.Schule.Schulname"),
                    new Feld("Schulname2", "Context.Schule.Schulname2"),
                    new Feld("Adresszeile", "Context.Schule.Adresse_Adresszeile"),
                    new Feld("Straße", "Context.Schule.Adresse_Strasse"),
                    new Feld("PLZ", "Context.Schule.Adresse_PLZ"),
                    new Feld("Ort", "Context.Schule.Adresse_Ort"),
                    new Feld("Schulleitung", "Context.Schule.Rektor"),
                    new Feld("Stellvertretung", "Context.Schule.Konrektor"),
                    new Feld("E-Mail", "Context.Schule.Adresse_EMail"),
                    new Feld("Internet", "Context.Schule.Adresse_Internet"),
                    new Feld("Fax", "Context.Schule.Adresse_Fax"),
                    new Feld("Telefon", "Context.Schule.Adresse_TelefonGeschaeftlich")
                ),
                new Feldgruppe("Allgemein",
                    new Feld("Datum", "System.Heute")
                )
            };
        }

        public IEnumerable<Feld> CreateHiddenFelder()
        {
            // This form has no hidden fields, so the method returns an empty array rather than
            // null.
            return new Feld[0];
        }

        public IFormularScope CreateScope(Object empfänger, BasisItemContext context)
        {
            // Each call builds a new scope with its own SystemObject.
            return new SchuleFormularScope(empfänger, context);
        }

        public FormularFilter CreateFilter(BasisItemContext context, FormularEditorWorkflowArgs args)
        {
            throw new NotImplementedException();
        }

        public Type FilterViewModelType => throw new NotImplementedException();

        class SchuleFormularScope : IFormularScope
        {
            private readonly Object empfänger; // eigentlich keine Person
            private readonly BasisItemContext context;
            /// <summary>
            /// Exposed as System, this object is the root for the "System.Heute" field path.
            /// </summary>
            private readonly SystemObject system;

            public SchuleFormularScope(object empfänger, BasisItemContext context)
            {
                this.empfänger = empfänger;
                this.context = context;
                this.system = new SystemObject();
            }

            public SystemObject System => system;

            public BasisItemContext Context => context;

            public object Empfänger => empfänger;
        }

        public bool CanAnhang => false;
    }
}

/*
 * Describes the LehrerBewegung form: which placeholder fields it offers, how a recipient is
 * wrapped into a scope and which filter selects recipients. CreateFeldgruppen combines a fixed
 * list of person fields with fields generated from the visible members of LehrerBewegung and
 * Lehrer. Only members whose type is in validTypes are used. Fixed groups for address, school and
 * general data follow. Each Feld pairs a display name with an expression path rooted at Empfänger,
 * Context or System.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    public class LehrerBewegungFormularDefinition : IFormularDefinition
    {
        /// <summary>
        /// Shared by the explicit IFormularDefinition.Name and by Ordner, so both return the same
        /// string.
        /// </summary>
        public const string Name = "LehrerBewegung";

        /// <summary>
        /// Herkunft des Formularextensions
        /// </summary>
        string IFormularDefinition.Name 
        { 
            get
            {
                return Name;
            }
        }

        public string Ordner
        {
            get
            {
                return Name;
            }
        }

        /// <summary>
        /// Erstellt die sichtbaren Felder eines Formulars.
        /// </summary>
        public IEnumerable<Feldgruppe> CreateFeldgruppen(BasisItemContext context)
        {
            // Fixed person fields; their expressions are also used below to drop generated fields
            // that would repeat them.
            var lehrerFelder = new List<Feld>()
            {
                new Feld("Name", "Empfänger.Person.Name"),
                new Feld("Vorname", "Empfänger.Person.Vorname"),
                new Feld("Geburtsdatum", "Empfänger.Person.Geburtsdatum"),
                new Feld("Geburtsort", "Empfänger.Person.Geburtsort"),
                new Feld("Geschlecht", "Empfänger.Person.Geschlecht"),
            };

            // Builds one Feld per suitable LehrerBewegung member, rooted at
            // Empfänger.PersonBewegung. The sequence is lazy and is only enumerated by the ToArray
            // in the returned Lehrer group.
            var lehrerBewegungFeldgruppe = context.GetAllSyreRixVisibleMembers(typeof(LehrerBewegung)).Where(member => this.validTypes.Contains(member.Type)).SelectMany(member =>
            {
                // A StammdatenEintrag member expands into two fields. For a member named Status
                // with display name Status, this gives Status (Kürzel) for
                // Empfänger.PersonBewegung.Status.Kürzel and Status (Langtext) for
                // Empfänger.PersonBewegung.Status.Bezeichnung.
                if (member.Type == typeof(StammdatenEintrag))
                {
                    return new[] { new Feld($"{member.DisplayName} (Kürzel)", $"Empfänger.PersonBewegung.{member.Name}.Kürzel"), new Feld($"{member.DisplayName} (Langtext)", $"Empfänger.PersonBewegung.{member.Name}.Bezeichnung") };
                }

                return new[] { new Feld(member.DisplayName, $"Empfänger.PersonBewegung.{member.Name}") };
            });

            // Applied only to the Lehrer members below, not to the LehrerBewegung members.
            var excludedFields = new[] { "Foto" };

            // Same expansion as for LehrerBewegung, but rooted at Empfänger.Person and without
            // excluded member names.
            var lehrerFeldgruppe = context.GetAllSyreRixVisibleMembers(typeof(Lehrer)).Where(member => !excludedFields.Contains(member.Name)).Where(member => this.validTypes.Contains(member.Type)).SelectMany(member =>
            {
                if (member.Type == typeof(StammdatenEintrag))
                {
                    return new[] { new Feld($"{member.DisplayName} (Kürzel)", $"Empfänger.Person.{member.Name}.Kürzel"), new Feld($"{member.DisplayName} (Langtext)", $"Empfänger.Person.{member.Name}.Bezeichnung") };
                }

                return new[] { new Feld(member.DisplayName, $"Empfänger.Person.{member.Name}") };
            });

            // Drops every generated field whose expression equals that of a fixed field, then
            // sorts the rest by display name. For example, a Lehrer member Name produces
            // Empfänger.Person.Name, which the fixed Name field already covers.
            var allFelder = lehrerBewegungFeldgruppe.Union(lehrerFeldgruppe).Where(feld => lehrerFelder.All(f => f.Expression != feld.Expression)).OrderBy(feld => feld.DisplayName);

            return new[]
            {
                new Feldgruppe("Adresse und Anrede", new Feld ("Briefkopf", "Context.Schule.Briefkopf", typeof(Picture)), new Feld ("Fußzeile", "Context.Schule.Fusszeile", typeof(Picture)), new Feld("Adressblock", "Empfänger.Adressblock"), new Feld("Briefanrede", "Empfänger.Briefanrede")),
                new Feldgruppe("Lehrer", lehrerFelder.ToArray(), allFelder.ToArray()),
                new Feldgruppe("Adresse", new Feld("Straße", "Empfänger.Person.Adresse.Strasse"), new Feld("PLZ", "Empfänger.Person.Adresse.PLZ"), new Feld("Ort", "Empfänger.Person.Adresse.Ort"), new Feld("Ortsteil", "Empfänger.Person.Adresse.Ortsteil")),
                new Feldgruppe("Schule", new Feld[0],
                    new Feld("Adresszeile", "Context.Schule.Adresse_Adresszeile"),
                    new Feld("E-Mail", "Context.Schule.Adresse_EMail"),
                    new Feld("Internet", "Context.Schule.Adresse_Internet"),
                    new Feld("Fax", "Context.Schule.Adresse_Fax"),
                    new Feld("Telefon", "Context.Schule.Adresse_TelefonGeschaeftlich"),
                    new Feld("Krankenhausname", "Context.Schule.KrankenhausName"),
                    new Feld("Krankenhaustelefon", "Context.Schule.KrankenhausTelefon"),
                    new Feld("LLS SchilID", "Context.Schule.LLS_Schule_ID"),
                    new Feld("Notfallmediziner", "Context.Schule.Notfallmediziner"),
                    new Feld("Schulname", "Context.Schule.Schulname"),
                    new Feld("Schulname2", "Context.Schule.Schulname2"),
                    new Feld("Schulnummer", "Context.Schule.Schulnummer.Bezeichnung"),
                    new Feld("Straße", "Context.Schule.Adresse_Strasse"),
                    new Feld("PLZ", "Context.Schule.Adresse_PLZ"),
                    new Feld("Ort", "Context.Schule.Adresse_Ort"),
                    new Feld("Schulleitung", "Context.Schule.Rektor"),
                    new Feld("Schulleitung VN", "Context.Schule.Rektor.VornameName"),
                    new Feld("Stellvertretung", "Context.Schule.Konrektor"),
                    new Feld("Stellvertretung VN", "Context.Schule.Konrektor.VornameName")),
                new Feldgruppe("Allgemein", new Feld("Schulname", "Context.Schule.Schulname"), new Feld("Datum", "System.Heute"))
            };
        }

        /// <summary>
        /// Matched by exact Type, so a member of type int or DateTime is skipped while int? and
        /// DateTime? are kept.
        /// </summary>
        private readonly List<Type> validTypes = new List<Type>(new[] { typeof(string), typeof(int?), typeof(decimal?), typeof(bool?), typeof(DateTime?), typeof(Klasse), typeof(ErzbGemeinschaft), typeof(Arzt), typeof(Krankenkasse), typeof(Picture), typeof(StammdatenEintrag) });

        public IEnumerable<Feld> CreateHiddenFelder()
        {
            return Enumerable.Empty<Feld>();
        }

        public IFormularScope CreateScope(object empfänger, BasisItemContext context)
        {
            // Each recipient object gets its own scope, built together with the context.
            return new EmpfängerFormularScope(empfänger, context);
        }

        public FormularFilter CreateFilter(BasisItemContext context, FormularEditorWorkflowArgs args)
        {
            return new FormularLehrerBewegungFilter(context, args);
        }

        public Type FilterViewModelType => typeof(FormularLehrerBewegungFilterViewModel);

        public bool CanAnhang => false;
    }
}

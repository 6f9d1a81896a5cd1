/*
 * Defines the list layout named "Lehrer". It has a fixed set of fifteen primary columns, each a
 * header paired with a property path, and an ACL built per user. The paths for Lehrämter,
 * PreviousAnwesenheiten and StalaBewegung.Abwesenheiten match the names of the derived string
 * properties on LehrerValueViewModel and LehrerBewegungValueViewModel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using RenriNex.Bind;

namespace RenriNex.ValreRix.Basismodul
{
    public class LehrerListenlayoutDefinition : IListenlayoutDefinition
    {

        public string Name
        {
            get { return "Lehrer"; }
        }

        /// <summary>
        /// Columns are yielded lazily in display order, so each enumeration creates new column
        /// definitions.
        /// </summary>
        public IEnumerable<ListenlayoutColumnDefinition> CreatePrimaryColumns()
        {
            yield return CreateColumn("Name", "Name");
            yield return CreateColumn("Vorname", "Vorname");
            yield return CreateColumn("Geschlecht", "Geschlecht");
            // Only the three date columns pass DateTime? as their type; all other columns pass no
            // type.
            yield return CreateColumn("Geburtsdatum", "Geburtsdatum", typeof(DateTime?));
            yield return CreateColumn("Nationalität", "Nationalität");
            yield return CreateColumn("Zugangsdatum", "Zugangsdatum", typeof(DateTime?));
            yield return CreateColumn("Zugangsgrund", "Zugangsgrund");
            yield return CreateColumn("Abgangsdatum", "Abgangsdatum", typeof(DateTime?));
            yield return CreateColumn("Abgangsgrund", "Abgangsgrund");
            // Header and path differ here. The path must match the property name exactly, so
            // changing the header alone is harmless, but changing the path is not.
            yield return CreateColumn("Erteilter Unterricht Primar", "Bewegung.ErteilterUnterrichtPrimar");
            yield return CreateColumn("Erteilter Unterricht SchulKiGa", "Bewegung.ErteilterUnterrichtSchulKiGa");
            // The path uses an ASCII spelling and a suffix that differ from the header. Renaming
            // the property means changing this string too.
            yield return CreateColumn("Beschäftigungsverhältnis", "Beschaeftigungsverh_Saar");
            yield return CreateColumn("Lehrämter", "Lehrämter");
            // This column shows the space-separated weekday abbreviations built by
            // PreviousAnwesenheiten, e.g. "Mo Fr".
            yield return CreateColumn("Wochentage anwesend im Vorjahr", "PreviousAnwesenheiten");
            // This column shows the absences joined with line feeds by
            // LehrerBewegungValueViewModel, reached through StalaBewegung.
            yield return CreateColumn("Abwesenheiten", "StalaBewegung.Abwesenheiten");
        }

        public IEnumerable<ListenlayoutColumnDefinition> CreateRestColumns(BasisItemContext context)
        {
            // Returns an empty sequence, so this layout offers no columns beyond the primary ones.
            yield break;
        }

        public IEnumerable<GridRowViewModel> Fetch(ItemContextTransaction<BasisItemContext> tx, SchülerFilter filter, ViewModel owner)
        {
            throw new NotImplementedException();
        }

        private ListenlayoutColumnDefinition CreateColumn(string header, string path, Type type = null)
        {
            // The third helper argument is always null here, and type stays null unless a caller
            // passes one.
            return ListenlayoutDefinitionHelper.Create(header, path, null, type);
        }

        public ListenAcl CreateAcl(User user)
        {
            // A new ACL object is created for each call and user.
            return new LehrerBewegungListenAcl(user);
        }

        public ListeFilter CreateFilter(ViewModel owner, BasisItemContext context, Listenlayout layout,
            ListenlayoutWorkflowArgs args)
        {
            throw new NotImplementedException();
        }

        public Type FilterViewModelType { get { throw new NotImplementedException(); } }
    }
}

/*
 * Lets the user pick one list column and write a single value for it to every selected
 * SchülerBewegung at once. The constructor builds a transient SchülerBewegung with its own
 * transient Schüler as an editing template, reduces the layout's columns to writable ones and
 * fills a combo box with them. Each change of the selected column makes UpdateValue seed the
 * template from the selected records and expose the result through Value. OnOk then copies the
 * template's value at that path onto every selected record.
 */
using RenriNex.Bind;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ObjectAccess;
using RenriNex.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    public class BulkEditDialogModel : DialogModel
    {
        readonly GenericComboBoxModel<ListenlayoutColumnDefinition> comboBoxFeldauswahl;
        readonly SchülerBewegungansichtViewModel schülerBewegungViewModel;
        readonly IEnumerable<SchülerBewegung> selectedSchülerBewegungen;
        public object Value
        {
            get { return Store.Get(() => Value); }
            set { Store.Set(() => Value, value); }
        }
        public BulkEditDialogModel(ViewModel owner, IListenlayoutDefinition listenLayoutDefinition, BasisItemContext context, IEnumerable<SchülerBewegung> selectedSchülerBewegungen) : base(owner)
        {
            this.selectedSchülerBewegungen = selectedSchülerBewegungen;

            // The template is linked both ways to its Schüler so that paths starting with Schüler
            // resolve on it, and PathHelper can test read-only paths against it below.
            SchülerBewegung schbew = context.CreateTransient<SchülerBewegung>();
            schbew.Schüler = context.CreateTransient<Schüler>();
            schbew.Schüler.SchülerBewegungen.Add(schbew);

            List<ListenlayoutColumnDefinition> felder = listenLayoutDefinition.CreatePrimaryColumns().Union(listenLayoutDefinition.CreateRestColumns(context)).ToList();

            // Iterates over a copy because columns are removed from felder inside the loop.
            // Guardian columns, the listed Schüler fields, Klasse columns and read-only paths are
            // dropped. The four AdresseSchüler paths are renamed, and GetPath later maps
            // Schüler.Ort and Schüler.Ortsteil back to Schüler.Adresse.
            foreach (var feld in felder.ToArray())
            {
                if (feld.Path.Contains("Mutter.") || feld.Path.Contains("Vater.") || feld.Path.Contains("Sonstige.") || feld.Path.StartsWith("Schüler.ErsteErzb") || feld.Path.StartsWith("Schüler.IsAsylbewerber") || feld.Path.StartsWith("Schüler.IsAussiedler") || feld.Path.StartsWith("Schüler.SchülerId") || feld.Path.StartsWith("Klasse"))
                {
                    felder.Remove(feld);
                }
                else if (feld.Path == "Schüler.AdresseSchüler.Strasse")
                {
                    feld.SetPath("Schüler.Adresse.Strasse");
                }
                else if (feld.Path == "Schüler.AdresseSchüler.PLZ")
                {
                    feld.SetPath("Schüler.Adresse.PLZ");
                } 
                else if (feld.Path == "Schüler.AdresseSchüler.Ort")
                {
                    feld.SetPath("Schüler.Ort");
                }
                else if (feld.Path == "Schüler.AdresseSchüler.Ortsteil")
                {
                    feld.SetPath("Schüler.Ortsteil");
                }
                else if (PathHelper.IsPathReadOnly(schbew, feld.Path))
                {
                    felder.Remove(feld);
                }
                this.SelectedCount = selectedSchülerBewegungen.Count().ToString();
            }
            comboBoxFeldauswahl = new GenericComboBoxModel<ListenlayoutColumnDefinition>(this, felder);

            RegisterInstance(ViewModelMode.Ansicht);
            schülerBewegungViewModel = new SchülerBewegungansichtViewModel(this, schbew, ViewModelMode.Ansicht);

            // Preselects the first remaining column, or none if every column was filtered out, in
            // which case UpdateValue sets Value to null.
            comboBoxFeldauswahl.SelectedCandidate = comboBoxFeldauswahl.Candidates.FirstOrDefault();

            UpdateValue();

            comboBoxFeldauswahl.ValueChanged += (sender, e) =>
            {
                UpdateValue();
            };
        }
        public GenericComboBoxModel<ListenlayoutColumnDefinition> ComboBoxFeldauswahl
        {
            get { return comboBoxFeldauswahl; }
        }
        void UpdateValueValue(ListenlayoutColumnDefinition feld)
        {
            string path = GetPath(feld);
            // The template only takes a value when all selected records equal the first one under
            // object.Equals; with PLZ 12345, 12345 and 54321 it keeps whatever it held before.
            if (selectedSchülerBewegungen.All(bew => object.Equals(PathHelper.GetPathValue(selectedSchülerBewegungen.First(), path), PathHelper.GetPathValue(bew, path))))
            {
                PathHelper.SetPathValue(schülerBewegungViewModel.Model, path, PathHelper.GetPathValue(selectedSchülerBewegungen.First(), path));
            }
        }
        void UpdateValue()
        {
            var feld = comboBoxFeldauswahl.SelectedValue;
            if (feld != null)
            {
                UpdateValueValue(feld);
                // Reads through the view model with the column's own path, not the GetPath result,
                // so Schüler.Ort is read here while Schüler.Adresse.Ort was written.
                Value = PathHelper.GetPathValue(schülerBewegungViewModel, feld.Path);
            }
            else
            {
                Value = null;
            }
        }
        protected override void OnOk()
        {
            var feld = comboBoxFeldauswahl.SelectedValue;
            if (feld != null)
            {
                string path = GetPath(feld);
                // The template's value is written to each selected record whether or not the user
                // changed it.
                foreach (SchülerBewegung schbew in selectedSchülerBewegungen)
                {
                    PathHelper.SetPathValue(schbew, path, PathHelper.GetPathValue(schülerBewegungViewModel.Model, path));
                }
            }
            base.OnOk();
        }

        protected override void OnCancel()
        {
            base.OnCancel();
        }
        /// <summary>
        /// Schüler.Ort becomes Schüler.Adresse.Ort and Schüler.Ortsteil becomes
        /// Schüler.Adresse.Ortsteil; any other path is returned unchanged.
        /// </summary>
        string GetPath(ListenlayoutColumnDefinition feld)
        {
            string path = feld.Path;
            switch (path)
            {
                case "Schüler.Ort":
                    return "Schüler.Adresse.Ort";
                case "Schüler.Ortsteil":
                    return "Schüler.Adresse.Ortsteil";
            }
            return path;
        }

        /// <summary>
        /// Number of selected records as text, assigned while the constructor walks the columns.
        /// </summary>
        public string SelectedCount
        {
            get { return Store.Get(() => SelectedCount); }
            set { Store.Set(() => SelectedCount, value); }
        }
    }
}

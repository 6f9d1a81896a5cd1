/*
 * Drives the column-mapping step of the student import. The constructor resolves
 * ImportSchülerContext and sends the user back to the file chooser if no table is loaded.
 * Otherwise it updates the column mapping and wraps it in an ImportSourceTargetMappingViewModel,
 * with the first data row as sample values. The next-page command tries to save the mapping. It
 * then checks that name, first name and birth date are mapped, and that no combined column is
 * mapped together with its split parts. Only when every check passes does it advance.
 */
using System;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Input;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    public class ImportColumnMappingViewModel : ViewViewModel
    {
        public ImportColumnMappingViewModel(
            ViewModel owner
            )
            : base(
                  owner
                  )
        {
            {
                // The file chooser stores the loaded Table on this context type, and the review
                // page reads it, so the steps share data through it.
                ImportSchülerContext importContext = this.Resolve<ImportSchülerContext>();

                this.CommandBrowseBack = new RelayCommand(
                    p =>
                    {
                        // Goes explicitly to the file chooser instead of calling BrowseBack.
                        NavigationContextHelper.BrowseTo<ImportFileChooserViewModel>(
                            this.Resolve<INavigationService>()
                            );
                    });

                this.CommandNextPage = new RelayCommand(
                    p =>
                    {
                        // A VersionException here means the mapping is not stored, but the finally
                        // block still validates and may advance with the unsaved mapping.
                        try
                        {
                            importContext.SaveMapping();
                        }
                        catch (VersionException)
                        {
                            this.Resolve<IDialogService>().ShowMessageBox(
                                "Die gespeicherten Zuordnungen wurden mit einer neueren Programmversion erstellt. Die geänderte Zuordnung kann daher nicht gespeichert werden.",
                                "Fehler",
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand
                                );
                        }
                        finally
                        {
                            // Runs whether SaveMapping succeeded or threw. If it threw anything
                            // other than VersionException, this block runs before that exception
                            // propagates.
                            IEnumerable<string> requiredFields = new[] { "Schüler.Name", "Schüler.Vorname", "Schüler.Geburtsdatum" };
                            // GetSource returns null for an unmapped target. For example, with
                            // Name and Vorname mapped but Geburtsdatum not, Any is true, the hint
                            // is shown and the page does not change.
                            if (requiredFields.Any(target => importContext.ColumnMappingInstance.GetSource(target) == null))
                            {
                                this.Resolve<IDialogService>().ShowMessageBox(
                                    "Sie müssen mindestens Name, Vorname und Geburtsdatum zuordnen.",
                                    "Hinweis",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Asterisk
                                    );
                            }
                            else
                            {
                                // The conflict checks form one else-if chain, so each click
                                // reports only the first conflict found. Here the combined
                                // street-with-number column conflicts with either split column:
                                // Strasse plus Hausnummer mapped triggers this message.
                                if (importContext.ColumnMappingInstance.GetSource("Schüler.Adresse.Strasse") != null &&
                                    (importContext.ColumnMappingInstance.GetSource("Schüler.Adresse.Hausnummer") != null ||
                                    importContext.ColumnMappingInstance.GetSource("Schüler.Adresse.StrasseOhneHausnummer") != null))
                                {
                                    this.Resolve<IDialogService>().ShowMessageBox(
                                        "Wenn Sie beim Schüler \"Straße mit Hausnummer\" zugeordnet haben, dürfen die Spalten \"Straße ohne Hausnummer\" oder \"Hausnummer\" NICHT zugeordnet werden.",
                                        "Hinweis",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Asterisk
                                    );
                                }
                                else if (importContext.ColumnMappingInstance.GetSource("Schüler.Mutter.Adresse.Strasse") != null &&
                                    (importContext.ColumnMappingInstance.GetSource("Schüler.Mutter.Adresse.Hausnummer") != null ||
                                    importContext.ColumnMappingInstance.GetSource("Schüler.Mutter.Adresse.StrasseOhneHausnummer") != null))
                                {
                                    // Same street rule, applied to the mother's address targets.
                                    this.Resolve<IDialogService>().ShowMessageBox(
                                        "Wenn Sie bei der Mutter \"Straße mit Hausnummer\" zugeordnet haben, dürfen die Spalten \"Straße ohne Hausnummer\" oder \"Hausnummer\" NICHT zugeordnet werden.",
                                        "Hinweis",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Asterisk
                                    );
                                }
                                else if (importContext.ColumnMappingInstance.GetSource("Schüler.Vater.Adresse.Strasse") != null &&
                                    (importContext.ColumnMappingInstance.GetSource("Schüler.Vater.Adresse.Hausnummer") != null ||
                                    importContext.ColumnMappingInstance.GetSource("Schüler.Vater.Adresse.StrasseOhneHausnummer") != null))
                                {
                                    // Same street rule for the father's address.
                                    this.Resolve<IDialogService>().ShowMessageBox(
                                        "Wenn Sie beim Vater \"Straße mit Hausnummer\" zugeordnet haben, dürfen die Spalten \"Straße ohne Hausnummer\" oder \"Hausnummer\" NICHT zugeordnet werden.",
                                        "Hinweis",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Asterisk
                                    );
                                }
                                else if (importContext.ColumnMappingInstance.GetSource("Schüler.Sonstige.Adresse.Strasse") != null &&
                                    (importContext.ColumnMappingInstance.GetSource("Schüler.Sonstige.Adresse.Hausnummer") != null ||
                                    importContext.ColumnMappingInstance.GetSource("Schüler.Sonstige.Adresse.StrasseOhneHausnummer") != null))
                                {
                                    // Same street rule for the other contact's address.
                                    this.Resolve<IDialogService>().ShowMessageBox(
                                        "Wenn Sie bei Sonstige BP \"Straße mit Hausnummer\" zugeordnet haben, dürfen die Spalten \"Straße ohne Hausnummer\" oder \"Hausnummer\" NICHT zugeordnet werden.",
                                        "Hinweis",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Asterisk
                                    );
                                }
                                else if (importContext.ColumnMappingInstance.GetSource("Schüler.Adresse.OrtOrtsteil") != null &&
                                    (importContext.ColumnMappingInstance.GetSource("Schüler.Adresse.Ort") != null ||
                                    importContext.ColumnMappingInstance.GetSource("Schüler.Adresse.Ortsteil") != null))
                                {
                                    // OrtOrtsteil is the combined place-and-district target, and
                                    // it may not be mapped together with Ort or Ortsteil.
                                    this.Resolve<IDialogService>().ShowMessageBox(
                                        "Wenn Sie beim Schüler \"Ort und Ortsteil\" zugeordnet haben, dürfen die Spalten \"Ort\" oder \"Ortsteil\" NICHT zugeordnet werden.",
                                        "Hinweis",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Asterisk
                                    );
                                }
                                else if (importContext.ColumnMappingInstance.GetSource("Schüler.Mutter.Adresse.OrtOrtsteil") != null &&
                                    (importContext.ColumnMappingInstance.GetSource("Schüler.Mutter.Adresse.Ort") != null ||
                                    importContext.ColumnMappingInstance.GetSource("Schüler.Mutter.Adresse.Ortsteil") != null))
                                {
                                    // Same place rule for the mother's address.
                                    this.Resolve<IDialogService>().ShowMessageBox(
                                        "Wenn Sie bei der Mutter \"Ort und Ortsteil\" zugeordnet haben, dürfen die Spalten \"Ort\" oder \"Ortsteil\" NICHT zugeordnet werden.",
                                        "Hinweis",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Asterisk
                                    );
                                }
                                else if (importContext.ColumnMappingInstance.GetSource("Schüler.Vater.Adresse.OrtOrtsteil") != null &&
                                    (importContext.ColumnMappingInstance.GetSource("Schüler.Vater.Adresse.Ort") != null ||
                                    importContext.ColumnMappingInstance.GetSource("Schüler.Vater.Adresse.Ortsteil") != null))
                                {
                                    // Same place rule for the father's address.
                                    this.Resolve<IDialogService>().ShowMessageBox(
                                        "Wenn Sie beim Vater \"Ort und Ortsteil\" zugeordnet haben, dürfen die Spalten \"Ort\" oder \"Ortsteil\" NICHT zugeordnet werden.",
                                        "Hinweis",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Asterisk
                                    );
                                }
                                else if (importContext.ColumnMappingInstance.GetSource("Schüler.Sonstige.Adresse.OrtOrtsteil") != null &&
                                    (importContext.ColumnMappingInstance.GetSource("Schüler.Sonstige.Adresse.Ort") != null ||
                                    importContext.ColumnMappingInstance.GetSource("Schüler.Sonstige.Adresse.Ortsteil") != null))
                                {
                                    // Same place rule for the other contact's address.
                                    this.Resolve<IDialogService>().ShowMessageBox(
                                        "Wenn Sie bei Sonstige BP \"Ort und Ortsteil\" zugeordnet haben, dürfen die Spalten \"Ort\" oder \"Ortsteil\" NICHT zugeordnet werden.",
                                        "Hinweis",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Asterisk
                                    );
                                }
                                else if (importContext.ColumnMappingInstance.GetSource("Klasse") != null &&
                                    (importContext.ColumnMappingInstance.GetSource("Klasse.Stufe") != null ||
                                    importContext.ColumnMappingInstance.GetSource("Klasse.Parallelkennung") != null))
                                {
                                    // The combined Klasse target excludes the separate Stufe and
                                    // Parallelkennung targets.
                                    this.Resolve<IDialogService>().ShowMessageBox(
                                        "Wenn Sie beim Schüler \"Klasse\" zugeordnet haben, dürfen die Spalten \"Klassenstufe\" oder \"Klassen-Parallelkennung\" NICHT zugeordnet werden.",
                                        "Hinweis",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Asterisk
                                    );
                                }
                                else
                                {
                                    // Reached only when all three required targets are mapped and
                                    // none of the nine conflict pairs applies.
                                    this.Resolve<IGraphEdges>().BrowseNextPage();
                                }
                            }
                        }
                    });

                // The commands are already assigned at this point, so they stay usable even on
                // this early return, while Mapping remains null.
                if (importContext.Table == null)
                {
                    NavigationContextHelper.BrowseTo<ImportFileChooserViewModel>(this.Resolve<INavigationService>());
                    // early return
                    return;
                }

                // Runs only once a table is present, and before ColumnMappingInstance is handed to
                // the mapping view model.
                importContext.UpdateColumnMapping();

                // The sample dictionary maps each column name to the first row's value as a
                // string, for example {"Spalte1": "x"}. Column names in a DataTable are unique, so
                // the keys cannot collide. An empty table passes null instead of samples.
                this.Mapping = new ImportSourceTargetMappingViewModel(
                    this,
                    importContext.ColumnMappingInstance,
                    importContext.Table.Rows.Count == 0 ? null : importContext.Table.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => importContext.Table.Rows[0][c].ToString())
                    );
            }
        }


        #region "Commands"

        [Remote(Fetch = true)]
        public ICommand CommandNextPage
        {
            get;
        }

        [Remote(Fetch = true)]
        public ICommand CommandBrowseBack
        {
            get;
        }

        #endregion


        #region "Properties"

        /// <summary>
        /// Null when the constructor redirected because no table was loaded.
        /// </summary>
        [Remote(Fetch = true)]
        public ImportSourceTargetMappingViewModel Mapping
        {
            get;
        }

        #endregion
    }
}

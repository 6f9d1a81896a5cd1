/*
 * Sets up the form editor. It looks up the definition by name, creates its filter for the item
 * context and registers the definition, the filter and a FormularId for the child pages to
 * resolve. The graph has filter and recipient-selection pages that both lead to the editor, and
 * the editor shuts the workflow down. A VersionException or a KeyNotFoundException raised during
 * setup shows a warning and browses back instead of starting.
 */
using RenriNex.Remoting.Server;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System;
using System.Collections.Generic;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    [WorkflowAttribute(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>))]
    [AclWorkflowAttribute("ListenBearbeiten")]
    public class FormularEditorWorkflow : GraphWorkflow
    {
        public FormularEditorWorkflow(ViewModel owner, FormularEditorWorkflowArgs args)
            : base(owner, null)
        {
            try
            {
                var definition = FormularDefinition.GetDefinition(args.Definition);
                var impersonateService = definition.CreateFilter(Resolve<BasisItemContext>(), args);

                RegisterInstance(definition);
                RegisterInstance(impersonateService);
                // An Open uses the stored IsSystem flag and Name. New and Import both use NewName
                // with the flag set to false.
                RegisterInstance(args.Kind == FormularKind.Open ? new FormularId(args.IsSystem, args.Name) : new FormularId(false, args.NewName));

                AddNode<FormularFilterViewModel, NextGraphEdges<FormularClientEditorViewModel>>();
                AddNode<EmpfängerAuswahlViewModel, NextGraphEdges<FormularClientEditorViewModel>>();
                AddNode<FormularClientEditorViewModel, ShutdownGraphEdges>();
                
                // Any non-null EmpfängerIds, even an empty string, skips the filter page and opens
                // the editor directly.
                if (args.EmpfängerIds != null)
                    Start<FormularClientEditorViewModel>();
                else
                    Start<FormularFilterViewModel>();
            }
            catch (VersionException)
            {
                Resolve<IDialogService>().ShowMessageBox("Das Formular wurde mit einer neueren Version von ValreRix erstellt. Bitte aktualisieren Sie das Programm, um das Formular verwenden zu können.", "Warnung", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                Resolve<INavigationService>().BrowseBack();
            }
            catch (KeyNotFoundException)
            {
                Resolve<IDialogService>().ShowMessageBox("Die hochgeladene Datei ist nicht mehr verfügbar.", "Warnung", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                Resolve<INavigationService>().BrowseBack();
            }
        }
    }

    public class FormularEditorWorkflowArgs : IWorkflowArgs
    {
        public string Definition { get; set; }
        public string NewName { get; set; }
        public string Name { get; set; }
        public bool IsSystem { get; set; }
        public string ImportPath { get; set; }
        public string ImportGuid { get; set; }
        public string KlassePartition { get; set; }
        public string EmpfängerIds { get; set; }

        public FormularKind Kind
        {
            get
            {
                // ImportPath takes precedence over Name. Args with both set count as Import, and
                // args with neither set count as New.
                if (this.ImportPath != null) return FormularKind.Import;
                if (this.Name != null) return FormularKind.Open;
                return FormularKind.New;
            }
        }
    }
}

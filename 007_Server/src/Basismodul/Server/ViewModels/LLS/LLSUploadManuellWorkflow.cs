/*
 * Workflow for the manual LLS upload. It registers one LLSContext, which the pages share, and
 * chains class selection, preview and a finish page that shuts the graph down. Before starting, it
 * checks that the school has an LLS ID.
 */
using System;
using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul.Workflows.Api;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System.Windows;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>))]
    [AclWorkflow("LlsVerwalten")]
    public class LLSUploadManuellWorkflow : GraphWorkflow
    {
        public LLSUploadManuellWorkflow(ViewModel owner)
            : base(owner)
        {
            var ic = Resolve<BasisItemContext>();
            var context = new LLSContext(ic);
            // The context is registered before the nodes are added, so each page resolves the same
            // instance.
            RegisterInstance(context);

            AddNode<LLSKlassenauswahlViewModel, NextGraphEdges<LLSVorschauViewModel>>();
            AddNode<LLSVorschauViewModel, NextGraphEdges<LLSFertigManuellViewModel>>();
            AddNode<LLSFertigManuellViewModel, ShutdownGraphEdges>();

            // When the ID is empty or whitespace, a hint is shown and navigation goes back. The
            // nodes are then added but never started.
            if (String.IsNullOrWhiteSpace(ic.Schule.LLS_Schule_ID))
            {
                var dialogService = Resolve<IDialogService>();
                dialogService.ShowMessageBox("Bitte füllen Sie zuerst die Schul-Id aus.",
                                             "Hinweis",
                                             MessageBoxButton.OK,
                                             MessageBoxImage.Information,
                                             MessageBoxResult.None,
                                             MessageBoxOptions.None);
                Resolve<INavigationService>().BrowseBack();
            }
            else
            {
                Start<LLSKlassenauswahlViewModel>();
            }
        }
    }
}

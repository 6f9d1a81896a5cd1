/*
 * Extension that saves a BasisItemContext only if the view model tree passes validation, then
 * notifies every ISaveAware found in the tree. When validation fails, nothing is saved and no one
 * is notified.
 */
using System;
using RenriNex.ValreRix.Platform;
using RenriNex.Entities;
using RenriNex.Validation;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public static class ItemPersistenceServiceHelper
    {
        public static void SaveIfValidAndNotify(this ItemPersistenceService<BasisItemContext> persistenceService, 
            BasisItemContext context,
            ViewModel viewModel,
            IValidatable validatable)
        {
            if (ViewModelTreeHelper.CheckValid(viewModel, validatable))
            {
                context.Save();
                // The tree is walked only after Save has returned.
                ViewModelTreeHelper.WalkTree<ISaveAware>(viewModel, saveAware =>
                {
                    saveAware.NotifySave();
                });
            }
        }
    }
}

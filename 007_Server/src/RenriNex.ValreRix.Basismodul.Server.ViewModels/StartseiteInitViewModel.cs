/*
 * First-start setup page where the user enters the school data, chiefly the current school year.
 * The constructor creates a BasisItemContext and registers it on the owner. The Schule view and
 * CommandClose then work on that context's Schule. CommandClose saves and opens the start workflow
 * only after Check accepts the year and the user confirms it.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
  [WorkflowAttribute]
  public class StartseiteInitViewModel: RenriNex.ViewModels.ViewViewModel
  {
    public StartseiteInitViewModel(RenriNex.ViewModels.ViewModel owner, ValreRix.Platform.RedirectionArgs redirectionArgs): base(owner)
    {
      var context = Resolve<ItemPersistenceService<BasisItemContext>>().CreateContext(this);
      // The new context is registered on the owner, not on this view model.
      owner.RegisterInstance(context);
    }

    public SchulansichtViewModel Schule
      => Store.GetConst(() => Schule, () => new SchulansichtViewModel(this, Resolve<BasisItemContext>().Schule, ViewModelMode.Teil));

    public ICommand CommandClose
      => Store.GetCommand(() => CommandClose, () =>
                                              {
                                                if (Check())
                                                {
                                                  Resolve<BasisItemContext>().Save(IsolationLevel.ReadCommitted);
                                                  NavigationContextHelper.BrowseTo<StartWorkflow>(Resolve<INavigationService>());
                                                }
                                              });

    bool Check()
    {
      var schule = Resolve<BasisItemContext>().Schule;

      // The range is inclusive: 2010 and 2100 pass, while 2009 or 2101 shows the error and keeps
      // the page open without saving.
      if (!(schule.LaufendesSchuljahr >= 2010 && schule.LaufendesSchuljahr <= 2100))
      {
        Resolve<IDialogService>().ShowMessageBox("Das Schuljahr muss 4-stellig sein und zwischen 2010 und 2100 liegen.", "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
        return false;
      }

      // The prompt shows the year as a span; for example, 2024 gives 2024/2025. Answering No
      // returns false, so nothing is saved and no navigation happens.
      if (Resolve<IDialogService>().ShowMessageBox(String.Format("{0}/{1}\nIst dieses Schuljahr korrekt? Beachten Sie bitte, dass alle Daten für dieses Schuljahr erfasst werden.", schule.LaufendesSchuljahr, schule.LaufendesSchuljahr+1), "Frage", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
        return false;

      return true;
    }
  }
}

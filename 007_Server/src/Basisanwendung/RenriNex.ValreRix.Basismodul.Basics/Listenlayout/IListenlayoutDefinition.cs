/*
 * Describes a list layout definition. It has a name and primary columns built without a context.
 * The remaining columns and the filter are built from a BasisItemContext. It also has an ACL per
 * user and the filter view model type.
 */
using System;
using System.Collections.Generic;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public interface IListenlayoutDefinition
    {
        string Name { get; }
        IEnumerable<ListenlayoutColumnDefinition> CreatePrimaryColumns();
        IEnumerable<ListenlayoutColumnDefinition> CreateRestColumns(BasisItemContext context);
        ListenAcl CreateAcl(User user);
        ListeFilter CreateFilter(ViewModel owner, BasisItemContext context, Listenlayout layout, ListenlayoutWorkflowArgs args);
        Type FilterViewModelType { get; }
    }
}

/*
 * Describes a formular definition. It has a name and an Ordner, field groups built from a
 * BasisItemContext and hidden fields. It builds a scope per recipient and a filter from editor
 * workflow args. It also gives its filter view model type and the CanAnhang flag.
 */
using System;
using System.Collections.Generic;
using RenriNex.ViewModels;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
    public interface IFormularDefinition
    {
        string Name { get; }
        string Ordner { get; }
        IEnumerable<Feldgruppe> CreateFeldgruppen(BasisItemContext context);
        IEnumerable<Feld> CreateHiddenFelder();
        IFormularScope CreateScope(object empfänger, BasisItemContext context);
        FormularFilter CreateFilter(BasisItemContext context, FormularEditorWorkflowArgs args);
        Type FilterViewModelType { get; }
        bool CanAnhang { get; }
    }
}

/*
 * Defines access levels for generated view models and the factory contract that creates property
 * view models and picks default types. Several alias names map onto the three base access values.
 */
using System;

namespace RenriNex.ViewModels
{
    public enum ViewModelAccess
    {
        None,
        Read,
        ReadWriteExec,
        Update = ReadWriteExec,
        Edit = ReadWriteExec,
        Editable = ReadWriteExec,
        UpdateDisabled = Read,
        ReadOnly = Read,
        Key = Read,
        Egal = None,
        Lesezugriff = Read,
    }

    public interface IViewModelFactory
    {
        object CreateConstPropertyViewModel(ViewModel owner, object model, string propertyName, ViewModelAccess access, Type propertyType = null);

        Func<object, object> CreateCalculationPropertyViewModel(ViewModel owner, object model, string propertyName, ViewModelAccess access, Type propertyType = null);
        Type GetDefaultType(Type template, Type typeModel);
    }
}

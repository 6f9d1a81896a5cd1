using System;
using RenriNex.ObjectAccess;

namespace RenriNex.ViewModels
{
    /// <summary>
    /// Liefert für jede Eigenschaft des Models ihren Wert (statt eines Steuerelement-Modells): Objekte mit
    /// einer Vorlage als deren View-Model (ViewModel.Create), alles andere unverändert.
    /// </summary>
    public class ValueViewModelFactory : IViewModelFactory
    {
        public object CreateConstPropertyViewModel(ViewModel owner, object model, string propertyName, ViewModelAccess access, Type propertyType = null)
        {
            return this.CreateCalculationPropertyViewModel(owner, model, propertyName, access, propertyType)(model.GetPropertyValue(propertyName));
        }

        public Func<object, object> CreateCalculationPropertyViewModel(ViewModel owner, object model, string propertyName, ViewModelAccess access, Type propertyType = null)
        {
            return value => value is string ? value : owner.Create(value);
        }

        public Type GetDefaultType(Type template, Type typeModel)
        {
            return template;
        }
    }
}

/*
 * Factory that changes how property view models are built for Basismodul values and passes every
 * other request to the wrapped factory. Calculation properties of type StammdatenEintrag,
 * ImageSource or Klassenstufe become plain value converters instead of view models. Models
 * deriving from BasisItem map to BasismodulValueViewModel<T>.
 */
using System;
using RenriNex.ObjectAccess;
using RenriNex.Remoting;
using System.Linq.Expressions;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public class BasismodulValueViewModelFactory : IViewModelFactory
    {
        private readonly IViewModelFactory baseFactory;

        public BasismodulValueViewModelFactory(IViewModelFactory baseFactory)
        {
            this.baseFactory = baseFactory;
        }

        public object CreateConstPropertyViewModel(ViewModel owner, object model, string propertyName, ViewModelAccess access, Type propertyType = null)
        {
            // The propertyType argument is not passed on, so the base factory determines the type
            // itself.
            return baseFactory.CreateConstPropertyViewModel(owner, model, propertyName, access);
        }

        public Func<object, object> CreateCalculationPropertyViewModel(ViewModel owner, object model, string propertyName, ViewModelAccess access, Type propertyType = null)
        {
            // When no type is supplied, it is looked up on the model by property name before the
            // checks below.
            if (propertyType == null)
                propertyType = PropertyHelper.GetPropertyType(model, propertyName);

            // StammdatenEintrag values turn into text via ToStringSafe. The next two cases pass
            // image sources and Klassenstufe values through unchanged.
            if (propertyType == typeof(StammdatenEintrag))
                return v => v.ToStringSafe();

            if (typeof(System.Windows.Media.ImageSource).IsAssignableFrom(propertyType))
                return v => v;

            if (propertyType == typeof(Klassenstufe))
                return v => v;

            // Any other type goes to the base factory along with the resolved type.
            return baseFactory.CreateCalculationPropertyViewModel(owner, model, propertyName, access, propertyType);
        }

        public Type GetDefaultType(Type template, Type typeModel)
        {
            // For example, a typeModel deriving from BasisItem yields
            // BasismodulValueViewModel<typeModel>; every other type yields null.
            if (typeof(BasisItem).IsAssignableFrom(typeModel))
                return typeof(BasismodulValueViewModel<>).MakeGenericType(typeModel);

            return null;
        }
    }
}

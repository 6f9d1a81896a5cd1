/*
 * Presents a Korrektur in the view. The typed subclass turns property expressions into names, and
 * the base builds the Korrektur over the item. Value is a const property view model made by the
 * factory over Korrektur.Value. CommandAutomatisch returns to the calculated value, and
 * VisibilityAutomatisch shows that command only while a manual correction is active.
 */
using RenriNex.ViewModels;
using System.Linq.Expressions;
using RenriNex.Bind;
using System.Windows;
using System.Windows.Input;
using System;

namespace RenriNex.ValreRix.Basismodul
{
    public class KorrekturViewModel<T, S> : KorrekturViewModel
    {
        /// <summary>
        /// The expressions are used only for their property names; S becomes the property type
        /// handed to the factory.
        /// </summary>
        public KorrekturViewModel(ViewModel owner, T item, Expression<Func<T, S>> expressionCalc, Expression<Func<T, S>> expressionKorr, Expression<Func<T, bool?>> expressionManuell) :
            base(owner, item, expressionCalc.GetPropertyName(), expressionKorr.GetPropertyName(), expressionManuell.GetPropertyName(), typeof(S))
        {
        }
    }

    public class KorrekturViewModel : ViewViewModel
    {
        private readonly Korrektur korrektur;
        private readonly Type propertyType;

        protected KorrekturViewModel(ViewModel owner, object item, string propertyNameCalc, string propertyNameKorr, string propertyNameManuell, Type propertyType) :
            base(owner)
        {
            this.propertyType = propertyType;
            korrektur = new Korrektur(item, propertyNameCalc, propertyNameKorr, propertyNameManuell);
            // Re-raises VisibilityAutomatisch whenever the binding reports a change of korrektur's
            // IsManuell.
            ValueBindingHelper.ToSource(ValueBindingHelper.BindAction(this, () => RaisePropertyChanged(() => VisibilityAutomatisch)), korrektur, x => x.IsManuell);
        }


        /// <summary>
        /// The type is passed explicitly because Korrektur.Value is declared as object, so the real
        /// type can't be read from that property.
        /// </summary>
        public object Value => Store.GetConst(() => Value, () => Factory.CreateConstPropertyViewModel(this, korrektur, "Value", Resolve<ViewModelProperties>().Access, propertyType));

        public ICommand CommandAutomatisch =>
            Store.GetCommand(() => CommandAutomatisch, 
                () =>
                {
                    korrektur.SetAutomatisch();
                });

        /// <summary>
        /// Collapsed in automatic mode, because there is then nothing to reset.
        /// </summary>
        public Visibility VisibilityAutomatisch => korrektur.IsManuell ? Visibility.Visible : Visibility.Collapsed;
    }
}

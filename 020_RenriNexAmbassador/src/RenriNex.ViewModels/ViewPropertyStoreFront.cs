/*
 * Wraps a ViewPropertyStore so callers name properties by lambda instead of by string. Each method
 * takes the property name from the expression, forwards the call to the store and casts the result
 * back to the caller's type. Get and Set also pass a default taken from a DefaultValueAttribute on
 * the view model's property of that name, looked up by reflection on every call. Callbacks are
 * wrapped so the store sees object-typed actions while callers keep typed ones.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;


namespace RenriNex.ViewModels
{
    public class ViewPropertyStoreFront
    {
        private readonly ViewPropertyStore storeView;

        public ViewPropertyStoreFront(ViewPropertyStore storeView)
        {
            this.storeView = storeView;
        }

        public ViewPropertyStore StoreView
        {
            get
            {
                return storeView;
            }
        }

        /// <summary>
        /// The default is computed before the store is asked, so it is evaluated even when a value
        /// is already stored. For example, Get(() =&gt; Text) reads the key Text.
        /// </summary>
        public S Get<S>(Expression<Func<S>> expression)
        {
            string propertyName = ExpressionHelper.GetPropertyName(expression);
            return // ReSharper disable once RedundantCast
                (S)storeView.Get(
                    propertyName: propertyName,
                    defaultValue: GetDefaultValue<S>(propertyName));
        }

        /// <summary>
        /// Passes no-op changing and changed callbacks.
        /// </summary>
        public void Set<S>(Expression<Func<S>> expression, S value)
        {
            Set(expression, value, (val) => { }, (val) => { });
        }

        /// <summary>
        /// The typed callbacks are adapted to object callbacks by casting the value back to S.
        /// </summary>
        public void Set<S>(Expression<Func<S>> expression, S value, Action<S> actionChanging, Action<S> actionChanged)
        {
            string propertyName = ExpressionHelper.GetPropertyName(expression);
            storeView.Set(
                propertyName: propertyName,
                value: value,
                defaultValue: GetDefaultValue<S>(propertyName),
                actionChanging: (v) => actionChanging((S)v),
                actionChanged: (v) => actionChanged((S)v));
        }

        public ICommand GetCommand(Expression<Func<ICommand>> expression, Action action)
        {
            return StoreView.GetCommand(
                propertyName: ExpressionHelper.GetPropertyName(expression),
                action: action);
        }

        public ICommand GetCommand(Expression<Func<ICommand>> expression, Action<object> action)
        {
            return StoreView.GetCommand(
                propertyName: ExpressionHelper.GetPropertyName(expression),
                action: action);
        }

        /// <summary>
        /// lazyConst is only handed on as a delegate and is never invoked here. A null actionInit
        /// stays null instead of being wrapped.
        /// </summary>
        public S GetConst<S>(Expression<Func<S>> expression, Func<S> lazyConst, Action<S> actionInit = null,
            bool delayed = false)
        {
            return // ReSharper disable once RedundantCast
                (S)StoreView.GetConst(
                    propertyName: ExpressionHelper.GetPropertyName(expression),
                    lazyConst: () => lazyConst(),
                    actionInit:
                        actionInit != null
                            ? (viewModel) => actionInit((S)viewModel)
                            : (Action<object>)null,
                    delayed: delayed);
        }

        public S GetDefault<S, V>(Expression<Func<S>> expressionViewModel, object obj, Expression<Func<V>> expression,
            ViewModelAccess access = ViewModelAccess.ReadWriteExec, Action<S> actionInit = null)
        {
            return // ReSharper disable once RedundantCast
                (S)StoreView.GetDefault(
                    propertyNameViewModel: ExpressionHelper.GetPropertyName(expressionViewModel),
                    model: obj,
                    propertyName: ExpressionHelper.GetPropertyName(expression),
                    access: access,
                    actionInit:
                        actionInit != null
                            ? (viewModel) => actionInit((S)viewModel)
                            : (Action<object>)null);
        }

        /// <summary>
        /// Builds the constant by passing the raw object from lazyConst through the owning view
        /// model's Create and casting the result to S. The cast throws if Create returns another
        /// type.
        /// </summary>
        public S GetViewModel<S>(Expression<Func<S>> expression, Func<object> lazyConst)
            where S : class
        {
            return GetConst(
                expression: expression,
                lazyConst: () => (S)StoreView.ViewModel.Create(
                    value: lazyConst()));
        }

        private S GetDefaultValue<S>(string propertyName)
        {
            // First throws if the view model type has no public property with this name, so every
            // name used with Get or Set must match a real property.
            DefaultValueAttribute attribute = AttributeHelper.FindAttribute<DefaultValueAttribute>(
                StoreView.ViewModel.GetType().GetProperties().First((PropertyInfo prop) => prop.Name == propertyName));
            if (attribute != null)
            {
                // A non-null attribute value of a type other than S makes this cast throw.
                return (S)attribute.Value;
            }
            return default(S);
        }

    }
}

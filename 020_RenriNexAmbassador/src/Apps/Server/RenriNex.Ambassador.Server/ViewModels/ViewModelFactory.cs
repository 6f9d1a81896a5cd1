/*
 * Picks and binds a control view model for one model property, by property type and requested
 * access. Read access yields display-only models, and any other access except None yields an
 * editable one whose value is bound to the model property. No calculations are offered, and
 * default types pass through unchanged.
 */
using System;
using RenriNex.ObjectAccess;
using RenriNex.Bind;

namespace RenriNex.ViewModels
{
    public class ViewModelFactory : IViewModelFactory
    {
        /// <summary>
        /// A read-only property asked for with ReadWriteExec is lowered to Read; other access
        /// levels are kept. None returns null before any control is created. The result is also
        /// null when no control matches the type, and ViewPropertyStore.GetDefault then creates a
        /// view model for the property value instead.
        /// </summary>
        public object CreateConstPropertyViewModel(ViewModel owner, object model, string propertyName, ViewModelAccess access, Type propertyType = null)
        {
            // PropertyType auflösen
            if (propertyType == null)
            {
                propertyType = model.GetPropertyType(propertyName);
            }

            if (model.IsPropertyReadOnly(propertyName))
            {
                if (access == ViewModelAccess.ReadWriteExec)
                {
                    access = ViewModelAccess.Read;
                }
            }

            if (access == ViewModelAccess.None)
            {
                return null;
            }

            CommonControlModel commonControl = this.CreateCommonControl(owner, propertyType, access);

            if (commonControl != null)
            {
                commonControl.BindValue().ToSource(model, propertyName);
            }
            return commonControl;
        }

        /// <summary>
        /// Always null, so ViewPropertyStore.GetDefault takes its constant path with this factory.
        /// </summary>
        public Func<object, object> CreateCalculationPropertyViewModel(ViewModel owner, object model, string propertyName, ViewModelAccess access, Type propertyType = null)
        {
            // Keine Berechnung in der Factory
            return null;
        }

        public Type GetDefaultType(Type template, Type typeModel)
        {
            return template;
        }

        /// <summary>
        /// Example: a bool with Read gives a disabled NullableBoolCheckBoxModel, and with
        /// ReadWriteExec an enabled one. A non-nullable int or decimal matches no branch and yields
        /// null, as does any type not tested here.
        /// </summary>
        private CommonControlModel CreateCommonControl(ViewModel owner, Type propertyType, ViewModelAccess access)
        {
            if (propertyType == typeof(string))
            {
                switch (access)
                {
                    case ViewModelAccess.Read:
                        return new LabelModel(owner);
                    default:
                        return new StringTextBoxModel(owner);
                }
            }

            if (propertyType.IsEnumOrNullableEnum())
            {
                switch (access)
                {
                    case ViewModelAccess.Read:
                        return new LabelModel(owner);
                    default:
                        return new EnumComboBoxModel(owner, propertyType);
                }
            }

            if (propertyType == typeof(DateTime?) ||
                propertyType == typeof(DateTime))
            {
                switch (access)
                {
                    case ViewModelAccess.Read:
                        // Read-only dates are shown through a label with the "d" format string.
                        // Nullable and plain DateTime share the same models.
                        return new NullableDateLabelModel(owner, "d");
                    default:
                        return new NullableDatePickerModel(owner);

                }
            }
            
            if (propertyType == typeof(bool?))
            {
                switch (access)
                {
                    case ViewModelAccess.Read:
                        return  new NullableBoolCheckBoxModel(owner) { IsEnabled = false };
                    default:
                        return new NullableBoolCheckBoxModel(owner);
                } 
               
            }

            // Plain bool uses the nullable check box too, exactly as bool? does.
            if (propertyType == typeof(bool))
            {
                switch (access)
                {
                    case ViewModelAccess.Read:
                        return new NullableBoolCheckBoxModel(owner) { IsEnabled = false };
                    default:
                        return new NullableBoolCheckBoxModel(owner);
                }

            }
            if (propertyType == typeof(int?))
            {
                switch (access)
                {
                    case ViewModelAccess.Read:
                        return new LabelModel(owner);
                    default:
                        return new NullableIntTextBoxModel(owner);
                }
            }

            if (propertyType == typeof(decimal?))
            {
                switch (access)
                {
                    case ViewModelAccess.Read:
                        return new LabelModel(owner);
                    default:
                        return new NullableDecimalTextBoxModel(owner);
                }
            }

            return null;
        }
    }
}

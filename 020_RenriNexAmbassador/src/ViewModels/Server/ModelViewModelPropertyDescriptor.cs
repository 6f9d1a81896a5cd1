using System;
using System.ComponentModel;

namespace RenriNex.ViewModels
{
    /// <summary>
	/// Provides access to the properties of <see cref="RenriNex.ViewModels.ModelViewModel"/> objects.
	/// </summary>
	public class ModelViewModelPropertyDescriptor : PropertyDescriptor
    {
        readonly Type componentType;
        readonly string propertyName;

        /// <summary>
		/// Initializes a new instance of the <see cref="RenriNex.ViewModels.ModelViewModelPropertyDescriptor"/> class.
		/// </summary>
		/// <param name="componentType">The type of the component.</param>
		/// <param name="propertyName">The name of the property.</param>
		public ModelViewModelPropertyDescriptor(Type componentType, string propertyName)
            : base(propertyName, null)
        {
            this.componentType = componentType;
            this.propertyName = propertyName;
        }

        /// <summary>
		/// Returns the value of this property.
		/// </summary>
		/// <param name="component">The component.</param>
		public override object GetValue(object component)
        {
            // The component must be a ModelViewModel, otherwise this throws InvalidCastException.
            // The value is read by name from StoreModel, not from the model object.
            return ((ModelViewModel)component).StoreModel.GetValue(this.propertyName);
        }

        public override void SetValue(object component, object value)
        {
        }

        /// <summary>
		/// When overridden in a derived class, gets the type of the component this property is bound to.
		/// </summary>
		public override Type ComponentType
        {
            get
            {
                return this.componentType;
            }
        }

        /// <summary>
		/// When overridden in a derived class, gets the type of the property. Always object.
		/// </summary>
		public override Type PropertyType
        {
            get
            {
                // Values come untyped from the store, so every property is exposed as object.
                return typeof(object);
            }
        }

        /// <summary>
		/// The <see cref="RenriNex.ViewModels.ModelViewModelPropertyDescriptor"/> always return true.
		/// </summary>
		public override bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// There is no reset: CanResetValue is always false and ResetValue throws.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// These values are never marked for serialization.
        /// </summary>
        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }
}

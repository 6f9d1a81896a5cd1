/*
 * Wraps a single value for a remotable control view model. The value lives in an IValueProvider
 * created in the constructor, and the provider's ValueChanged event is routed through
 * OnValueChanged, which raises PropertyChanged for Value and then the model's own ValueChanged.
 * Derived models override OnValueChanged to announce properties computed from Value, and
 * OnDisposing detaches the handler before disposing the provider.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using RenriNex.Remoting.Server;
using RenriNex.ObjectAccess;

namespace RenriNex.ViewModels
{
	public class CommonControlModel : ViewModelBase, IViewModel, INotifyPropertyChanged
	{
		/// <summary>
		/// Shared with derived classes and with whoever calls BindValue, so a write through any of
		/// these paths raises the same notifications.
		/// </summary>
		protected readonly IValueProvider valueProvider;
		private bool isEnabled = true;

		/// <summary>
		/// Passing false keeps the owner, because ViewModelBase hands null to its base when that
		/// flag is true.
		/// </summary>
		protected CommonControlModel(ViewModel owner)
			: base(owner, false)
		{
			valueProvider = new ValueProvider<object>();
			valueProvider.ValueChanged += valueProvider_ValueChanged;
		}

		protected override void OnDisposing()
		{
			valueProvider.ValueChanged -= valueProvider_ValueChanged;

			this.valueProvider.Dispose();
		}

		[Remote(Fetch = true)]
		public object Value
		{
			get { return this.valueProvider.Value; }
			set { this.valueProvider.Value = value; }
		}

		[Remote(Fetch = true)]
		public bool IsEnabled
		{
			get { return this.isEnabled; }
			set
			{
				this.isEnabled = value;
				// Raised on every assignment, even when the value is unchanged.
				this.RaisePropertyChanged(() => this.IsEnabled);
			}
		}

		public IValueProvider BindValue()
		{
			return this.valueProvider;
		}

		public void SetMaxLength(string propertyName, int maxLength)
		{
			// Only a name matching Value is honoured; any other property name is ignored without
			// error.
			if (propertyName.EqualsPropertyName(() => this.Value))
			{
				this.valueProvider.MaxLength = maxLength;
			}
		}

		void valueProvider_ValueChanged(object sender, EventArgs e)
		{
			this.OnValueChanged(EventArgs.Empty);
		}

		protected virtual void OnValueChanged(EventArgs e)
		{
			PropertyChanged.Raise(this, () => Value);
			ValueChanged.InvokeSafe(this);
		}

		protected void RaisePropertyChanged(Expression<Func<object>> expression)
		{
			this.RaisePropertyChanged(new PropertyChangedEventArgs(ExpressionHelper.GetPropertyName(expression)));
		}

		protected void RaisePropertyChanged(PropertyChangedEventArgs e)
		{
			PropertyChanged.InvokeSafe(this, e);
		}


		public event PropertyChangedEventHandler PropertyChanged;
		public event EventHandler ValueChanged;
	}
}

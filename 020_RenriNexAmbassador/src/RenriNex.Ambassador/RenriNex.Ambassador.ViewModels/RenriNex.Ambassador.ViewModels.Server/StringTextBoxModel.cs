/*
 * Text box for a string value that adds a read-only flag and a maximum length held in the shared
 * value provider. It also offers GotFocus and LostFocus commands that simply re-raise as events.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using RenriNex.ObjectAccess;
using RenriNex.Remoting.Server;

namespace RenriNex.ViewModels
{
    public class StringTextBoxModel :
		CommonControlModel<string>
	{
		private bool isReadOnly;

		public StringTextBoxModel(ViewModel owner) :
			base(owner)
		{
			this.CommandGotFocus = new RelayCommand(param =>
			{
				this.GotFocus.InvokeSafe(this);
			});

			this.CommandLostFocus = new RelayCommand(param =>
			{
				this.LostFocus.InvokeSafe(this);
			});
		}

		public event EventHandler GotFocus;

		public event EventHandler LostFocus;

		[Remote(Fetch = true)]
		public int MaxLength
		{
			// Same setting that SetMaxLength changes for Value, so both paths stay in step.
			get { return this.valueProvider.MaxLength; }
			set { this.valueProvider.MaxLength = value; }
		}

		[Remote(Fetch = true)]
		public bool IsReadOnly
		{
			get { return this.isReadOnly; }
			set
			{
				this.isReadOnly = value;
				this.RaisePropertyChanged(new PropertyChangedEventArgs(this.GetPropertyName(x => x.IsReadOnly)));
			}
		}

		[Remote(Fetch = true)]
		public ICommand CommandGotFocus { get; private set; }

		[Remote(Fetch = true)]
		public ICommand CommandLostFocus { get; private set; }
	}
}

/*
 * Read-only label models. Text is Value.ToString(), or empty for null, and writes to Text are
 * discarded. OnValueChanged also raises PropertyChanged for Text, so a Value change refreshes both
 * properties. The generic variant re-exposes Value cast to T.
 */
using System;
using System.Linq.Expressions;
using RenriNex.ObjectAccess;
using RenriNex.Remoting.Server;

namespace RenriNex.ViewModels
{
    public class LabelModel<T> :
	CommonControlModel<T>
    {
		protected LabelModel(ViewModel owner)
			: base(owner)
		{
		}

		[Remote(Fetch = true)]
		public virtual string Text
		{
			get
			{
				if (this.Value == null)
				{
					return string.Empty;
				}
				return this.Value.ToString();
			}
			set { }
		}

		public new T Value
		{
			get { return (T)base.Value; }
			set { base.Value = value; }
		}


		protected override void OnValueChanged(EventArgs e)
		{
			base.OnValueChanged(e);

			// Runs after the base call, so Value listeners are notified before Text listeners.
			this.RaisePropertyChanged(() => this.Text);
		}
    }

    public class LabelModel :
		CommonControlModel
    {
		public LabelModel(ViewModel owner) : 
			base(owner)
		{
		}

		[Remote(Fetch = true)]
		public virtual string Text
		{
			get 
			{
				if (this.Value == null)
				{
					return string.Empty;
				}
				return this.Value.ToString(); 
			}
			set { }
		}

		protected override void OnValueChanged(EventArgs e)
		{
			base.OnValueChanged(e);

			this.RaisePropertyChanged(() => this.Text);
		}
    }
}

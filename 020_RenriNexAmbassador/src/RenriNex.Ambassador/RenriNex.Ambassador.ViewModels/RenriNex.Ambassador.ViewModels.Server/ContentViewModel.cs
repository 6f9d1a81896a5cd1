/*
 * Holds a child view model in the property store and forwards validation to it. IsValid and
 * ErrorText use the content when it implements IValidatable and otherwise report valid with empty
 * text. Setting Content raises ContentChanging before the store write and ContentChanged after it.
 * The generic variant casts the stored content to U.
 */
using System;
using System.Linq.Expressions;
using RenriNex.Remoting.Server;

namespace RenriNex.ViewModels
{
	public class ContentViewModel<U> : ContentViewModel
		where U : ViewModel
	{
		public ContentViewModel(ViewModel owner)
			: base(owner)
		{
		}

		[Remote(Fetch = true)]
		public new U Content
		{
			// Throws InvalidCastException if the public base setter stored a view model that is
			// not a U; null passes through as null.
			get { return (U)base.Content; }
			protected set { base.Content = value; }
		}
	}

	public class ContentViewModel : ViewViewModel, IValidatable
	{
		public ContentViewModel(ViewModel owner)
			: base(owner)
		{
		}

		public event EventHandler ContentChanging;

		public event EventHandler ContentChanged;

		[Remote(Fetch = true)]
		public ViewModel Content
		{
			get { return Store.Get(() => Content); }
			set
			{
				// ContentChanging listeners still see the old content, and both events fire even
				// when the same instance is assigned again.
				this.OnContentChanging(EventArgs.Empty);
				this.Store.Set(() => Content, value);
				this.OnContentChanged(EventArgs.Empty);
			}
		}

		public bool IsValid
		{
			get
			{
				var content = this.Content as IValidatable;

				return (content == null) || content.IsValid;
			}
		}

		public string ErrorText
		{
			get
			{
				var content = this.Content as IValidatable;

				if (content != null)
				{
					return content.ErrorText;
				}

				return string.Empty;
			}
		}


		protected virtual void OnContentChanging(EventArgs e)
		{
			this.ContentChanging.InvokeSafe(this);
		}

		protected virtual void OnContentChanged(EventArgs e)
		{
			this.ContentChanged.InvokeSafe(this);
		}
	}
}

/*
 * Base for text boxes whose typed Value is converted to and from a string. Subclasses implement
 * Text, and the constructor subscribes to the model's own ValueChanged so that each value change
 * also raises PropertyChanged for "Text". Alignment defaults to Left.
 */
using System.Windows;
using System.ComponentModel;

namespace RenriNex.ViewModels
{
    public abstract class ConvertedTextBoxModel<T> : ConvertedTextBoxModel
	{
		protected ConvertedTextBoxModel(ViewModel owner) :
			base(owner)
		{
		}

		public T Value
		{
			get { return (T)base.Value; }
			set { base.Value = value; }
		}
	}

	public abstract class ConvertedTextBoxModel :
		CommonControlModel
	{
		private TextAlignment textAlignment;

		protected ConvertedTextBoxModel(ViewModel owner) :
			base(owner)
		{
			this.TextAlignment = TextAlignment.Left;

			this.ValueChanged += (sender, e) =>
			{
				this.RaisePropertyChanged(new PropertyChangedEventArgs("Text"));
			};
		}

		public abstract string Text { get; set; }

		public TextAlignment TextAlignment
		{
			get { return this.textAlignment; }
			set
			{
				this.textAlignment = value;
				this.RaisePropertyChanged(new PropertyChangedEventArgs("TextAlignment"));
			}
		}
	}
}

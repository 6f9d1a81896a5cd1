/*
 * Immutable text box snapshots. TextBoxModelState pairs a text with a TextSelection, which is a
 * start index and a length. Neither type checks these values against each other or against the
 * text.
 */
namespace RenriNex.ViewModels
{
    public class TextBoxModelState
	{
		private readonly string text;
		private readonly TextSelection selection;

		public TextBoxModelState(string text, TextSelection selection)
		{
			this.text = text;
			this.selection = selection;
		}

		public string Text
		{
			get { return this.text; }
		}

		public TextSelection Selection
		{
			get { return this.selection; }
		}
	}

	public class TextSelection
	{
		private readonly int start;
		private readonly int length;

		public TextSelection(int start, int length)
		{
			this.start = start;
			this.length = length;
		}

		public int Start
		{
			get { return this.start; }
		}

		public int Length
		{
			get { return this.length; }
		}
	}
}

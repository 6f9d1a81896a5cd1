/*
 * Attribute with a required display text and an optional, settable candidate text. A null text
 * makes the constructor throw ArgumentNullException.
 */
namespace System
{
    public class EnumComboBoxDescriptionAttribute : Attribute
    {
        private readonly string text;

        public EnumComboBoxDescriptionAttribute(string text)
        {
            this.text = text ?? throw new ArgumentNullException();
        }

        public string Text => text;

        public string CandidateText { get; set; }
    }
}

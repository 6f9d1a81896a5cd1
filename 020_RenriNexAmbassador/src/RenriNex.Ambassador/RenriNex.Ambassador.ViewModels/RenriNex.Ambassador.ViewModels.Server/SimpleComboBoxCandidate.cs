/*
 * Combo box candidate that pairs any value with an optional display string. When the display
 * string is given, it is used for both the list entry and the shown value.
 */
namespace RenriNex.ViewModels
{
    public class SimpleComboBoxCandidate :
        ComboBoxCandidate
    {
        private readonly object value;
        private readonly string displayString;

        public SimpleComboBoxCandidate(object value, string displayString = null)
        {
            this.value = value;
            this.displayString = displayString;
        }

        public override object Value
        {
            get { return value; }
        }

        public override string DisplayStringCandidate
        {
            get
            {
                // Without a display string, a null value lists as empty text but shows as "[leer]"
                // once chosen, the reverse of EnumCandidate. Other values use ToString in both
                // places.
                if (this.displayString == null)
                {
                    if (this.value == null)
                    {
                        return string.Empty;
                    }

                    return this.value.ToString();
                }

                return this.displayString;
            }
        }

        public override string DisplayStringValue
        {
            get
            {
                if (this.displayString == null)
                {
                    if (this.value == null)
                    {
                        return "[leer]";
                    }

                    return this.value.ToString();
                }

                return this.displayString;
            }
        }
    }
}

/*
 * Combines three properties of an object, reached by name through GetPropertyValue and
 * SetPropertyValue, into one value that is either calculated or manually corrected. The nullable
 * flag property decides whether Value returns the correction or the calculated value. Writing the
 * calculated value back switches to automatic and clears the correction; any other value is stored
 * as the correction. ValueChanged relays changes of the calculated property and automatic resets,
 * while IsManuellChanged fires after each effective write and on SetAutomatisch.
 */
using RenriNex.ObjectAccess;
using System;
using System.Linq.Expressions;


namespace RenriNex.ValreRix.Basismodul
{
    public class Korrektur
    {
        /// <summary>
        /// The item and the names of its calculated, correction and flag properties; all reads and
        /// writes go through these names.
        /// </summary>
        private readonly object item;
        private readonly string propertyNameCalc;
        private readonly string propertyNameKorr;
        private readonly string propertyNameManuell;

        public event EventHandler ValueChanged;
        public event EventHandler IsManuellChanged;

        public Korrektur(object item, string propertyNameCalc, string propertyNameKorr, string propertyNameManuell)
        {
            this.item = item;
            this.propertyNameCalc = propertyNameCalc;
            this.propertyNameKorr = propertyNameKorr;
            this.propertyNameManuell = propertyNameManuell;
            // Only the calculated property is observed, so writes made directly to the correction
            // or flag on item raise nothing here.
            item.AddPropertyChangedEventHandler(propertyNameCalc, (sender, e) => ValueChanged?.Invoke(this, EventArgs.Empty));
        }

        public object Value
        {
            // A null flag counts as not manual, so the calculated value is shown.
            get => PropertyManuell == true ? PropertyKorr : PropertyCalc;
            set
            {
                // Example: calc 5, not manual. Setting 7 stores correction 7 and flag true.
                // Setting 5 then clears the correction and sets the flag false. Writing the value
                // already shown does nothing.
                if (!Equals(value, Value))
                {
                    if (Equals(value, PropertyCalc))
                    {
                        PropertyManuell = false;
                        PropertyKorr = null;
                    }
                    else
                    {
                        PropertyManuell = true;
                        PropertyKorr = value;
                    }
                    // Raised for every effective write, even when the mode stays manual. The
                    // setter never raises ValueChanged.
                    IsManuellChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool IsManuell => PropertyManuell == true;

        public void SetAutomatisch()
        {
            PropertyManuell = false;
            PropertyKorr = null;
            // Unlike the setter, this raises both events unconditionally, even when the mode was
            // already automatic.
            ValueChanged?.Invoke(this, EventArgs.Empty);
            IsManuellChanged?.Invoke(this, EventArgs.Empty);
        }

        private object PropertyCalc
        {
            get => item.GetPropertyValue(propertyNameCalc);
            set => item.SetPropertyValue(propertyNameCalc, value);
        }

        private object PropertyKorr
        {
            get => item.GetPropertyValue(propertyNameKorr);
            set => item.SetPropertyValue(propertyNameKorr, value);
        }

        private bool? PropertyManuell
        {
            // The cast requires the flag property to hold a bool or null.
            get => (bool?)item.GetPropertyValue(propertyNameManuell);
            set => item.SetPropertyValue(propertyNameManuell, value);
        }
    }
}

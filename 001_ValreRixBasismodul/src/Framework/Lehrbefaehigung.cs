/*
 * Links one Lehrbefähigung catalogue entry to a Lehrer through a many-to-one reference. The
 * foreign key name is the same one that Lehrer.Lehrbefähigungen declares, so both sides describe
 * one relation. Each setter goes through Set, and each event accessor is keyed on the matching
 * property expression. ToString gives the entry's own text, or an empty string when none is set.
 */
using System;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    [TableName("Lehrbefaehigung")]
    public class LehrbefaehigungEntity : BasisItem, IStandardConstructable
    {
        /// <summary>
        /// Protected, so instances come from a factory such as Context.Create rather than from new.
        /// </summary>
        protected LehrbefaehigungEntity()
        {

        }

        private StammdatenEintrag lehrbefaehigung;
        [StammdatenEintragMember("Lehrbefähigung", DisplayName = "Lehrbefähigung")]
        public virtual StammdatenEintrag Lehrbefaehigung
        {
            get { return lehrbefaehigung; }
            set { Set(() => Lehrbefaehigung, ref lehrbefaehigung, value); }
        }
        public virtual event EventHandler LehrbefaehigungChanged
        {
            add { Events.AddHandler(() => Lehrbefaehigung, value); }
            remove { Events.RemoveHandler(() => Lehrbefaehigung, value); }
        }

        private Lehrer lehrer;
        [ManyToOneMember("FK_Lehrbefaehigung_Lehrer")]
        public virtual Lehrer Lehrer
        {
            get { return lehrer; }
            set { Set(() => Lehrer, ref lehrer, value); }
        }
        public virtual event EventHandler LehrerChanged
        {
            add { Events.AddHandler(() => Lehrer, value); }
            remove { Events.RemoveHandler(() => Lehrer, value); }
        }

        /// <summary>
        /// Reads through the virtual property, so an override of Lehrbefaehigung changes this text
        /// too.
        /// </summary>
        public override string ToString()
        {
            if (Lehrbefaehigung != null)
                return Lehrbefaehigung.ToString();
            return String.Empty;
        }
    }
}

/*
 * Records one foreign language of a pupil as four reference-data entries: the language itself, its
 * subject status, its teaching status and its place in the language sequence. Each entry uses the
 * same pattern of a backing field, a setter routed through Set, and a Changed event registered
 * under the same property expression.
 */
using System;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Fremdsprache des Schülers
    /// </summary>
    [TableName("Fremdsprache")]
    public class Fremdsprache : BasisItem, IStandardConstructable
    {
        #region Constructors

        /// <summary>
        /// Protected, so code outside the class hierarchy cannot create instances with new.
        /// </summary>
        protected Fremdsprache()
        {
        }
        
        #endregion

        /// <summary>
        /// Fremdsprache.
        /// </summary>
        StammdatenEintrag sprache;
        /// <summary>
        /// Each of the four properties passes its own string to its StammdatenEintragMember
        /// attribute.
        /// </summary>
        [StammdatenEintragMember("Fremdsprache")]
        public virtual StammdatenEintrag Sprache
        {
            get { return sprache; }
            // The value is stored through Set with the property expression rather than by
            // assigning the field directly; the event accessors below use that same expression as
            // their key.
            set { Set(() => Sprache, ref sprache, value); }
        }
        public virtual event EventHandler SpracheChanged
        {
            add { Events.AddHandler(() => Sprache, value); }
            remove { Events.RemoveHandler(() => Sprache, value); }
        }

        /// <summary>
        /// Status im Fach.
        /// </summary>
        StammdatenEintrag statusFach;
        [StammdatenEintragMember("StatusUnterrichtsfach")]
        public virtual StammdatenEintrag StatusFach
        {
            get { return statusFach; }
            set { Set(() => StatusFach, ref statusFach, value); }
        }
        public virtual event EventHandler StatusFachChanged
        {
            add { Events.AddHandler(() => StatusFach, value); }
            remove { Events.RemoveHandler(() => StatusFach, value); }
        }

        /// <summary>
        /// Status der Unterrichtserteilung.
        /// </summary>
        StammdatenEintrag statusUnterrichtserteilung;
        [StammdatenEintragMember("StatusUnterrichtserteilung")]
        public virtual StammdatenEintrag StatusUnterrichtserteilung
        {
            get { return statusUnterrichtserteilung; }
            set { Set(() => StatusUnterrichtserteilung, ref statusUnterrichtserteilung, value); }
        }
        public virtual event EventHandler StatusUnterrichtserteilungChanged
        {
            add { Events.AddHandler(() => StatusUnterrichtserteilung, value); }
            remove { Events.RemoveHandler(() => StatusUnterrichtserteilung, value); }
        }

        /// <summary>
        /// Sprachenfolge.
        /// </summary>
        StammdatenEintrag folge;
        [StammdatenEintragMember("Sprachenfolge")]
        public virtual StammdatenEintrag Folge
        {
            get { return folge; }
            set { Set(() => Folge, ref folge, value); }
        }
        public virtual event EventHandler FolgeChanged
        {
            add { Events.AddHandler(() => Folge, value); }
            remove { Events.RemoveHandler(() => Folge, value); }
        }
    }
}

/*
 * Defines a persisted user record that holds login data, a set of nullable permission flags and a
 * many-to-many link to schools, and it can check and copy that data. Every property writes through
 * the inherited Set, passing a lambda that names the property. Each Changed event registers its
 * handler in Events under that same lambda, so field, setter and event form one unit per property.
 * Passwords enter only through the write-only Password setter, which stores a hash, and IsValid
 * later compares input against that hash. CopyTo rebuilds the user inside another transaction's
 * context, and GetAcl reads one permission flag by name through reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul;

namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Benutzer für die Flinkley-Schule-Applikation
	/// </summary>
	[TableName("User")]
	public class User : BasisItem, IStandardConstructable
	{
        /// <summary>
        /// Backing fields are meant to change through the property setters below, so each change
        /// passes through Set. Assigning a field directly, as the constructor does, bypasses Set
        /// and whatever Set does with the change.
        /// </summary>
        private string userName;
        private int? userType;
        private string displayName;
        private string passwordHash;
        private string passwordCrypt;
        /// <summary>
        /// There are twenty nullable permission flags, one per Acl property. Null is a third state
        /// distinct from false, and GetAcl treats null as not granted.
        /// </summary>
        private bool? aclLehrerLesen;
        private bool? aclLehrerAendern;
        private bool? aclLehrerErstellen;
        private bool? aclLehrerLoeschen;
        private bool? aclSchuelerLesen;
        private bool? aclSchuelerAendern;
        private bool? aclSchuelerErstellen;
        private bool? aclSchuelerLoeschen;
        private bool? aclSchuelerEinteilen;
        private bool? aclSchuelerVersetzen;
        private bool? aclSchuelerImportieren;
        private bool? aclSchuelerExportieren;
        private bool? aclFormulareDrucken;
        private bool? aclFormulareBearbeiten;
        private bool? aclListenDrucken;
        private bool? aclListenBearbeiten;
        private bool? aclStalaErstellen;
        private bool? aclLlsVerwalten;
        private bool? aclLlsStammdatenVerwalten;
        private bool? aclSchuleAendern;
        /// <summary>
        /// The list is created up front, so the Mandanten getter hands out this instance even on a
        /// fresh user that has no schools linked yet.
        /// </summary>
        private ItemCollection<Schule> mandanten = new ItemCollection<Schule>();

		#region Constructor/Destructor
		/// <summary>
		/// All twenty flags start as true, so a newly constructed user holds every permission until
		/// a flag is cleared. The constructor is protected, so instances come from elsewhere, for
		/// example Context.Create in CopyTo, rather than from new.
		/// </summary>
		protected User()
		{

            aclLehrerLesen = true;
            aclLehrerAendern = true;
            aclLehrerLoeschen = true;
            aclLehrerErstellen = true;

            aclSchuelerLesen = true;
            aclSchuelerAendern = true;
            aclSchuelerLoeschen = true;
            aclSchuelerErstellen = true;
            aclSchuelerEinteilen = true;
            aclSchuelerVersetzen = true;
            aclSchuelerImportieren = true;
            aclSchuelerExportieren = true;

            aclFormulareDrucken = true;
            aclFormulareBearbeiten = true;
            aclListenDrucken = true;
            aclListenBearbeiten = true;
            aclStalaErstellen = true;

            aclLlsVerwalten = true;
            aclLlsStammdatenVerwalten = true;
            aclSchuleAendern = true;
		}
		#endregion

		#region Virtual Properties
        /// <summary>
        /// The string columns carry a numeric argument (20 here, then 50, 256 and 1024 below),
        /// while the int and bool columns use the bare attribute.
        /// </summary>
        [ColumnMember(20)]
        public virtual string UserName
        {
            get { return userName; }
            // Set receives the lambda to identify the property and the field by ref so it can
            // assign it. The same lambda keys the event below.
            set { Set(() => UserName, ref userName, value); }
        }
        /// <summary>
        /// Handlers are kept in the shared Events store under the UserName lambda rather than in a
        /// delegate field. Every Changed event in this class follows this pattern.
        /// </summary>
        public virtual event EventHandler UserNameChanged
        {
            add { Events.AddHandler(() => UserName, value); }
            remove { Events.RemoveHandler(() => UserName, value); }
        }

        [ColumnMember]
        public virtual int? UserType
        {
            get { return userType; }
            set { Set(() => UserType, ref userType, value); }
        }
        public virtual event EventHandler UserTypeChanged
        {
            add { Events.AddHandler(() => UserType, value); }
            remove { Events.RemoveHandler(() => UserType, value); }
        }

        [ColumnMember(50)]
        public virtual string DisplayName
        {
            get { return displayName; }
            set { Set(() => DisplayName, ref displayName, value); }
        }
        public virtual event EventHandler DisplayNameChanged
        {
            add { Events.AddHandler(() => DisplayName, value); }
            remove { Events.RemoveHandler(() => DisplayName, value); }
        }

        /// <summary>
        /// This property is write-only, with no getter, so the plain text is never kept on the
        /// object. Setting it replaces PasswordHash with a freshly computed hash and clears
        /// PasswordCrypt, so the old PasswordCrypt value never sits beside the new hash.
        /// </summary>
        public virtual string Password
        {
            set
            {
                PasswordHash = PasswordHelper.ComputePasswordHash(value);
                PasswordCrypt = null;
            }
        }

        /// <summary>
        /// Links users to schools through the join table UserSchule, named with one foreign key per
        /// side. The property has no setter, so links change only by adding to or removing from the
        /// returned collection.
        /// </summary>
        [ManyToManyMember("FK_USERSCHULE_USER", "FK_USERSCHULE_SCHULE", "UserSchule")]
        public virtual ItemCollection<Schule> Mandanten
        {
            get { return mandanten; }
        }

        /// <summary>
        /// Holds what ComputePasswordHash produced. IsValid checks input against this value, so
        /// assigning it directly changes which passwords are accepted.
        /// </summary>
        [ColumnMember(256)]
        public virtual string PasswordHash
        {
            get { return passwordHash; }
            set { Set(() => PasswordHash, ref passwordHash, value); }
        }
        public virtual event EventHandler PasswordHashChanged
        {
            add { Events.AddHandler(() => PasswordHash, value); }
            remove { Events.RemoveHandler(() => PasswordHash, value); }
        }
        /// <summary>
        /// IsValid does not read this value. In this class only the Password setter clears it, and
        /// CopyTo carries it over unchanged.
        /// </summary>
        [ColumnMember(1024)]
        public virtual string PasswordCrypt
        {
            get { return passwordCrypt; }
            set { Set(() => PasswordCrypt, ref passwordCrypt, value); }
        }
        public virtual event EventHandler PasswordCryptChanged
        {
            add { Events.AddHandler(() => PasswordCrypt, value); }
            remove { Events.RemoveHandler(() => PasswordCrypt, value); }
        }

	    /// <summary>
	    /// Every Acl property has the same shape. GetAcl finds each one by the part of its name
	    /// after the Acl prefix, so renaming one changes the string callers must pass.
	    /// </summary>
	    [ColumnMember]
        public virtual bool? AclLehrerLesen
        {
            get { return aclLehrerLesen; }
            set { Set(() => AclLehrerLesen, ref aclLehrerLesen, value); }
        }
        public virtual event EventHandler AclLehrerLesenChanged
        {
            add { Events.AddHandler(() => AclLehrerLesen, value); }
            remove { Events.RemoveHandler(() => AclLehrerLesen, value); }
        }

	    [ColumnMember]
        public virtual bool? AclLehrerAendern
        {
            get { return aclLehrerAendern; }
            set { Set(() => AclLehrerAendern, ref aclLehrerAendern, value); }
        }
        public virtual event EventHandler AclLehrerAendernChanged
        {
            add { Events.AddHandler(() => AclLehrerAendern, value); }
            remove { Events.RemoveHandler(() => AclLehrerAendern, value); }
        }

	    [ColumnMember]
        public virtual bool? AclLehrerErstellen
        {
            get { return aclLehrerErstellen; }
            set { Set(() => AclLehrerErstellen, ref aclLehrerErstellen, value); }
        }
        public virtual event EventHandler AclLehrerErstellenChanged
        {
            add { Events.AddHandler(() => AclLehrerErstellen, value); }
            remove { Events.RemoveHandler(() => AclLehrerErstellen, value); }
        }

	    [ColumnMember]
        public virtual bool? AclLehrerLoeschen
        {
            get { return aclLehrerLoeschen; }
            set { Set(() => AclLehrerLoeschen, ref aclLehrerLoeschen, value); }
        }
        public virtual event EventHandler AclLehrerLoeschenChanged
        {
            add { Events.AddHandler(() => AclLehrerLoeschen, value); }
            remove { Events.RemoveHandler(() => AclLehrerLoeschen, value); }
        }

	    [ColumnMember]
        public virtual bool? AclSchuelerLesen
        {
            get { return aclSchuelerLesen; }
            set { Set(() => AclSchuelerLesen, ref aclSchuelerLesen, value); }
        }
        public virtual event EventHandler AclSchuelerLesenChanged
        {
            add { Events.AddHandler(() => AclSchuelerLesen, value); }
            remove { Events.RemoveHandler(() => AclSchuelerLesen, value); }
        }

	    [ColumnMember]
        public virtual bool? AclSchuelerAendern
        {
            get { return aclSchuelerAendern; }
            set { Set(() => AclSchuelerAendern, ref aclSchuelerAendern, value); }
        }
        public virtual event EventHandler AclSchuelerAendernChanged
        {
            add { Events.AddHandler(() => AclSchuelerAendern, value); }
            remove { Events.RemoveHandler(() => AclSchuelerAendern, value); }
        }

	    [ColumnMember]
        public virtual bool? AclSchuelerErstellen
        {
            get { return aclSchuelerErstellen; }
            set { Set(() => AclSchuelerErstellen, ref aclSchuelerErstellen, value); }
        }
        public virtual event EventHandler AclSchuelerErstellenChanged
        {
            add { Events.AddHandler(() => AclSchuelerErstellen, value); }
            remove { Events.RemoveHandler(() => AclSchuelerErstellen, value); }
        }

	    [ColumnMember]
        public virtual bool? AclSchuelerLoeschen
	    {
            get { return aclSchuelerLoeschen; }
            set { Set(() => AclSchuelerLoeschen, ref aclSchuelerLoeschen, value); }
        }
        public virtual event EventHandler AclSchuelerLoeschenChanged
        {
            add { Events.AddHandler(() => AclSchuelerLoeschen, value); }
            remove { Events.RemoveHandler(() => AclSchuelerLoeschen, value); }
        }

	    [ColumnMember]
        public virtual bool? AclSchuelerEinteilen
        {
            get { return aclSchuelerEinteilen; }
            set { Set(() => AclSchuelerEinteilen, ref aclSchuelerEinteilen, value); }
        }
        public virtual event EventHandler AclSchuelerEinteilenChanged
        {
            add { Events.AddHandler(() => AclSchuelerEinteilen, value); }
            remove { Events.RemoveHandler(() => AclSchuelerEinteilen, value); }
        }

	    [ColumnMember]
        public virtual bool? AclSchuelerVersetzen
        {
            get { return aclSchuelerVersetzen; }
            set { Set(() => AclSchuelerVersetzen, ref aclSchuelerVersetzen, value); }
        }
        public virtual event EventHandler AclSchuelerVersetzenChanged
        {
            add { Events.AddHandler(() => AclSchuelerVersetzen, value); }
            remove { Events.RemoveHandler(() => AclSchuelerVersetzen, value); }
        }

	    [ColumnMember]
        public virtual bool? AclSchuelerImportieren
        {
            get { return aclSchuelerImportieren; }
            set { Set(() => AclSchuelerImportieren, ref aclSchuelerImportieren, value); }
        }
        public virtual event EventHandler AclSchuelerImportierenChanged
        {
            add { Events.AddHandler(() => AclSchuelerImportieren, value); }
            remove { Events.RemoveHandler(() => AclSchuelerImportieren, value); }
        }

	    [ColumnMember]
        public virtual bool? AclSchuelerExportieren
	    {
            get { return aclSchuelerExportieren; }
            set { Set(() => AclSchuelerExportieren, ref aclSchuelerExportieren, value); }
        }
        public virtual event EventHandler AclSchuelerExportierenChanged
        {
            add { Events.AddHandler(() => AclSchuelerExportieren, value); }
            remove { Events.RemoveHandler(() => AclSchuelerExportieren, value); }
        }

	    [ColumnMember]
        public virtual bool? AclFormulareDrucken
        {
            get { return aclFormulareDrucken; }
            set { Set(() => AclFormulareDrucken, ref aclFormulareDrucken, value); }
        }
        public virtual event EventHandler AclFormulareDruckenChanged
        {
            add { Events.AddHandler(() => AclFormulareDrucken, value); }
            remove { Events.RemoveHandler(() => AclFormulareDrucken, value); }
        }

	    [ColumnMember]
        public virtual bool? AclFormulareBearbeiten
        {
            get { return aclFormulareBearbeiten; }
            set { Set(() => AclFormulareBearbeiten, ref aclFormulareBearbeiten, value); }
        }
        public virtual event EventHandler AclFormulareBearbeitenChanged
        {
            add { Events.AddHandler(() => AclFormulareBearbeiten, value); }
            remove { Events.RemoveHandler(() => AclFormulareBearbeiten, value); }
        }

	    [ColumnMember]
        public virtual bool? AclListenDrucken
        {
            get { return aclListenDrucken; }
            set { Set(() => AclListenDrucken, ref aclListenDrucken, value); }
        }
        public virtual event EventHandler AclListenDruckenChanged
        {
            add { Events.AddHandler(() => AclListenDrucken, value); }
            remove { Events.RemoveHandler(() => AclListenDrucken, value); }
        }

	    [ColumnMember]
        public virtual bool? AclListenBearbeiten
	    {
            get { return aclListenBearbeiten; }
            set { Set(() => AclListenBearbeiten, ref aclListenBearbeiten, value); }
        }
        public virtual event EventHandler AclListenBearbeitenChanged
        {
            add { Events.AddHandler(() => AclListenBearbeiten, value); }
            remove { Events.RemoveHandler(() => AclListenBearbeiten, value); }
        }

	    [ColumnMember]
        public virtual bool? AclStalaErstellen
        {
            get { return aclStalaErstellen; }
            set { Set(() => AclStalaErstellen, ref aclStalaErstellen, value); }
        }
        public virtual event EventHandler AclStalaErstellenChanged
        {
            add { Events.AddHandler(() => AclStalaErstellen, value); }
            remove { Events.RemoveHandler(() => AclStalaErstellen, value); }
        }

	    [ColumnMember]
        public virtual bool? AclLlsVerwalten
        {
            get { return aclLlsVerwalten; }
            set { Set(() => AclLlsVerwalten, ref aclLlsVerwalten, value); }
        }
        public virtual event EventHandler AclLlsVerwaltenChanged
        {
            add { Events.AddHandler(() => AclLlsVerwalten, value); }
            remove { Events.RemoveHandler(() => AclLlsVerwalten, value); }
        }

	    [ColumnMember]
        public virtual bool? AclLlsStammdatenVerwalten
        {
            get { return aclLlsStammdatenVerwalten; }
            set { Set(() => AclLlsStammdatenVerwalten, ref aclLlsStammdatenVerwalten, value); }
        }
        public virtual event EventHandler AclLlsStammdatenVerwaltenChanged
        {
            add { Events.AddHandler(() => AclLlsStammdatenVerwalten, value); }
            remove { Events.RemoveHandler(() => AclLlsStammdatenVerwalten, value); }
        }

	    [ColumnMember]
        public virtual bool? AclSchuleAendern
        {
            get { return aclSchuleAendern; }
            set { Set(() => AclSchuleAendern, ref aclSchuleAendern, value); }
        }
        public virtual event EventHandler AclSchuleAendernChanged
        {
            add { Events.AddHandler(() => AclSchuleAendern, value); }
            remove { Events.RemoveHandler(() => AclSchuleAendern, value); }
        }
		#endregion

        #region Virtual Methods

        /// <summary>
        /// Delegates to PasswordHelper with the stored hash. On a user whose password was never
        /// set, PasswordHash is still null, and the result is whatever IsValidPassword returns for
        /// that.
        /// </summary>
        public virtual bool IsValid(string password)
        {
            return PasswordHelper.IsValidPassword(password, PasswordHash);
        }

        /// <summary>
        /// Creates a new User in the destination transaction's context and copies this user's data
        /// into it. The copy is not returned. The hash and PasswordCrypt go through their own
        /// setters rather than Password, so nothing is rehashed, and IsValid gives the copy the
        /// same answer as the source for any password.
        /// </summary>
        public virtual void CopyTo(ItemContextTransaction<BasisItemContext> txSrc, ItemContextTransaction<BasisItemContext> txDst, Dictionary<Schule, Schule> mappingSchule)
        {
            User userDest = txDst.Context.Create<User>();
            userDest.UserName = UserName;
            userDest.PasswordHash = PasswordHash;
            userDest.PasswordCrypt = PasswordCrypt;
            userDest.DisplayName = DisplayName;
            userDest.UserType = UserType;

            // Schools are translated into the destination through mappingSchule, and a school with
            // no key there is dropped without error. Example: a user linked to A and B, with a
            // mapping that holds only A to A2, ends up linked to A2 alone. For a user with no
            // schools, the dictionary is never read.
            foreach (Schule m in Mandanten)
            {
                if (mappingSchule.ContainsKey(m))
                    userDest.Mandanten.Add(mappingSchule[m]);
            }

            // All twenty flags are copied, null included, so whatever values the new item started
            // with are overwritten. A flag added to the class needs its own line here as well.
            userDest.AclLehrerLesen = AclLehrerLesen;
            userDest.AclLehrerAendern = AclLehrerAendern;
            userDest.AclLehrerErstellen = AclLehrerErstellen;
            userDest.AclLehrerLoeschen = AclLehrerLoeschen;

            userDest.AclSchuelerLesen = AclSchuelerLesen;
            userDest.AclSchuelerAendern = AclSchuelerAendern;
            userDest.AclSchuelerErstellen = AclSchuelerErstellen;
            userDest.AclSchuelerLoeschen = AclSchuelerLoeschen;
            userDest.AclSchuelerEinteilen = AclSchuelerEinteilen;
            userDest.AclSchuelerVersetzen = AclSchuelerVersetzen;
            userDest.AclSchuelerImportieren = AclSchuelerImportieren;
            userDest.AclSchuelerExportieren = AclSchuelerExportieren;

            userDest.AclFormulareBearbeiten = AclFormulareBearbeiten;
            userDest.AclFormulareDrucken = AclFormulareDrucken;
            userDest.AclListenBearbeiten = AclListenBearbeiten;
            userDest.AclListenDrucken = AclListenDrucken;
            userDest.AclStalaErstellen = AclStalaErstellen;

            userDest.AclLlsVerwalten = AclLlsVerwalten;
            userDest.AclLlsStammdatenVerwalten = AclLlsStammdatenVerwalten;
            userDest.AclSchuleAendern = AclSchuleAendern;
        }

        /// <summary>
        /// A null name returns true, meaning no particular permission is asked for. Otherwise the
        /// name gets the Acl prefix and is looked up as a public property on the runtime type, so
        /// "SchuelerLesen" reads AclSchuelerLesen.
        /// </summary>
        public virtual bool GetAcl(string acl)
        {
            if (acl == null)
                return true;

            // Comparing the nullable result with true yields true only for a stored true; false
            // and null both give false. GetProperty matches names case-sensitively, so
            // "schuelerlesen" finds nothing. A name with no matching property makes GetProperty
            // return null, and the GetValue call on it then throws NullReferenceException.
            return (bool?)GetType().GetProperty("Acl" + acl).GetValue(this, null) == true;
        }
        #endregion
	}
}

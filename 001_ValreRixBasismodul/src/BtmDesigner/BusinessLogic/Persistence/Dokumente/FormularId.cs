using System;
using System.Windows;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Eindeutige Identifizierung eines Formulars
    /// </summary>
    public class FormularId
    {
        /// <summary>
        /// Erstellt eine ungültige ID
        /// </summary>
        public FormularId()
        { }

        /// <summary>
        /// Erstellt ID eines Formulars mit einem gegebenen Namen. 
        /// </summary>
        /// <param name="isSystem">
        /// Ein Formular muss entweder ein eingebautes (true), oder ein benutzerdefiniertes (false) sein.
        /// Diese Eigenschaft bestimmt, für welchen Pfad der Name gilt.
        /// </param>
        /// <param name="name">
        /// Eindeutiger Name, relativ zum lokalen Systempfad (ApplicationData\Daten),
        /// oder iForum-Repository-Pfad.
        /// </param>
        public FormularId( Boolean isSystem, string name )
        {
            // When true, FormularStorageService reads and writes the form through the file
            // storage; when false, through the database storage.
            IsSystem = isSystem;
            Name = name;
        }

        /// <summary>
        /// Ein Formular ist entweder ein eingebautes (true), oder ein benutzerdefiniertes (false).
        /// Diese Eigenschaft bestimmt, für welchen Pfad der <code>Name</code> gilt.
        /// </summary>
        public Boolean IsSystem
        {
            get;
            set;
        }

        /// <summary>
        /// Eindeutiger Name, relativ
        /// </summary>
        public String Name
        {
            // FormularStorageService.Load throws NotSupportedException for a null or empty name.
            // Save passes the name on unchecked.
            get;
            set;
        }

    }
}

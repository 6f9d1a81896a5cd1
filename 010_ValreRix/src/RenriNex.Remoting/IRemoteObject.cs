namespace RenriNex.Remoting
{
    using System;

    /// <summary>
    /// Remote-Objekt aus der Sicht des Server-Repositorys
    /// </summary>
    public interface IRemoteObject
    {
        /// <summary>
        /// Remote-Guid, sie wird von dem Repository verwendet um das Objekt zu identifizieren
        /// </summary>
        Guid Guid { get; }

        /// <summary>
        /// Referenz auf das letztendliche Zielobjekt
        /// </summary>
        object Reference { get; }  
        
        /// <summary>
        /// Typisiert auf das letztendliche Zielobjekt
        /// </summary>
        object Object { get; }
    }
}

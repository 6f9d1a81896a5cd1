namespace System.Collections
{
    /// <summary>
    /// Eine Sammlung, die selbst ein neues Element anlegen und aufnehmen kann
    /// </summary>
    public interface IAddNewSupportingCollection
    {
        object AddNew();
    }
}

using System.Linq;


namespace RenriNex.ViewModels
{
    /// <summary>
    /// The core contract for a simple web link document.
    /// </summary>
    public interface ILinkDeclaration
    {
        /// <summary>
        /// The context independent relative url to the linked resource.
        /// </summary>
        string Url { get; }

        /// <summary>
        /// Hint as to whether the link navigation should target a new display surface, distinct
        /// from the current or default display surface.
        /// </summary>
        bool NewTab { get; }
    }
}

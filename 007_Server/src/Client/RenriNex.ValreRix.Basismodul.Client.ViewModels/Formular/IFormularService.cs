/*
 * Returns formular editor window state by window Guid. It raises Guid-keyed events on a state
 * change and on closing.
 */
using System;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
    public interface IFormularService
    {
        event EventHandler<GuidEventArgs> WindowStateChanged;
        event EventHandler<GuidEventArgs> WindowClosed;
        FormularClientEditorWindowState GetWindowState(Guid windowId);
    }
}

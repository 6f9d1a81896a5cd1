/*
 * Declares a UI element model that receives forwarded mouse input and raises DoBringIntoView.
 */
using System;

namespace RenriNex.ViewModels
{
    public interface IUIElementModel
    {
        event EventHandler DoBringIntoView;
        void PerformMouseLeftButtonUp();
        void PerformMouseMove();
        void PerformMouseEnter();
    }
}

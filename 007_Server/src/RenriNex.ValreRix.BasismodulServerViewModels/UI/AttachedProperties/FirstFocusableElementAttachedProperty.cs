/*
 * Searches the visual tree below an element depth first for the first child that is a focusable
 * IInputElement. The start element itself is never checked, and a non-focusable child is searched
 * into. Returns null for a null start or when nothing matches.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace RenriNex.ValreRix.Basismodul
{
    public static class DependencyObjectHelper
    {
        public static IInputElement FindFirstFocusableElement(this DependencyObject obj)
        {
            if (obj == null)
                return null;

            IInputElement result = null;

            Int32 childrenCount = VisualTreeHelper.GetChildrenCount(obj);

            // The loop ends as soon as a result is found. For children A (not focusable) and B
            // (focusable), A's subtree is searched first, and B is returned only if that search
            // finds nothing.
            for (Int32 i = 0; i < childrenCount && result == null; i++)
            {
                DependencyObject childItem = VisualTreeHelper.GetChild(obj, i);

                IInputElement inputElement = childItem as IInputElement;

                if (inputElement != null && inputElement.Focusable)
                {
                    result = inputElement;
                }
                else
                {
                    result = FindFirstFocusableElement(childItem);
                }
            }

            return result;
        }
    }
}

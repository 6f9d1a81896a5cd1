/*
 * Extends the DevExpress grid TableView with three bindable page-margin properties: a margin, a
 * text and a visibility. The class only stores these values for bindings and styles and has no
 * behaviour of its own.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using DevExpress.Xpf.Core;
using DevExpress.Utils;

namespace RenriNex.ValreRix.Basismodul
{
    public class ExtTableView : TableView
    {
        /// <summary>
        /// No metadata is given, so the defaults are a zero Thickness, a null text and
        /// Visibility.Visible.
        /// </summary>
        public static readonly DependencyProperty PageMarginProperty = DependencyProperty.Register("PageMargin", typeof(Thickness), typeof(ExtTableView));
        public Thickness PageMargin { get { return (Thickness)GetValue(PageMarginProperty); } set { SetValue(PageMarginProperty, value); } }
        public static readonly DependencyProperty PageMarginTextProperty = DependencyProperty.Register("PageMarginText", typeof(string), typeof(ExtTableView));
        public string PageMarginText { get { return (string)GetValue(PageMarginTextProperty); } set { SetValue(PageMarginTextProperty, value); } }
        public static readonly DependencyProperty PageMarginVisibilityProperty = DependencyProperty.Register("PageMarginVisibility", typeof(Visibility), typeof(ExtTableView));
        public Visibility PageMarginVisibility { get { return (Visibility)GetValue(PageMarginVisibilityProperty); } set { SetValue(PageMarginVisibilityProperty, value); } }
    }
}

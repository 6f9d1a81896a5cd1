/*
 * Code-behind for a WPF user control that keeps the supplied BasisItemContext and builds its
 * XAML-defined content.
 */
using RenriNex.ViewModels;
using System.Windows.Controls;
using System.Collections.Generic;

namespace RenriNex.ValreRix.Basismodul
{
    public partial class LehrersGridControl : UserControl
    {
        private readonly BasisItemContext context;

        public LehrersGridControl(BasisItemContext context, IEnumerable<LehrerBewegung> lehrerBewegungen)
        {
            this.context = context;
            InitializeComponent();
        }
    }
}

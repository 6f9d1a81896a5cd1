/*
 * Turns on Windows Forms visual styles before WPF startup, so Forms controls shown by this WPF
 * application draw with the themed look.
 */
using System.Windows;

namespace ValreRix.Desktop
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e) 
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            base.OnStartup(e);
        }
    }
}

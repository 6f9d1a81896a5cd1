using System.Windows;
using System.Windows.Controls;

namespace ValreRix.FormularEditor
{
    /// <summary>
    /// Hinweis während einer Anfrage an den Server (WebHelper schließt ihn, sobald die Antwort da ist).
    /// </summary>
    public class WaitDialog : Window
    {
        public WaitDialog()
        {
            Title = "ValreRix Word";
            Content = new TextBlock { Text = "Bitte warten ...", Margin = new Thickness(30, 20, 30, 20) };
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStyle = WindowStyle.ToolWindow;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;

            // WPF macht das erste Fenster der Anwendung zu ihrem MainWindow: der Hinweis soll es nicht sein
            if (Application.Current?.MainWindow == this)
            {
                Application.Current.MainWindow = null;
            }
        }
    }
}

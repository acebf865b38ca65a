/*
 * Builds the main window from its XAML and then calls Loaded on its data context. That data
 * context must implement ILoaded, or the call fails on a null reference.
 */
using System.Windows;

namespace Diplom
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            (this.DataContext as Interfaces.ILoaded).Loaded();
        }
    }
}

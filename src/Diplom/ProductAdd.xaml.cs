/*
 * Product-entry dialog that gives the ProductsViewModel in its DataContext its own Close method,
 * so the view model can close the dialog after saving.
 */
using System.Windows;
using System.Windows.Controls;

namespace Diplom
{
    /// <summary>
    /// Логика взаимодействия для ProductAdd.xaml
    /// </summary>
    public partial class ProductAdd : Window
    {
        public ProductAdd()
        {
            InitializeComponent();
            (this.DataContext as ViewModels.ProductsViewModel).Close = Close;
        }
    }
}

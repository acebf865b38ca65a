/*
 * One line item of an order: its ids, quantity and the Product it refers to. Each setter raises
 * PropertyChanged under the property's own name through CallerMemberName.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Policy;

namespace Diplom.Models
{
    public class OrderContent : INotifyPropertyChanged
    {
        private int _id;
        private int _productID;
        private int _orderID;
        private int _quantity;
        private string _productName;
        private Product _product;
        public int ID
        {
            get => _id;
            set
            {
                _id = value;
                NotifyPropertyChanged();
            }
        }
        public int ProductID
        {
            get => _productID;
            set
            {
                _productID = value;
                NotifyPropertyChanged();
            }
        }
        public Product Product
        {
            get => _product;
            set
            {
                _product = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Reads through Product, so Product must be non-null whenever this is read. That includes
        /// Newtonsoft.Json serialization, which the orders view model performs for comparison and
        /// export.
        /// </summary>
        public string ProductName
        {
            get => Product.Name;
            set
            {
                _productName = value;
                NotifyPropertyChanged();
            }
        }
        public int OrderID
        {
            get => _orderID;
            set
            {
                _orderID = value;
                NotifyPropertyChanged();
            }
        }
        public int Quantity
        {
            get => _quantity;
            set
            {
                _quantity = value;
                NotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Unlike Order, raising a change here starts no server call.
        /// </summary>
        private void NotifyPropertyChanged
            ([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        }
    }
}

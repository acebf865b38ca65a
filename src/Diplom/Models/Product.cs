/*
 * Holds a product's ID, name, price, available quantity and image for data binding. Each setter
 * stores its value and then raises PropertyChanged with the property's own name. Bound views then
 * reread that property. Nothing is checked on the way in, so negative prices or quantities and
 * null names or images are stored as given.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Diplom.Models
{
    public class Product : INotifyPropertyChanged
    {
        private int _id;
        private string _name;
        /// <summary>
        /// The price is a whole number, so a fractional amount cannot be held here.
        /// </summary>
        private int _price;
        private int _quantityAvailable;
        private string _image;
        public int ID
        {
            get => _id;
            set
            {
                _id = value;
                NotifyPropertyChanged();
            }
        }
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                NotifyPropertyChanged();
            }
        }
        public int Price
        {
            get => _price;
            set
            {
                _price = value;
                NotifyPropertyChanged();
            }
        }
        public int QuantityAvailable
        {
            get => _quantityAvailable;
            set
            {
                _quantityAvailable = value;
                NotifyPropertyChanged();
            }
        }
        public string Image
        {
            get => _image;
            set
            {
                _image = value;
                NotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the setter's name, so setting Price reports "Price". No
        /// equality check is made, so assigning the same value still notifies.
        /// </summary>
        private void NotifyPropertyChanged
            ([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * View model behind the product-entry dialog. AddImage loads a picked file into Image. AddProduct
 * re-encodes that image as base64 JPEG, builds a new Product from Name, Price, QuantityAvailable
 * and the image, and posts it to ApiUrl + "Products". It calls Close when the server's reply
 * deserializes to a product. Close is supplied by the ProductAdd window, and Loaded does nothing
 * here.
 */
using Diplom.Commands;
using Diplom.Interfaces;
using Diplom.Models;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Text;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Diplom.ViewModels
{
    public class ProductsViewModel : INotifyPropertyChanged, ILoaded
    {
        public event PropertyChangedEventHandler PropertyChanged; 
        private DelegateCommand _addImage;
        /// <summary>
        /// Set by the window and invoked with ?., so the view model still works without a window
        /// attached.
        /// </summary>
        public Action Close { get; set; }
        public DelegateCommand AddImage
        {
            get
            {
                return _addImage ?? (_addImage = new DelegateCommand(obj =>
                {
                    System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                    openFileDialog.InitialDirectory = @"c:\";
                    // The first filter entry, *.jpg, is selected by default; All Files lets other
                    // formats through, which BitmapImage decodes if it can.
                    openFileDialog.Filter = "Image files (*.jpg)|*.jpg|All Files (*.*)|*.*";
                    openFileDialog.RestoreDirectory = true;
                    if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        string selectedFileName = openFileDialog.FileName;
                        var image = new BitmapImage();
                        image.BeginInit();
                        image.UriSource = new Uri(selectedFileName);
                        image.EndInit();
                        // Image only changes on OK; cancelling keeps the previous picture.
                        Image = image;
                    }

                }));
            }
        }

        private DelegateCommand _addProduct;
        public DelegateCommand AddProduct
        {
            get
            {
                // Nothing is sent until an image is chosen. Name may still be null, and Price and
                // QuantityAvailable default to 0. The new product is sent with ID 0, and the
                // dialog stays open when the insert returns null.
                return _addProduct ?? (_addProduct = new DelegateCommand(async obj =>
                {
                    if(Image != null) {
                        if (await ProductInsert(new Product { Name = Name, Price = Price, QuantityAvailable = QuantityAvailable, Image = ImageToBase64(Image), ID = 0 }) != null)
                        { Close?.Invoke(); }
                    }
                }));
            }
        }

        private BitmapImage _image;
        private string _name;
        private int _price;
        private int _quantityAvailable;

        public BitmapImage Image
        {
            get { return _image; }
            set
            { _image = value;
                NotifyPropertyChanged(nameof(Image));
            }
        }
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyPropertyChanged(nameof(Name));
            }
        }
        public int Price
        {
            get { return _price; }
            set
            {
                _price = value;
                NotifyPropertyChanged(nameof(Price));
            }
        }
        public int QuantityAvailable
        {
            get { return _quantityAvailable; }
            set
            {
                _quantityAvailable = value;
                NotifyPropertyChanged(nameof(QuantityAvailable));
            }
        }
        /// <summary>
        /// Required by ILoaded; this view model has nothing to load.
        /// </summary>
        public void Loaded() {  }
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns null for any failure, since network errors, a non-success status
        /// (EnsureSuccessStatusCode throws) and unreadable JSON are all caught.
        /// </summary>
        public static async Task<Product> ProductInsert(Product product)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    var uri = $"{System.Configuration.ConfigurationManager.AppSettings["ApiUrl"]}Products";
                    var json = JsonConvert.SerializeObject(product);
                    var stringContent = new StringContent(json, Encoding.UTF8, "application/json");
                    using (var response = await httpClient.PostAsync(uri, stringContent))
                    {
                        var apiResponse = await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<Product>(apiResponse);
                    }
                }
            }
            catch { return null; }
        }

        /// <summary>
        /// Re-encodes as JPEG whatever format was loaded. Base64 grows the data by 4/3, so a
        /// 30,000-byte JPEG becomes a 40,000-character string.
        /// </summary>
        public string ImageToBase64(BitmapImage imageIn)
        {

            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(imageIn));
            using (var ms = new MemoryStream())
            {
                encoder.Save(ms);

                return Convert.ToBase64String(ms.ToArray());
            }
        }
    }
}

/*
 * View model for the order list. Loaded starts a poll that fetches ApiUrl + "Orders" every five
 * seconds and replaces Orders only when the fetched JSON differs from the current one. AddProduct
 * opens the ProductAdd dialog modally. ExcelExport writes the current orders, one JSON line each,
 * into a .csv file in a folder the user picks.
 */
using Diplom.Commands;
using Diplom.Interfaces;
using Diplom.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;

namespace Diplom.ViewModels
{
    public class OrdersViewModel : INotifyPropertyChanged, ILoaded
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private ObservableCollection<Order> _orders;
        private Order _selectedOrder;
        private DelegateCommand _addProduct;
        public DelegateCommand AddProduct
        {
            get
            {
                // Created on first access and reused afterwards; ShowDialog blocks until the
                // dialog closes.
                return _addProduct ?? (_addProduct = new DelegateCommand(obj =>
                {

                    ProductAdd window = new ProductAdd();
                    window.ShowDialog();

                }));
            }
        }

        private DelegateCommand _excelExport;
        public DelegateCommand ExcelExport
        {
            get
            {
                return _excelExport ?? (_excelExport = new DelegateCommand(obj =>
                {
                     Export(this);

                }));
            }
        }
        public Order SelectedOrder
        {
            get { return _selectedOrder; }
            set
            {
                _selectedOrder = value;
                NotifyPropertyChanged(nameof(SelectedOrder));
            }
        }
        public ObservableCollection<Order> Orders
        {
            get { return _orders; }
            set
            {
               _orders = value;
                NotifyPropertyChanged(nameof(Orders));
            }
        }
        
        /// <summary>
        /// Starts with an empty collection, so export and the poll's comparison work before the
        /// first fetch.
        /// </summary>
        public OrdersViewModel() => _orders = new ObservableCollection<Order>();
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public void Loaded()
        {
           
            // Thread takes a void delegate, so this async lambda is async void. The thread itself
            // ends at the first pending await, and the endless loop then continues on thread-pool
            // threads with no way to stop it.
            Thread thread = new Thread(async ()=>
            {
                while (true)
                {
                    try
                    {
                        var result=await GetOrders();
                        // Comparing the serialized text avoids reassigning Orders, and so raising
                        // PropertyChanged, when a fetch returns the same data.
                        if(JsonConvert.SerializeObject(result) != JsonConvert.SerializeObject(Orders))
                        { Orders = result; }
                    }
                    catch (HttpRequestException) { }
                    catch (TaskCanceledException) { }
                    
                    // Failed requests and timeouts are caught above, so the loop just waits 5000
                    // ms and tries again.
                    await Task.Delay(5000);
                }
            });
            thread.Start();
        }
        /// <summary>
        /// For a non-success status code, EnsureSuccessStatusCode throws HttpRequestException,
        /// which the polling loop swallows.
        /// </summary>
        private static async Task<ObservableCollection<Order>> GetOrders()
        {
            var httpClient = new HttpClient();
            string url = System.Configuration.ConfigurationManager.AppSettings["ApiUrl"] + "Orders";
            HttpResponseMessage response = await httpClient.GetAsync(url);
            var apiResponse = await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<ObservableCollection<Order>>(apiResponse);
        }


        /// <summary>
        /// Sets Image to null on the Product objects held in Orders itself, since the list holds
        /// the same references and not copies. The exported lines therefore carry no image data,
        /// and those objects keep Image null afterwards. Every order needs non-null OrderContents,
        /// and each item needs a Product.
        /// </summary>
        public static void Export(OrdersViewModel ordersViewModel)
        {
            List<Order> orders = new List<Order>();   
           foreach(var order in ordersViewModel.Orders)
           {
                foreach (var content in order.OrderContents)
                {
                    content.Product.Image = null;
                     
                }
                orders.Add(order);
            } 
            var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog
            {
                RootFolder = Environment.SpecialFolder.MyComputer,
                Description = "Куда сохранить?"
            };
            var result = folderBrowserDialog.ShowDialog();
            // None and Cancel write nothing; any other result, such as OK, writes the file.
            switch (result)
            {

                case System.Windows.Forms.DialogResult.None:
                    break;
                case System.Windows.Forms.DialogResult.Cancel:
                    break;
                default:
                    // hh is the 12-hour clock without AM/PM, so 03:15:09 and 15:15:09 both give
                    // "... 03_15_09.csv". FileMode.Create overwrites an existing file of that
                    // name.
                    using (var fs = new FileStream($"{folderBrowserDialog.SelectedPath}\\{DateTime.Now:dd-MM-yyyy hh_mm_ss}.csv", FileMode.Create))
                    {
                        using (var writer = new StreamWriter(fs, Encoding.UTF8))
                        {
                            // Despite the .csv extension, each line is one order's JSON, and
                            // Encoding.UTF8 writes a byte-order mark first.
                            orders.Select(x => JsonConvert.SerializeObject(x)).ToList().ForEach(orderLine => {
                                writer.Write(orderLine + writer.NewLine);
                            });
                        }
                    }

                    break;
            }


        }
    }
}

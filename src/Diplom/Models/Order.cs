/*
 * Order model that raises change notifications and keeps its status in two synced forms. StatusID
 * is the int that JSON carries, and Status is the enum marked JsonIgnore. Only a change raised
 * under the name "Status" sends the whole order to the API, as an HTTP PUT to ApiUrl +
 * "Orders/{ID}". Deserializing an order sets StatusID, which notifies "StatusID", so loading
 * orders sends nothing; assigning Status does send.
 */
using Diplom.Commands;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using JsonIgnore = Newtonsoft.Json.JsonIgnoreAttribute;

namespace Diplom.Models
{
    /// <summary>
    /// Numbering starts at 1, so the values run from Created = 1 to Completed = 5 and match
    /// StatusID.
    /// </summary>
    public enum Status { Created = 1, Confirmed, InProgress, Ready, Completed }
    public class Order : INotifyPropertyChanged
    {
        /// <summary>
        /// Goes through StatusID, which notifies only "StatusID", so a new order starts as Created
        /// without a PUT.
        /// </summary>
        public Order()
        {
            StatusID = (int)Status.Created;
        }
        public int ID
        {
            get => _id;
            set
            {
                _id = value;
                NotifyPropertyChanged();
            }
        }
        public int ClientID
        {
            get => _clientID;
            set
            {
                _clientID = value;
                NotifyPropertyChanged();
            }
        }
        public Client Client
        {
            get => _client;
            set
            {
                _client = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Computed from Client on every read, so Client must be set first; Surname "A" and Name
        /// "B" give "A B " with a trailing space.
        /// </summary>
        [JsonIgnore]
        public string FIO
        {
            get => $"{Client.Surname} {Client.Name} ";
            set
            {
                _fio = value;
                NotifyPropertyChanged();
            }
        }
        public ObservableCollection<OrderContent> OrderContents
        {
            get => _orderContents;
            set
            {
                _orderContents = value;
                NotifyPropertyChanged();
            }
        }
        
        public int EmployeeID
        {
            get => _employeeID;
            set
            {
                _employeeID = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Also sets the enum field directly, without notifying "Status". The cast does not check
        /// range, so 0 or 6 gives an unnamed Status value.
        /// </summary>
        public int StatusID
        {
            get => _statusID;
            set
            {
                _statusID = value;
                _status = (Status)value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Example: setting Ready when StatusID is 1 stores Ready and sees 1 ≠ 4, so it sets
        /// StatusID to 4 (notifying "StatusID"). It then notifies "Status", which starts the PUT.
        /// </summary>
        [JsonIgnore]
        public Status Status
        {
            get => _status;
            set
            {
                _status = value;
                if (StatusID != (int)_status) { StatusID = (int)value; }
                
                NotifyPropertyChanged();

            }
        }
        public DateTime Date
        {
            get => _date;
            set
            {
                _date = value;
                NotifyPropertyChanged();
            }
        }
        public decimal Total
        {
            get => _total;
            set
            {
                _total = value;
                NotifyPropertyChanged();
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Because this is async void, the setter returns right after the event is raised while the
        /// PUT runs on; the order it returns is discarded.
        /// </summary>
        private async void NotifyPropertyChanged
            ([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (propertyName == "Status")
            {
                await OrderUpdate(this);
            }
            
        }
        /// <summary>
        /// Creates an HttpClient per call and serializes the order without FIO and Status, so the
        /// status travels as StatusID. The status code is not checked, and any exception yields
        /// null.
        /// </summary>
        private async Task<Order> OrderUpdate(Order order)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    var uri = $"{System.Configuration.ConfigurationManager.AppSettings["ApiUrl"]}Orders/{order.ID}";
                    var json = Newtonsoft.Json.JsonConvert.SerializeObject(order);
                    var stringContent = new StringContent(json, Encoding.UTF8, "application/json");
                    using (var response = await httpClient.PutAsync(uri, stringContent))
                    {
                        var apiResponse = await response.Content.ReadAsStringAsync();
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<Order>(apiResponse);
                    }
                }
            }
            catch { return null; }
        }


        private int _id;
        private int _clientID;
        private int _employeeID;
        private int _statusID;
        private Status _status;
        private DateTime _date;
        private decimal _total;
        private string _fio;
        private Client _client;
        private ObservableCollection<OrderContent> _orderContents;
    }
}

/*
 * Holds a client's name and surname for data binding. Each setter stores the value and raises
 * PropertyChanged with the property's name, so bound views refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Diplom.Models
{
    public class Client : INotifyPropertyChanged
    {
        private string _name;
        private string _surname;
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                NotifyPropertyChanged();
            }
        }
        public string Surname
        {
            get => _surname;
            set
            {
                _surname = value;
                NotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling setter's name, so setting Name reports "Name". The
        /// event is raised even when the new value equals the old one.
        /// </summary>
        private void NotifyPropertyChanged
            ([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

using System.ComponentModel;

namespace ComanderoMovil.ViewModels
{
    /// <summary>
    /// Change notification shared by the view models, and the busy flag their pages show.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        bool isBusy;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void OnPropertyChanged(string propertyName)
        {
            NotifyPropertyChanged(propertyName);
        }
    }
}

// Stand-in for the host program's dnView library.
using System.ComponentModel;

namespace dnView.ViewModels
{
    /// <summary>
    /// The progress that the window's status bar shows while IsBusy is true.
    /// </summary>
    public class ProgressState : INotifyPropertyChanged
    {
        private int _maximumValue;
        private int _currentValue;
        private bool _isBusy;

        public event PropertyChangedEventHandler PropertyChanged;

        public int MaximumValue
        {
            get => _maximumValue;
            set
            {
                _maximumValue = value;
                OnPropertyChanged(nameof(MaximumValue));
            }
        }

        public int CurrentValue
        {
            get => _currentValue;
            set
            {
                _currentValue = value;
                OnPropertyChanged(nameof(CurrentValue));
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

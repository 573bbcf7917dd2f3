// Stand-in for the host program's dnView library.
using System.ComponentModel;
using dnViewBase.Interfaces;

namespace dnView.ViewModels
{
    /// <summary>
    /// The base of a view model that a WindowView shows: its window settings, content, dialogs
    /// and progress.
    /// </summary>
    public abstract class BaseViewModel : IViewModel, INotifyPropertyChanged
    {
        private object _contentView;

        protected BaseViewModel()
        {
            Window = new WindowOptions();
            Dialog = new DialogPresenter(this);
            Progress = new ProgressState();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public WindowOptions Window { get; }

        public bool IsDialog { get; set; }

        /// <summary>
        /// The view that the window shows as its content.
        /// </summary>
        public object ContentView
        {
            get => _contentView;
            set
            {
                _contentView = value;
                OnPropertyChanged(nameof(ContentView));
            }
        }

        /// <summary>
        /// The answer to the last Dialog.Question: true for Yes.
        /// </summary>
        public bool? DialogResult { get; set; }

        public DialogPresenter Dialog { get; }

        public ProgressState Progress { get; }

        public abstract void Init(object parameter);

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

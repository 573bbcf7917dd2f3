// Stand-in for the host program's dnView library.
using System.Windows;

namespace dnView.ViewModels
{
    /// <summary>
    /// Shows modal message boxes over the top window of the ViewStack.
    /// </summary>
    public class DialogPresenter
    {
        private readonly BaseViewModel _viewModel;
        private string _question;
        private string _message;

        public DialogPresenter(BaseViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        /// <summary>
        /// Setting it asks a Yes/No question. When the setter returns, the view model's
        /// DialogResult holds the answer.
        /// </summary>
        public string Question
        {
            get => _question;
            set
            {
                _question = value;
                _viewModel.DialogResult = Show(value, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
            }
        }

        /// <summary>
        /// Setting it shows a message.
        /// </summary>
        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                Show(value, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private static MessageBoxResult Show(string text, MessageBoxButton button, MessageBoxImage image)
        {
            var owner = ViewStack.Top;
            if (owner == null)
            {
                return MessageBox.Show(text, string.Empty, button, image);
            }
            return MessageBox.Show(owner, text, owner.Title, button, image);
        }
    }
}

// Stand-in for the host program's dnView library.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using dnView.ViewModels;

namespace dnView.Views
{
    /// <summary>
    /// A window that shows its view model's ContentView and, when the view model asks for it, a
    /// status bar with the view model's Progress.
    /// </summary>
    public class WindowView : Window
    {
        private readonly StatusBar _statusBar;
        private readonly ContentControl _content;

        public WindowView()
        {
            var progressBar = new ProgressBar { Width = 200, Height = 16 };
            progressBar.SetBinding(ProgressBar.MaximumProperty, "Progress.MaximumValue");
            progressBar.SetBinding(ProgressBar.ValueProperty, new Binding("Progress.CurrentValue") { Mode = BindingMode.OneWay });
            progressBar.SetBinding(VisibilityProperty, new Binding("Progress.IsBusy") { Converter = new BooleanToVisibilityConverter() });
            _statusBar = new StatusBar { Visibility = Visibility.Collapsed };
            _statusBar.Items.Add(progressBar);
            DockPanel.SetDock(_statusBar, Dock.Bottom);

            _content = new ContentControl();
            var panel = new DockPanel();
            panel.Children.Add(_statusBar);
            panel.Children.Add(_content);
            Content = panel;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The view model's Init sets the window settings, the content and its commands after
            // the DataContext, so they are read and bound when the window is shown.
            base.OnSourceInitialized(e);
            _content.SetBinding(ContentProperty, "ContentView");
            if (DataContext is BaseViewModel viewModel)
            {
                Title = viewModel.Window.Title;
                _statusBar.Visibility = viewModel.Window.IsStatusBarVisible ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}

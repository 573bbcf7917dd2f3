/*
 * Code-behind for the result list. It keeps the newest entry visible by scrolling to each added
 * item, and it opens a file when a text block showing an existing file path is double-clicked.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Input;

namespace RatingUpdaterWpf
{
    /// <summary>
    /// Interaction logic for RatingUpdateView.xaml
    /// </summary>
    public partial class RatingUpdateView : UserControl
    {
        public RatingUpdateView()
        {
            InitializeComponent();
            ((INotifyCollectionChanged)this.ListBox.Items).CollectionChanged += RatingUpdateView_CollectionChanged;
        }

        private void RatingUpdateView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                ListBox.ScrollIntoView(e.NewItems[0]);
            }
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                var elem = (TextBlock)sender;
                // Text that isn't an existing file path is ignored. A path is opened with the
                // program the shell associates with it.
                if (System.IO.File.Exists(elem.Text))
                {
                    System.Diagnostics.Process.Start(elem.Text);
                }
            }
        }
    }
}

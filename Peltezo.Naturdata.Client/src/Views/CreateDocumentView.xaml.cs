/*
 * A window for creating a document, bound to a DocumentCreateViewModel through SetContext and
 * shown through the IView interface. It shows a placeholder in place of the file name box while
 * the name is empty. Focusing the placeholder swaps in the real text box. Leaving the box while it
 * is still empty brings the placeholder back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.ViewModels;

namespace Peltezo.Naturdata.Client.Views
{
    /// <summary>
    /// Interaction logic for CreateDocumentView.xaml
    /// </summary>
    public partial class CreateDocumentView : Window, IView<DocumentCreateViewModel>
    {
        public CreateDocumentView()
        {
            InitializeComponent();
            // Keyboard focus is requested on Loaded, once the window and its controls exist.
            Loaded += (sender, e) => Keyboard.Focus(FileNameTextBox);
            ToggleFileNameTextBox();
        }

        public void SetContext(DocumentCreateViewModel viewModel)
        {
            DataContext = viewModel;
            // Checked again after binding, because the view model may already supply a file name.
            // A nonempty name leaves visibility as it is.
            ToggleFileNameTextBox();
        }

        void IView<DocumentCreateViewModel>.Show()
        {
            this.Show();
        }

        bool? IView<DocumentCreateViewModel>.ShowDialog()
        {
            return this.ShowDialog();
        }

        private void FileNamePlaceHolder_GotFocus(object sender, RoutedEventArgs e)
        {
            // The margin is zeroed before hiding, so the placeholder no longer offsets the layout.
            FileNamePlaceHolder.Margin = new Thickness(0, 0, 0, 0);
            FileNamePlaceHolder.Visibility = Visibility.Hidden;
            FileNameTextBox.Visibility = Visibility.Visible;
            FileNameTextBox.Focus();
        }

        private void FileNameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ToggleFileNameTextBox();
        }

        private void ToggleFileNameTextBox()
        {
            // Only the empty case is handled here. Showing the text box again is done by
            // FileNamePlaceHolder_GotFocus.
            if (string.IsNullOrEmpty(FileNameTextBox.Text))
            {
                FileNameTextBox.Visibility = Visibility.Hidden;
                FileNamePlaceHolder.Visibility = Visibility.Visible;
            }
        }

    }
}

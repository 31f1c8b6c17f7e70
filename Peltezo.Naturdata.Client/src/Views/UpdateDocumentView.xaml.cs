/*
 * Window for updating a document that binds to its view model through SetContext and puts keyboard
 * focus in the file name box once loaded.
 */
using System.Windows;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Client.Infrastructure;
using System.Windows.Input;

namespace Peltezo.Naturdata.Client.Views
{
    /// <summary>
    /// Interaction logic for UpdateDocumentView.xaml
    /// </summary>
    public partial class UpdateDocumentView : Window, IView<DocumentUpdateViewModel>
    {
        public UpdateDocumentView()
        {
            InitializeComponent();

            Loaded += (sender, e) => Keyboard.Focus(FileNameTextBox);
        }

        #region IView<DocumentUpdateViewModel> Members
        /// <summary>
        /// Only sets DataContext; the view keeps no reference of its own.
        /// </summary>
        public void SetContext(DocumentUpdateViewModel viewModel)
        {
            DataContext = viewModel;
        }
        #endregion
    }
}

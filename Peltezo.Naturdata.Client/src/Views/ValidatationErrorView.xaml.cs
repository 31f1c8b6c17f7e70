/*
 * Dialog that shows the sub-activity name, field name and message for a validation error, filled
 * from its constructor arguments, and closes on a button click.
 */
using System.Windows;

namespace Peltezo.Naturdata.Client.Views
{
    /// <summary>
    /// Interaction logic for ValidatationErrorView.xaml
    /// </summary>
    public partial class ValidatationErrorView 
    {
        public ValidatationErrorView(
            string subActivityName,
            string fieldName,
            string errorMessage)
        {
            InitializeComponent();
            txtSubActivityName.Text = subActivityName;
            txtFieldName.Text = fieldName;
            txtErrorMessage.Text = errorMessage;
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

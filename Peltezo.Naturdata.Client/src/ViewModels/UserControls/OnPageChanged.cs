/*
 * Event handler signature taking the sender and a PageChangeEventArgs.
 */
namespace Peltezo.Naturdata.Client.ViewModels.UserControls
{
    public delegate void OnPageChanged(object sender, PageChangeEventArgs e);
}

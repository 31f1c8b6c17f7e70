/*
 * Contract for displaying an error window, given a title and message text.
 */
namespace Peltezo.Naturdata.Infrastructure
{
    public interface IErrorHandler
    {
        void ShowErrorWindow(string title, string errorMessage);
    }
}

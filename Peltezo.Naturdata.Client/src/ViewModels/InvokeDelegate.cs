/*
 * A delegate with no parameters and no return value.
 */
namespace Peltezo.Naturdata.Client.ViewModels
{
    public delegate void InvokeDelegate();
}

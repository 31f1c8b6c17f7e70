/*
 * Species area kinds: None is zero, then Main and Sub.
 */
namespace Peltezo.Naturdata.Client.ViewModels
{
    public enum SpeciesArea
    {
        None = 0,
        Main,
        Sub,
    }
}

/*
 * Ways to render a code registration; Dropdown is the zero default.
 */
namespace Peltezo.Naturdata.Domain
{
    public enum KodeRegRenderType
    {
        Dropdown = 0,
        RadioButton = 1,
        Checkbox = 2
    }
}

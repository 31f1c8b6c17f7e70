/*
 * Five render styles. Dropdown is zero, so it is the default.
 */
namespace Peltezo.Naturdata.Client.ViewModels
{
    public enum UIKodeRegRenderType
    {
        Dropdown = 0,
        RadioButton,
        RadioButtonMulti,
        CheckboxList,
        Checkbox,
    }
}

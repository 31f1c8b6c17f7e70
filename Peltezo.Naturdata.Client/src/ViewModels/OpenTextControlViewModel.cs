/*
 * A subclass of the text control whose copies are created as this same type, so clones keep the
 * open-text kind.
 */
namespace Peltezo.Naturdata.Client.ViewModels
{
    public class OpenTextControlViewModel:OneTxtControlViewModel
    {
        public override RegControlViewModelBase CreateCopyWithoutValue()
        {
            var result = new OpenTextControlViewModel
            {
                Value = string.Empty
            };

            ApplyCommonValues(result);
            return result;
        }
    }
}

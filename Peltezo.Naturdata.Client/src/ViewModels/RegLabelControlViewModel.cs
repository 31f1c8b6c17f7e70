/*
 * Shows a field's Name as a plain label with HTML tags stripped; it holds no value, so there is
 * nothing to reset.
 */
namespace Peltezo.Naturdata.Client.ViewModels
{
    public class RegLabelControlViewModel : RegControlViewModelBase
    {
        private string _displayName;
        public string DisplayName
        {
            get
            {
                // Derived from Name on first read and cached; a blank or null value, even one set
                // from outside, is derived again on the next read.
                if (string.IsNullOrWhiteSpace(_displayName))
                {
                    _displayName = Helpers.HtmlRemoval.StripTagsRegexCompiled(Name);
                }
                return _displayName;
            }
            set { _displayName = value; }
        }
        public override RegControlViewModelBase CreateCopyWithoutValue()
        {
            // Only Name is copied, so the copy derives its own DisplayName.
            var copy = new RegLabelControlViewModel
                {
                    Name = Name,
                };

            ApplyCommonValues(copy);

            return copy;
        }

        public override void ResetValues()
        {
        }
    }
}

/*
 * Row model for one inventor in the lists built by AdminInventorPreCreateViewModel. It uses
 * Prism's NotificationObject to announce changes to its names, alias, other-authority text and
 * indication flag.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels.Inventor
{
    public class InventorItemViewModel : NotificationObject
    {
        private string _firstName;
        private string _lastName;
        private string _alias;
        private string _otherAuthorities;
        private bool _isIndicated;

        /// <summary>
        /// Plain auto-properties: setting Id, PersonId or AuthorityId raises no change
        /// notification.
        /// </summary>
        public int Id { get; set; }

        public int PersonId { get; set; }

        public int AuthorityId { get; set; }

        /// <summary>
        /// Joins the two names with one space, so a null first name gives " Berg"; it is computed
        /// on each read, which is why both name setters also raise it.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return string.Format("{0} {1}", _firstName, _lastName);
            }
        }

        public string FirstName
        {
            get
            {
                return _firstName;
            }

            set
            {
                if (value == _firstName)
                    return;
                _firstName = value;
                RaisePropertyChanged(() => FirstName);
                RaisePropertyChanged(() => DisplayName);
            }
        }

        public string LastName
        {
            get
            {
                return _lastName;
            }

            set
            {
                if (value == _lastName)
                    return;
                _lastName = value;
                RaisePropertyChanged(() => LastName);
                RaisePropertyChanged(() => DisplayName);
            }
        }

        public string Alias
        {
            get
            {
                return _alias;
            }

            set
            {
                if (value == _alias)
                    return;
                _alias = value;
                RaisePropertyChanged(() => Alias);
            }
        }

        public string OtherAuthorities
        {
            get
            {
                return _otherAuthorities;
            }

            set
            {
                if (value == _otherAuthorities)
                    return;
                _otherAuthorities = value;
                RaisePropertyChanged(() => OtherAuthorities);
            }
        }

        /// <summary>
        /// The owner list sets it for exact name matches, while in the other list it marks the item
        /// that NextCommand passes on. A change in the other list triggers the handler that
        /// re-raises CanNext.
        /// </summary>
        public bool IsIndicated
        {
            get
            {
                return _isIndicated;
            }

            set
            {
                // A repeated value returns early, so it raises no notification and no CanNext
                // update.
                if (value == _isIndicated)
                    return;
                _isIndicated = value;
                RaisePropertyChanged(() => IsIndicated);
            }
        }
    }
}

/*
 * Holds one species entry for display, combining its name with an optional registration type name
 * into DisplayName. Only TemporaryIncompleted and DisplayName raise change notifications, and each
 * does so only when the underlying value actually changes.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class SpeciesView : NotificationObject
    {
        public int Identifier { get; set; }

        public int RegIdentifier { get; set; }

        public int? RegtypeCode { get; set; }

        public string Name { get; set; }

        private bool _temporaryIncompleted;
        public bool TemporaryIncompleted
        {
            get
            {
                return _temporaryIncompleted;
            }
            set
            {
                // Returning early on an equal value avoids sending a change notification when
                // nothing changed.
                if (value == _temporaryIncompleted)
                    return;

                _temporaryIncompleted = value;
                RaisePropertyChanged(() => TemporaryIncompleted);
            }
        }

        private string _regtypeName;
        public string RegtypeName
        {
            get { return _regtypeName; }
            set
            {
                if (_regtypeName == value)
                    return;

                _regtypeName = value;
                // The notification is raised for DisplayName rather than RegtypeName because the
                // shown text is built from this value.
                RaisePropertyChanged(() => DisplayName);
            }
        }

        public string DisplayName
        {
            get
            {
                // For Name "X" and RegtypeName "Y" this returns "X | Y". A null or blank
                // RegtypeName leaves just "X".
                var texts = new List<string> { Name };
                if (!string.IsNullOrWhiteSpace(RegtypeName))
                    texts.Add(RegtypeName);
                return string.Join(" | ", texts);
            }
        }
    }
}

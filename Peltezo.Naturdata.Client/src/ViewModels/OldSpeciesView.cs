/*
 * A species row that builds a " | "-joined display name and decides whether the species counts as
 * present. It does this by comparing its frequency number or code against comma-separated "no
 * species" values. It validates the frequency text through IDataErrorInfo. Querying the
 * HyppighedStr error also parses the text into Hyppighed and raises IsExistSpecies, so the
 * binding's error query keeps the number in step with the text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class OldSpeciesView : NotificationObject, IDataErrorInfo
    {
        public int Identifier { get; set; }
        public int RegIdentifier { get; set; }
        public string Name { get; set; }
        public int? ArealCode { get; set; }
        public int? RegtypeCode { get; set; }
        private bool _temporaryIncompleted;
        public bool TemporaryIncompleted
        {
            get { return _temporaryIncompleted; }
            set
            {
                if (value == _temporaryIncompleted)
                    return;
                _temporaryIncompleted = value;
                RaisePropertyChanged(() => TemporaryIncompleted);
            }
        }

        private string _arealName;
        public string ArealName
        {
            get { return _arealName; }
            // Raises only DisplayName, not ArealName, and does no equality check. FrequencyName
            // behaves the same way.
            set
            {
                _arealName = value;
                RaisePropertyChanged(() => DisplayName);
            }
        }

        private int? _frequencyCode;
        public int? FrequencyCode
        {
            get
            {
                return _frequencyCode;
            }
            // Raises IsExistSpecies because the code feeds that check. FrequencyCode itself is not
            // raised.
            set
            {
                _frequencyCode = value;
                RaisePropertyChanged(() => IsExistSpecies);
            }
        }

        private string _freqName;
        public string FrequencyName
        {
            get { return _freqName; }
            set
            {
                _freqName = value;
                RaisePropertyChanged(() => DisplayName);
            }
        }

        private string _regtypeName;
        public string RegtypeName
        {
            get { return _regtypeName; }
            set
            {
                if (_regtypeName == value)
                {
                    return;
                }

                _regtypeName = value;
                RaisePropertyChanged(() => DisplayName);
            }
        }

        public string DisplayName
        {
            // Name always comes first, even when empty, and the optional parts follow only when
            // not blank. Example: Name "A", FrequencyName "x", an empty ArealName and RegtypeName
            // "y" give "A | x | y".
            get
            {
                var parts = new List<string> { Name };
                if (!string.IsNullOrWhiteSpace(FrequencyName))
                    parts.Add(FrequencyName);
                if (!string.IsNullOrWhiteSpace(ArealName))
                    parts.Add(ArealName);
                if (!string.IsNullOrWhiteSpace(RegtypeName))
                    parts.Add(RegtypeName);

                return string.Join(" | ", parts);
            }
        }

        private int? _hyppighed;
        public int? Hyppighed
        {
            get
            {
                return _hyppighed;
            }
            set
            {
                if (value == _hyppighed)
                {
                    return;
                }
                _hyppighed = value;
                RaisePropertyChanged(() => Hyppighed);
            }
        }

        
        public bool IsExistSpecies
        {
            // The number check takes priority when both inputs are visible. With neither visible,
            // the species counts as present.
            get
            {
                if (IsFrequencyNumberVisible) //use Hyppighed to determine IsExistSpecies
                    return IsExistSpeciesBasedOnHyppighed;
                else if (IsFrequencyCodeVisible) //use FrequencyCode to determine IsExistSpecies
                {
                    return IsExistSpeciesBasedOnHyppighedCode;
                }

                return true;
            }
        }

        public bool IsExistSpeciesBasedOnHyppighed
        {
            // No rule means present. A rule with no number means absent. Otherwise the species is
            // present unless the number's text equals one of the entries exactly; entries are not
            // trimmed. Example: with rule "0,99", Hyppighed 0 gives false and Hyppighed 5 gives
            // true.
            get
            {
                if (string.IsNullOrEmpty(RuleNoSpeciesNumber))
                    return true;
                if (Hyppighed == null)
                    return false;
                return RuleNoSpeciesNumber
                    .Split(Convert.ToChar(","))
                    .All(specialNumber => !specialNumber.Equals(Hyppighed.Value.ToString()));
            }
        }

        public bool IsExistSpeciesBasedOnHyppighedCode
        {
            // This is the same logic as the number check, applied to FrequencyCode and
            // RuleNoSpeciesKode.
            get
            {
                if (string.IsNullOrEmpty(RuleNoSpeciesKode))
                    return true;
                if (FrequencyCode == null)
                    return false;
                var freqCode = FrequencyCode.Value;
                return RuleNoSpeciesKode
                    .Split(Convert.ToChar(","))
                    .All(specialCode => !specialCode.Equals(freqCode.ToString()));
            }
        }

        private string _hyppighedStr;
        public string HyppighedStr
        {
            get
            {
                return _hyppighedStr;
            }
            set
            {
                if (value == _hyppighedStr)
                {
                    return;
                }
                _hyppighedStr = value;
                RaisePropertyChanged(() => HyppighedStr);
            }
        }

        public string RuleNoSpeciesNumber { get; set; }

        public string RuleNoSpeciesKode { get; set; }

        public bool IsFrequencyNumberVisible { get; set; }

        public bool IsFrequencyCodeVisible { get; set; }

        /// <summary>
        /// There is never an object-level error. Only per-property errors from the indexer apply.
        /// </summary>
        public string Error { get { return null; } }

        public string this[string propertyName]
        {
            // Only HyppighedStr is validated. Empty text, or text that int.Parse rejects for
            // format or overflow, clears Hyppighed and returns the message; valid text sets
            // Hyppighed. IsExistSpecies is raised after every such query.
            get
            {
                string result = null;
                switch (propertyName)
                {
                    case "HyppighedStr":
                        if (string.IsNullOrEmpty(_hyppighedStr))
                        {
                            Hyppighed = null;
                            result = "Du skal indsætte Hyppighed for arter";
                        }
                        else
                        {
                            try
                            {
                                Hyppighed = int.Parse(_hyppighedStr);
                            }
                            catch (Exception)
                            {
                                result = "Du skal indsætte Hyppighed for arter";
                                Hyppighed = null;
                            }
                        }
                        RaisePropertyChanged(() => IsExistSpecies);
                        break;
                    default:
                        break;
                }
                return result;
            }
        }
    }
}

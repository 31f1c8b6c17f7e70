/*
 * A numeric reg control whose value is clamped into [MinMeasure, MaxMeasure] each time Value is
 * read. Its text is validated against the base class's regex.
 */
using System;
using System.Text.RegularExpressions;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class OneNumControlViewModel : RegControlViewModelBase
    {
        private double? _value;
        private double _minMeasure;
        private double _maxMeasure;
        private int? _decimal;

        public double? Value
        {
            get { InvalidateValue(); return _value; }
            set
            {
                _value = value;
                RaisePropertyChanged("Value");
            }
        }

        public double MinMeasure
        {
            get { return _minMeasure; }
            set
            {
                _minMeasure = value;
                RaisePropertyChanged("MinMeasure");
            }
        }

        public double MaxMeasure
        {
            get { return _maxMeasure; }
            set
            {
                _maxMeasure = value;
                RaisePropertyChanged("MaxMeasure");
            }
        }

        public int? Decimal
        {
            // A null Decimal becomes 10 on its first read and stays stored. Setting null again
            // restores that default on the next read.
            get { return this._decimal ?? (this._decimal = 10); }
            set
            {
                this._decimal = value;
                RaisePropertyChanged("Decimal");
            }
        }

        public string UnitName { get; set; }

        public override RegControlViewModelBase CreateCopyWithoutValue()
        {
            var result = new OneNumControlViewModel
            {
                UnitName = this.UnitName,
                MaxMeasure = this.MaxMeasure,
                MinMeasure = this.MinMeasure,
                Decimal = this.Decimal
            };

            ApplyCommonValues(result);
            return result;
        }

        public override void ResetValues()
        {
            Value = null;
        }

        /// <summary>
        /// Both bounds at zero mean no limits, and a null value is left alone. The clamp writes the
        /// field without raising change. Example: with min 1 and max 5, a stored 7 reads as 5.
        /// </summary>
        private void InvalidateValue()
        {
            if (MinMeasure == 0 && MaxMeasure == 0)
                return;
            if (!_value.HasValue)
                return;
            if (_value.Value < MinMeasure)
                _value = MinMeasure;
            else if (_value.Value > MaxMeasure)
                _value = MaxMeasure;
        }

        public override bool Validate(out string errorMessage)
        {
            // Skipped when not editable or when no regex is set.
            errorMessage = string.Empty;
            if (!IsEditable || string.IsNullOrEmpty(RegexExpression))
                return true;

            var testText = string.Empty;
            // Uses the raw field, so an out-of-range value is tested unclamped unless Value was
            // read first. Null becomes empty text, which the regex must accept if the field is
            // optional.
            if (this._value.HasValue)
                testText = this._value.ToString();
            if (!Regex.IsMatch(testText, RegexExpression, RegexOptions.Compiled))
            {
                errorMessage = ErrorText;
                return false;
            }

            return true;
        }
    }
}

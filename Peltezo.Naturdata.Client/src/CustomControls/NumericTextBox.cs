/*
 * TextBox that accepts only numbers and keeps a nullable double Value in step with the typed text.
 * Key, text-input and drop handlers filter characters against the current UI culture's digits,
 * decimal separator and negative sign. Each accepted keystroke is parsed, rounded to the decimal
 * count and pushed into Value. On losing focus the whole text is parsed again and, when range
 * warnings are on, checked against Min and Max before Value is set. Setting Value to null from
 * outside clears the text, and the read-only state switches the background between light grey and
 * white.
 */
namespace Peltezo.Naturdata.Client.CustomControls
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;

    using Peltezo.Naturdata.Client.Infrastructure;

    public class NumericTextBox : TextBox
    {
        /// <summary>
        /// Min and Max both default to 0, and a pair of zeros turns the range check off in the
        /// focus-loss handler.
        /// </summary>
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Max", typeof(double), typeof(NumericTextBox), new PropertyMetadata(0d));

        public static readonly DependencyProperty MinProperty = DependencyProperty.Register("Min", typeof(double), typeof(NumericTextBox), new PropertyMetadata(0d));

        /// <summary>
        /// A null Decimal means 10 digits for rounding and formatting; see DecimalPlace.
        /// </summary>
        public static readonly DependencyProperty DecimalProperty = DependencyProperty.Register("Decimal", typeof(int?), typeof(NumericTextBox), new PropertyMetadata(null));

        /// <summary>
        /// Value binds two-way by default, so typing updates the bound source without a binding
        /// mode being set.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double?), typeof(NumericTextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValueChangedCallback));

        public static readonly DependencyProperty WarnUserWhenOutOfRangeProperty = DependencyProperty.Register("WarnUserWhenOutOfRange", typeof(bool), typeof(NumericTextBox), new PropertyMetadata(false));

        public double Max
        {
            get { return (double)this.GetValue(MaxProperty); }
            set { this.SetValue(MaxProperty, value); }
        }

        public double Min
        {
            get { return (double)this.GetValue(MinProperty); }
            set { this.SetValue(MinProperty, value); }
        }

        public int? Decimal
        {
            get { return (int?)this.GetValue(DecimalProperty); }
            set { this.SetValue(DecimalProperty, value); }
        }

        /// <summary>
        /// Clears the text only when Value becomes null while text is shown; a non-null Value never
        /// rewrites the text here, so text is formatted only in OnApplyTemplate and while typing.
        /// </summary>
        private static void ValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textbox = d as NumericTextBox;
            if (!string.IsNullOrEmpty(textbox.Text) && e.NewValue == null)
            {
                textbox.Text = null;
            }
        }

        public double? Value
        {
            get
            {
                return (double?)this.GetValue(ValueProperty);
            }

            set
            {
                this.SetValue(ValueProperty, value);
            }
        }

        public bool WarnUserWhenOutOfRange
        {
            get { return (bool)this.GetValue(WarnUserWhenOutOfRangeProperty); }
            set { this.SetValue(WarnUserWhenOutOfRangeProperty, value); }
        }

        static NumericTextBox()
        {
            // Read-only state drives the background: light grey when read-only, white otherwise,
            // with the new value's text parsed to get the bool.
            IsReadOnlyProperty.OverrideMetadata(typeof(NumericTextBox), new FrameworkPropertyMetadata(false, (dp, dpe) =>
            {
                var textbox = dp as NumericTextBox;
                if (textbox == null)
                {
                    return;
                }

                if (bool.Parse(dpe.NewValue.ToString()))
                {
                    textbox.Background = new SolidColorBrush(Colors.LightGray);
                }
                else
                {
                    textbox.Background = new SolidColorBrush(Colors.White);
                }
            }));

            // The white default background matches the not-read-only state set by the callback
            // above.
            BackgroundProperty.OverrideMetadata(typeof(NumericTextBox), new FrameworkPropertyMetadata(new SolidColorBrush(Colors.White)));
        }

        /// <summary>
        /// Built on first use and then kept, so its decimal digit count reflects DecimalPlace at
        /// that moment.
        /// </summary>
        private CultureInfo _cultureInfo;

        private CultureInfo CultureInfo
        {
            get
            {
                if (_cultureInfo == null)
                {
                    // Clone gives a writable copy, since the current UI culture may be read-only,
                    // and changing the copy leaves other code untouched.
                    _cultureInfo = (CultureInfo)CultureInfo.CurrentUICulture.Clone();
                    _cultureInfo.NumberFormat.NumberDecimalDigits = DecimalPlace;
                }

                return _cultureInfo;
            }
        }

        /// <summary>
        /// Digit count used for rounding and formatting: Decimal when set, otherwise 10.
        /// </summary>
        private int DecimalPlace
        {
            get
            {
                if (Decimal.HasValue)
                {
                    return Decimal.Value;
                }

                return 10;
            }
        }

        public NumericTextBox()
        {
            // Focus loss commits the final value, while the handlers below filter text as it is
            // typed or dropped.
            LostKeyboardFocus += NumericTextBoxLostKeyboardFocus;

            PreviewKeyDown += (sender, e) =>
                {
                    // Space is stopped at key-down, before it can become text.
                    e.Handled = e.Key == Key.Space; // prevent space
                };

            PreviewTextInput += NumericTextBoxPreviewTextInput;
            PreviewDrop += NumericTextBox_PreviewDrop;
        }

        /// <summary>
        /// Rejects a drop whose string holds any character other than digits, the decimal separator
        /// or the negative sign. Any failure, such as non-string data leaving str null, is logged
        /// and the drop is rejected. Accepted drops are checked for range and decimals only later,
        /// on focus loss.
        /// </summary>
        private void NumericTextBox_PreviewDrop(object sender, DragEventArgs e)
        {
            try
            {
                var str = (string)e.Data.GetData(typeof(string));
                var numberInfo = CultureInfo.NumberFormat;
                var reg = new Regex(string.Format(@"[^0-9{0}{1}]+", numberInfo.NumberDecimalSeparator, numberInfo.NegativeSign));

                e.Handled = reg.IsMatch(str);
            }
            catch (Exception ex)
            {
                Logger.Current.Error("NumericTextBox_PreviewDrop", ex);
                e.Handled = true;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Writes the text from Value once the template is applied, formatted with the cached
            // culture; a null Value gives an empty box.
            this.Text = !this.Value.HasValue ? "" : this.Value.Value.ToString(CultureInfo);
        }

        /// <summary>
        /// Filters and applies one typed chunk. Rejected characters stop here; otherwise the chunk
        /// is appended to the current text, or replaces it when all text is selected. The result is
        /// parsed, rounded to DecimalPlace and written to Value.
        /// </summary>
        private void NumericTextBoxPreviewTextInput(object sender, TextCompositionEventArgs evt)
        {
            var numberInfo = CultureInfo.NumberFormat;
            // The regex matches any run of characters outside the digits, the decimal separator
            // and the negative sign, and one match rejects the input; with separator "." and sign
            // "-", the input "a" is refused.
            var reg = new Regex(string.Format(@"[^0-9{0}{1}]+", numberInfo.NumberDecimalSeparator, numberInfo.NegativeSign));

            evt.Handled = reg.IsMatch(evt.Text);
            if (evt.Handled)
            {
                return;
            }

            // replace all the input text 
            var con = this.Text;
            // When the whole text is selected the new chunk replaces it, so the candidate is built
            // from empty text.
            if (this.SelectionLength == this.Text.Length)
            {
                con = string.Empty;
            }

            // With zero decimal places the separator is refused outright.
            if (this.DecimalPlace == 0)
            {
                if (evt.Text == numberInfo.NumberDecimalSeparator)
                {
                    evt.Handled = true;
                    return;
                }
            }

            // A separator or sign is refused once the text already holds one; when all text is
            // selected this check is skipped because the text will be replaced.
            if (!string.IsNullOrWhiteSpace(con))
            {
                if (evt.Text == numberInfo.NegativeSign || evt.Text == numberInfo.NumberDecimalSeparator)
                {
                    evt.Handled = this.Text.Contains(evt.Text);
                }
            }

            if (evt.Handled)
            {
                return;
            }

            // The candidate assumes the chunk lands at the end of the current text.
            var content = con + evt.Text;

            double val;
            // Text that does not parse, such as a lone negative sign, leaves Value unchanged while
            // the character is still inserted.
            if (double.TryParse(content, NumberStyles.Number, this.CultureInfo, out val))
            {
                // Example with DecimalPlace 2 and a "." separator: "3.14" plus "9" gives "3.149",
                // rounded to 3.15; "3.15" is shorter than the candidate, so the box shows "3.15"
                // and the keystroke is consumed.
                var value = Math.Round(val, this.DecimalPlace);
                var text = value.ToString(CultureInfo);

                // The rewrite happens only when the text already has a separator and the rounded
                // form is shorter than the candidate, which covers both surplus decimals and
                // trailing zeros.
                if (!string.IsNullOrWhiteSpace(con) && con.Contains(numberInfo.NumberDecimalSeparator) && content.Length > text.Length)
                {
                    // A typed trailing zero is kept while it fits within DecimalPlace, since
                    // rounding would drop it: with 2 places, "1.5" plus "0" shows "1.50", but
                    // "1.50" plus "0" falls back to "1.5".
                    if (evt.Text == "0")
                    {
                        var aftpoint = content.Split(new[] { numberInfo.NumberDecimalSeparator }, StringSplitOptions.None)[1];
                        if (aftpoint.Length <= DecimalPlace)
                        {
                            this.Text = content;
                        }
                        else
                        {
                            this.Text = text;
                        }
                    }
                    else
                    {
                        this.Text = text;
                    }

                    // The caret goes to the end after the manual rewrite, and Handled stops the
                    // TextBox from also inserting the chunk.
                    this.SelectionStart = this.Text.Length;
                    evt.Handled = true;
                }

                // Value is updated even when the TextBox inserts the chunk itself, so it follows
                // each parsed keystroke.
                this.SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Commits the final text on focus loss. Empty text sets Value to null; otherwise the text
        /// is parsed, and a failed parse stores nothing and shows the stored value again.
        /// </summary>
        private void NumericTextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(Text))
            {
                this.SetValue(ValueProperty, null);
                return;
            }

            if (!this.Decimal.HasValue)
            {
                // An unset Decimal becomes 10 here, matching the DecimalPlace fallback, so Decimal
                // reads as set afterwards.
                this.Decimal = 10;
            }

            double val;
            if (!double.TryParse(Text, NumberStyles.Number, this.CultureInfo, out val))
            {
                this.Text = !this.Value.HasValue ? "" : this.Value.Value.ToString(CultureInfo);
                return;
            }

            if (this.WarnUserWhenOutOfRange)
            {
                // Both limits at zero means no range was given, so the check is skipped; otherwise
                // the bounds are inclusive, e.g. Min 0 and Max 100 rejects 100.5 but accepts 100.
                if (!Min.Equals(0) || !Max.Equals(0))
                {
                    if (val > this.Max || val < this.Min)
                    {
                        MessageBox.Show(string.Format("Fejl: Værdien skal være mellem {0} og {1}", Min, Max), "NaturAppl", MessageBoxButton.OK, MessageBoxImage.Error);

                        // Tvinger tilbage til feltet, da brugeren skal rette værdien
                        Keyboard.Focus(this);

                        // Returning skips only this final store; Value still holds whatever the
                        // typing handler last set.
                        return;
                    }
                }
            }

            this.SetValue(ValueProperty, val);
        }
    }
}

/*
 * Attached properties that, once set in XAML on a TextBox, hook its input events to filter or
 * check what the user types. The positive-integer and decimal filters reject keystrokes in
 * PreviewTextInput. The int min and max properties rewrite an out-of-range whole number on
 * LostFocus, and the max-length property blocks typing when the text is full. Min, Max and Decimal
 * only store values; the out-of-range warning reads them from the same TextBox when focus leaves,
 * so they take effect only together with it. Each handler is attached in its property-changed
 * callback, so it is added when the property value changes.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Peltezo.Naturdata.Client.Helpers
{
    public static class TextBoxHelper
    {
        #region Positive integer attached property

        public static void SetAllowPositiveIntegerOnly(UIElement sender, bool value)
        {
            sender.SetValue(AllowPositiveIntegerOnlyProperty, value);
        }

        public static bool GetAllowPositiveIntegerOnly(UIElement sender)
        {
            return (bool)sender.GetValue(AllowPositiveIntegerOnlyProperty);
        }

        public static readonly DependencyProperty AllowPositiveIntegerOnlyProperty =
            DependencyProperty.RegisterAttached("AllowPositiveIntegerOnly", typeof(bool), typeof(TextBoxHelper), new FrameworkPropertyMetadata(false, OnAllowPositiveIntegerOnlyChanged));

        /// <summary>
        /// Runs when the property value changes; on an element that is not a TextBox it does
        /// nothing, and only a change to true attaches the filter.
        /// </summary>
        static void OnAllowPositiveIntegerOnlyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var textbox = sender as TextBox;
            if (textbox == null)
                return;

            if( (bool)e.NewValue )
              textbox.PreviewTextInput += (s, evt) => 
              { 
                  // Whitespace and the empty string are rejected here; an empty string would not
                  // match the regex below and would otherwise pass.
                  if (string.IsNullOrWhiteSpace(evt.Text))
                  {
                      evt.Handled = true;
                      return;
                  }

                  // Any character outside 0-9 marks the input as handled, which drops it: typing
                  // "7" passes, while "-", "," or "." are blocked, so neither a sign nor a
                  // fraction can be entered.
                  var re = new Regex("[^0-9]+");
                  evt.Handled = re.IsMatch(evt.Text);
              };
        }

        #endregion

        #region Min int attached property

        public static void SetMinValue(UIElement sender, int value)
        {
            sender.SetValue(MinValueProperty, value);
        }

        public static bool GetMinValue(UIElement sender)
        {
            return (bool)sender.GetValue(MinValueProperty);
        }

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.RegisterAttached("MinValueOnly", typeof(int), typeof(TextBoxHelper), new FrameworkPropertyMetadata(0, OnMinValueChanged));

        static void OnMinValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var textbox = sender as TextBox;

            if (textbox == null)
                return;
            
            textbox.LostFocus += (s, evt) => 
            { 
                var tb = (TextBox)s;
                // The bound is read from the property each time focus leaves, so the handler
                // compares against the value in effect at that moment.
                var min = (int)tb.GetValue(MinValueProperty);
                // An empty field is left as it is, so the lower bound applies only once something
                // has been typed.
                if(string.IsNullOrWhiteSpace(tb.Text))
                  return;

                // With a minimum of 5, leaving the field with "3" replaces the text with "5",
                // while "7" is left unchanged.
                int number;
                if (!int.TryParse(tb.Text, out number))
                    return;

                if (number < min)
                {
                    evt.Handled = true;
                    // The invariant culture writes the bound as plain digits whatever the user's
                    // culture is.
                    textbox.Text = min.ToString(CultureInfo.InvariantCulture);
                }
            };
        }
        #endregion

        #region Max int attached property

        public static void SetMaxValue(UIElement sender, int value)
        {
            sender.SetValue(MaxValueProperty, value);
        }

        public static bool GetMaxValue(UIElement sender)
        {
            return (bool)sender.GetValue(MaxValueProperty);
        }

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.RegisterAttached("MaxValueOnly", typeof(int), typeof(TextBoxHelper), new FrameworkPropertyMetadata(0, OnMaxValueChanged));

        static void OnMaxValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var textbox = sender as TextBox;

            if (textbox == null) 
                return;

            textbox.LostFocus += (s, evt) => 
            { 
                var tb = (TextBox) s;
                var max = (int)tb.GetValue(MaxValueProperty);
                if(string.IsNullOrWhiteSpace(tb.Text))
                  return;

                // With a maximum of 100, leaving the field with "250" replaces the text with
                // "100"; "100" itself is kept, since the check is strict.
                int number;
                if (!int.TryParse(tb.Text, out number))
                    return;

                if (number > max)
                {
                    evt.Handled = true;
                    textbox.Text = max.ToString(CultureInfo.InvariantCulture);
                }
            };
        }
        #endregion

        #region Allow Double

        public static void SetAllowDouble(UIElement sender, bool value)
        {
            sender.SetValue(AllowDoubleProperty, value);
        }

        public static bool GetAllowDouble(UIElement sender)
        {
            return (bool)sender.GetValue(AllowDoubleProperty);
        }

        public static readonly DependencyProperty AllowDoubleProperty =
            DependencyProperty.RegisterAttached("AllowDoubleProperty", typeof(bool), typeof(TextBoxHelper), new FrameworkPropertyMetadata(false, OnAllowDoubleChanged));

        static void OnAllowDoubleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var textbox = sender as TextBox;
            if (textbox == null)
                return;

            if ((bool)e.NewValue)
            {
                // The number format is read once, when the filter is attached; its decimal
                // separator and negative sign are the only non-digit characters accepted.
                var numberFormat = CultureInfo.CurrentUICulture.NumberFormat;
                textbox.PreviewTextInput += (s, evt) =>
                    {
                        // With a comma separator and a "-" sign the pattern becomes [^0-9,-]+, so
                        // any other character, such as a letter or a dot, is rejected.
                        var re = new Regex(string.Format("[^0-9{0}{1}]+", numberFormat.NumberDecimalSeparator, numberFormat.NegativeSign));
                        evt.Handled = re.IsMatch(evt.Text);
                        if (evt.Handled)
                            return;

                        var doubleTextbox = s as TextBox;
                        if (doubleTextbox == null)
                            return;

                        var text = doubleTextbox.Text;
                        // A separator or sign may appear only once: with "3,5" already in the box,
                        // another "," is blocked, while in an empty box either character is
                        // accepted.
                        if(!string.IsNullOrWhiteSpace(text) && (evt.Text == numberFormat.NegativeSign || evt.Text == numberFormat.NumberDecimalSeparator))
                            evt.Handled =  text.Contains(evt.Text);
                    };
            }
        }
        #endregion

        #region Min

        public static void SetMin(UIElement sender, double value)
        {
            sender.SetValue(MinProperty, value);
        }

        public static double GetMin(UIElement sender)
        {
            return (double)sender.GetValue(MinProperty);
        }

        /// <summary>
        /// Read only by the out-of-range warning; Min and Max both left at their default of 0
        /// switch that check off.
        /// </summary>
        public static readonly DependencyProperty MinProperty =
            DependencyProperty.RegisterAttached("Min", typeof(double), typeof(TextBoxHelper), new PropertyMetadata(0.0));

        #endregion

        #region Max

        public static void SetMax(UIElement sender, double value)
        {
            sender.SetValue(MaxProperty, value);
        }

        public static double GetMax(UIElement sender)
        {
            return (double)sender.GetValue(MaxProperty);
        }

        /// <summary>
        /// Upper bound for the out-of-range warning, compared inclusively together with Min.
        /// </summary>
        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.RegisterAttached("Max", typeof(double), typeof(TextBoxHelper), new PropertyMetadata(0.0));

        #endregion

        #region Decimal

        public static void SetDecimal(UIElement sender, int? value)
        {
            sender.SetValue(DecimalProperty, value);
        }

        public static int? GetDecimal(UIElement sender)
        {
            return (int?)sender.GetValue(DecimalProperty);
        }

        /// <summary>
        /// Null by default; the warning handler then falls back to 10.
        /// </summary>
        public static readonly DependencyProperty DecimalProperty =
            DependencyProperty.RegisterAttached("Decimal", typeof(int?), typeof(TextBoxHelper), new PropertyMetadata(null));

        #endregion

        #region WarnUserWhenOutOfRanceProperty

        public static void SetWarnUserWhenOutOfRange(UIElement sender, bool value)
        {
            sender.SetValue(WarnUserWhenOutOfRangeProperty, value);
        }

        public static bool GetWarnUserWhenOutOfRange(UIElement sender)
        {
            return (bool)sender.GetValue(WarnUserWhenOutOfRangeProperty);
        }

        public static readonly DependencyProperty WarnUserWhenOutOfRangeProperty =
            DependencyProperty.RegisterAttached("WarnUserWhenOutOfRangeProperty", typeof(bool), typeof(TextBoxHelper), new FrameworkPropertyMetadata(false, OnWarnUserWhenOutOfRangeChanged));

        static void OnWarnUserWhenOutOfRangeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var textbox = sender as TextBox;
            if (textbox == null)
                return;

            if ((bool)e.NewValue)
            {
                // The check runs as soon as keyboard focus leaves the field, and the handler can
                // pull focus back below.
                textbox.LostKeyboardFocus += (s, evt) =>
                {
                    var t = s as TextBox;
                    if (t == null)
                        return;

                    if (string.IsNullOrWhiteSpace(t.Text))
                        return;

                    var min = GetMin(t);
                    var max = GetMax(t);

                    // Min and Max both at 0 means no range was configured, so nothing is checked.
                    if (min.Equals(0) && max.Equals(0))
                        return;

                    var decimals = GetDecimal(t) ?? 10;
                    // The current UI culture is cloned because the shared instance can be
                    // read-only, and changing the copy leaves the application's culture untouched;
                    // the text is then parsed with that culture's separator.
                    var cultureInfo = (CultureInfo)CultureInfo.CurrentUICulture.Clone();
                    cultureInfo.NumberFormat.NumberDecimalDigits = decimals;
                    double value;
                    if (!double.TryParse(t.Text, NumberStyles.Float | NumberStyles.AllowThousands, cultureInfo, out value))
                        return;

                    // With Min 0 and Max 100, "150" shows a message naming both bounds and puts
                    // the caret back in the field. Unlike the int min and max properties, the text
                    // itself is not changed. Both bounds are inclusive, so "100" passes.
                    if (value > max | value < min)
                    {
                        MessageBox.Show(string.Format("Fejl: Værdien skal være mellem {0} og {1}", min, max), "NaturAppl",
                                  MessageBoxButton.OK, MessageBoxImage.Hand);
                        Keyboard.Focus(t);
                    }
                };
            }
        }
        #endregion

        #region Set Custom Max Length 
        public static void SetCustomMaxLength(UIElement sender, int value)
        {
            sender.SetValue(CustomMaxLengthProperty,value);
        }

        public static int GetCustomMaxLength(UIElement sender)
        {
            return (int)sender.GetValue(CustomMaxLengthProperty);
        }

        public static readonly DependencyProperty CustomMaxLengthProperty =
            DependencyProperty.RegisterAttached("CustomMaxLengthProperty", typeof(int), typeof(TextBoxHelper), new FrameworkPropertyMetadata(0, OnCustomMaxLengthChanged));

        static void OnCustomMaxLengthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var textbox = sender as TextBox;
            var maxlen = (int)e.NewValue;

            // A length of zero or less, which is also the default, attaches no limit.
            if (textbox == null || maxlen <= 0)
                return;

            textbox.PreviewTextInput += (s, evt) =>
            {
                // Input is blocked when the text already holds maxlen or more characters: with a
                // limit of 4, typing into "abcd" shows the message and the character is dropped.
                if (!string.IsNullOrWhiteSpace(textbox.Text) && textbox.Text.Length >= maxlen)
                {
                    MessageBox.Show($"Du kan ikke indsætte mere end {maxlen} tegn i dette felt", "NaturAppl",
                          MessageBoxButton.OK, MessageBoxImage.Hand);
                    evt.Handled = true;
                }
            };
        }
        #endregion
    }
}

/*
 * Holds a Min and Max pair as WPF dependency properties, so each value can be set or data-bound
 * from markup; both default to 0 when unset.
 */
using System.Windows;

namespace Peltezo.Naturdata.Client.ValidationRules
{
    public class DoubleRange : DependencyObject
    {
        public double Min
        {
            get { return (double)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        public double Max
        {
            get { return (double)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        /// <summary>
        /// The registered name must match the Min wrapper so bindings and the property system
        /// resolve to the same value.
        /// </summary>
        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof(double), typeof(DoubleRange), new PropertyMetadata(0D));

        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.Register("Max", typeof(double), typeof(DoubleRange), new PropertyMetadata(0D));
    }
}

/*
 * Gives a bound list a blank first entry by returning a copy of a non-empty generic collection
 * with a new item inserted at the front; other values pass through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Peltezo.Naturdata.Client.Converters
{
    public class AddEmptyItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((dynamic)value != null)
            {
                if (((dynamic)value).GetType().IsGenericType)
                {
                    if (((dynamic)value).Count > 0)
                    {
                        // The collection type needs a constructor that takes an existing
                        // collection, and the first element's runtime type needs a parameterless
                        // constructor, or Activator throws.
                        dynamic copy = Activator.CreateInstance(value.GetType(), value);
                        copy.Insert(0, Activator.CreateInstance(((dynamic)value)[0].GetType()));
                        return copy;
                    }
                }
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The target value is passed back unchanged.
            return value;
        }
    }
}

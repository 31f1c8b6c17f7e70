/*
 * Turns an object's readable, non-null public properties into a query string by reflection.
 * ToQueryString collects the values by name, and FormatDictionary writes them, recursing through
 * ToQueryString for nested objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Peltezo.Naturdata.Domain.ApiContracts
{
    public class UrlHelper
    {
        /// <summary>
        /// These types are written as a single escaped name=value pair. Anything else must be a
        /// supported sequence or is treated as a nested object.
        /// </summary>
        private static bool IsDefaultType(object @object)
        {
            return @object.GetType().IsPrimitive || @object is string || @object is DateTime
                || @object is Enum || @object is Guid || @object is decimal;
        }

        public static string ToQueryString(object @object)
        {
            return FormatDictionary(@object.GetType().GetProperties()
               .Where(x => x.CanRead && x.GetValue(@object, null) != null)
               .ToDictionary(x => x.Name, x => x.GetValue(@object, null)));
        }

        private static string FormatDictionary(Dictionary<string, object> properties)
        {
            var props = new List<string>();
            foreach (var prop in properties.Where(kv => kv.Value != null))
            {
                var name = prop.Key;
                var o = prop.Value;

                if (IsDefaultType(o))
                {
                    // DateTime uses the universal sortable "u" pattern rather than the
                    // culture-dependent default.
                    if (o is DateTime)
                        o = ((DateTime) o).ToString("u");

                    props.Add(name + "=" + Uri.EscapeDataString(o.ToString()));
                }
                else if (o is IEnumerable<int>)
                {
                    foreach (var item in (o as IEnumerable<int>))
                    {
                        props.Add(name + "=" + item);
                    }

                }
                else if (o is IEnumerable<string>)
                {
                    foreach (var item in (o as IEnumerable<string>))
                    {
                        // A null element is written as an empty value, name=.
                        props.Add(name + "=" + Uri.EscapeDataString(item ?? string.Empty));
                    }
                }
                else if (o is IEnumerable<Guid>)
                {
                    foreach (var item in (o as IEnumerable<Guid>))
                    {
                        props.Add(name + "=" + item);
                    }
                }
                else
                {
                    // Nested properties appear under their own names, with no prefix from the
                    // outer property.
                    props.Add(ToQueryString(o));
                }
            }
            return string.Join("&", props);
        }

    }
}

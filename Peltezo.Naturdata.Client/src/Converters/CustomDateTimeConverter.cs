/*
 * Makes Json.NET read and write DateTime values as strings in one fixed pattern, day-month-year
 * with a 24-hour clock to the second, wherever this converter is registered.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Peltezo.Naturdata.Client.Converters
{
    public class CustomDateTimeConverter : JsonConverter
    {
        private const string DateFormat = "dd-MM-yyyy HH:mm:ss";

        public override bool CanConvert(Type objectType)
        {
            return (objectType == typeof(DateTime));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            // A JSON null token gives null rather than an error.
            if (reader.Value == null)
            {
                return null;
            }

            string val = reader.Value as string;
            DateTime dateTime;

            // Parsing is exact: a non-string token or any text that does not match the pattern
            // falls through to the exception. The null provider means the current culture is used.
            if (val != null && DateTime.TryParseExact(val, DateFormat, null, DateTimeStyles.None, out dateTime))
            {
                return dateTime;
            }

            throw new JsonSerializationException(string.Format("Unable to deserialize DateTime value {0}", reader.Value));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writing uses the same pattern as reading, so values written here can be read back by
            // ReadJson.
            writer.WriteValue(((DateTime)value).ToString(DateFormat));
        }
    }
}

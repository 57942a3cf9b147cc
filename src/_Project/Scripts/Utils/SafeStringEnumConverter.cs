/*
 * Enum JSON converter that reads and writes names like its base class. When reading fails, it
 * returns instead the enum member whose number is defaultValue. CanConvert accepts only enum types
 * that define that number. Data with an unknown name then loads as the default member rather than
 * throwing.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace _Project.Scripts.Utils
{
    public class SafeStringEnumConverter : StringEnumConverter
    {
        private readonly int defaultValue;

        public SafeStringEnumConverter()
        {
        }

        public SafeStringEnumConverter(int defaultValue)
        {
            this.defaultValue = defaultValue;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch
            {
                // For example, with defaultValue 0, an unreadable value becomes the member whose
                // value is 0.
                return Enum.Parse(objectType, $"{defaultValue}");
            }
        }

        public override bool CanConvert(Type objectType)
        {
            return base.CanConvert(objectType) && objectType.GetTypeInfo().IsEnum && Enum.IsDefined(objectType, defaultValue);
        }
    }
}

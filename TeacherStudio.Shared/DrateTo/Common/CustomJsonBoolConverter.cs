using Newtonsoft.Json;

namespace DrateTo.Common
{
    /// <summary>
    /// Writes a bool as true/false and reads it also from 0/1 and from text, as database values
    /// come.
    /// </summary>
    public class CustomJsonBoolConverter : JsonConverter<bool>
    {
        public override bool ReadJson(JsonReader reader, Type objectType, bool existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            return reader.Value switch
            {
                bool value => value,
                long number => number != 0,
                string text => text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase),
                _ => false,
            };
        }

        public override void WriteJson(JsonWriter writer, bool value, JsonSerializer serializer)
        {
            writer.WriteValue(value);
        }
    }
}

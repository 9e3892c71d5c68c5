using System;
using System.Globalization;
using Newtonsoft.Json;

namespace GoPxLSdk.Internal
{
    /// <summary>
    /// Reads a serial number from a JSON string or number, and writes it back as a string.
    /// </summary>
    internal class SerialNumberJsonConverter : JsonConverter<uint>
    {
        public override uint ReadJson(JsonReader reader, Type objectType, uint existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.String)
            {
                return uint.Parse((string)reader.Value, NumberStyles.None, CultureInfo.InvariantCulture);
            }

            return Convert.ToUInt32(reader.Value, CultureInfo.InvariantCulture);
        }

        public override void WriteJson(JsonWriter writer, uint value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString(CultureInfo.InvariantCulture));
        }
    }
}

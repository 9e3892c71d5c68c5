/*
 * Converts an IPAddress to and from its JSON string form, with JSON null on both sides.
 */
using System;
using System.Net;
using Newtonsoft.Json;

namespace GoPxLSdk.Internal
{
    /// <summary>
    /// Reads and writes an IP address as its dotted JSON string.
    /// </summary>
    internal class IpAddressJsonConverter : JsonConverter<IPAddress>
    {
        public override IPAddress ReadJson(JsonReader reader, Type objectType, IPAddress existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // A JSON null becomes a null address.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            return IPAddress.Parse((string)reader.Value);
        }

        public override void WriteJson(JsonWriter writer, IPAddress value, JsonSerializer serializer)
        {
            // A null address is written as JSON null, which ReadJson turns back into null.
            writer.WriteValue(value?.ToString());
        }
    }
}

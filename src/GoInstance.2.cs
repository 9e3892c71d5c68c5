using System.Net;
using Newtonsoft.Json;
using GoPxLSdk.Internal;

namespace GoPxLSdk
{
    /// <summary>
    /// Describes one discovered sensor: network settings, ports, model and serial number, as read
    /// from JSON.
    /// </summary>
    public class GoInstance
    {
        /// <summary>
        /// The JSON key is "Address", so renaming this property does not change the wire format.
        /// </summary>
        [JsonConverter(typeof(IpAddressJsonConverter))]
        [JsonProperty("Address")]
        public IPAddress IpAddress { get; set; }

        public string AppId { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }

        public ushort ControlPort { get; set; }

        /// <summary>
        /// Serial number goes through a custom converter rather than default uint handling.
        /// </summary>
        [JsonConverter(typeof(SerialNumberJsonConverter))]
        public uint SerialNumber { get; set; }
        public string DeviceModel { get; set; }

        /// <summary>
        /// JSON keys "Dhcp" and "AddressConflict" map to the Is-prefixed properties.
        /// </summary>
        [JsonProperty("Dhcp")]
        public bool IsDhcp { get; set; }

        [JsonConverter(typeof(IpAddressJsonConverter))]
        public IPAddress Gateway { get; set; }

        public ushort GdpPort { get; set; }

        [JsonProperty("AddressConflict")]
        public bool IsAddressConflict { get; set; }

        public bool IsRemote { get; set; }

        [JsonConverter(typeof(IpAddressJsonConverter))]
        public IPAddress Mask { get; set; }

        public ushort WebPort { get; set; }
        public int HMIStatus { get; set; }
    }
}

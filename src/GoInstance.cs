/*
 * Holds one instance's network settings, ports, application identity and status as a plain
 * property bag that Newtonsoft.Json maps to and from JSON. Most properties use their own name as
 * the JSON key, a few are renamed by attributes, and the IP fields and the serial number pass
 * through custom converters.
 */
using GoPxLSdk.Internal;
using Newtonsoft.Json;
using System.Net;

namespace GoPxLSdk
{
    public class GoInstance
    {
        /// <summary>
        /// The JSON key is Address, so renaming this property leaves the JSON format unchanged.
        /// </summary>
        [JsonProperty("Address"), JsonConverter(typeof(IpAddressJsonConverter))]
        public IPAddress IpAddress
        {
            get;
            set;
        }

        /// <summary>
        /// Properties without JsonProperty use their own name as the JSON key, so renaming one
        /// changes the format it reads and writes.
        /// </summary>
        public string AppId
        {
            get;
            set;
        }

        public string AppName
        {
            get;
            set;
        }

        public string AppVersion
        {
            get;
            set;
        }

        public ushort ControlPort
        {
            get;
            set;
        }

        [JsonConverter(typeof(SerialNumberJsonConverter))]
        public uint SerialNumber
        {
            get;
            set;
        }

        public string DeviceModel
        {
            get;
            set;
        }

        /// <summary>
        /// Read and written under the key Dhcp.
        /// </summary>
        [JsonProperty("Dhcp")]
        public bool IsDhcp
        {
            get;
            set;
        }

        [JsonConverter(typeof(IpAddressJsonConverter))]
        public IPAddress Gateway
        {
            get;
            set;
        }

        public ushort GdpPort
        {
            get;
            set;
        }

        [JsonProperty("AddressConflict")]
        public bool IsAddressConflict
        {
            get;
            set;
        }

        public bool IsRemote
        {
            get;
            set;
        }

        [JsonConverter(typeof(IpAddressJsonConverter))]
        public IPAddress Mask
        {
            get;
            set;
        }

        public ushort WebPort
        {
            get;
            set;
        }

        public int HMIStatus
        {
            get;
            set;
        }
    }
}

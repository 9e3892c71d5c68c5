using System;
using System.Net;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace GoPxLSdk
{
    public class GoSystem : IDisposable
    {
        private const string CONTENT_PATH_EMBEDDED_ITEM = "$._embedded.item";
        private const string CONTENT_PATH_EMBEDDED_LINKS = "$._links.self.href";
        private const string SYSTEM_RESOURCE_PATH_ROOT = "/system";
        private const string SYSTEM_RESOURCE_PATH_START_CMD = "/system/commands/start";
        private const string SYSTEM_RESOURCE_PATH_STOP_CMD = "/system/commands/stop";

        private const string SYSTEM_RESOURCE_RUNSTATE_KEY = "runState";
        private const string SYSTEM_RESOURCE_QUICKEDIT_KEY = "quickEditEnabled";
        private const string SCAN_RESOURCE_PATH_ENGINES = "/scan/engines";
        private const string SCAN_RESOURCE_SUBPATH_SCANNERS = "/scanners";
        private const string SCAN_RESOURCE_SUBPATH_SENSORS = "/sensors";
        private const string SCAN_RESOURCE_SERIALNUM_KEY = "serialNumber";

        private const string GDP_RESOURCE_PATH_ROOT = "/controls/gocator";
        private const string GDP_RESOURCE_PORT_KEY = "serverPort";

        private const int GDP_TIMEOUT_MSEC = 15000;
        private const int START_TIMEOUT_MSEC = 15000;
        private const int STOP_TIMEOUT_MSEC = 15000;
        private const int RUNNING_STATE_TIMEOUT_MSEC = 15000;
        private const int SENSOR_PATH_TIMEOUT_MSEC = 15000;
        private const int CHILD_PATH_TIMEOUT_MSEC = 15000;
        private const int QUICKEDIT_TIMEOUT_MSEC = 15000;

        private const UInt16 INVALID_PORT_NUMBER = 0;

        private readonly GoRestClient _rest = new GoRestClient();

        private IPAddress _address;
		public IPAddress Address
		{
            get { return _address; }
            set
            {
                if (value == null)
		    	{
			    	throw new ArgumentNullException( "Value is invalid" );
			    }
                _address = value;
            }
        }

        
        private UInt16 _controlPort = 3600;
        public UInt16 ControlPort 
		{
			get { return _controlPort; }
			set
			{
				// Port 0 is rejected because it cannot name a remote control port.
				if( value == INVALID_PORT_NUMBER )
				{
					throw new ArgumentOutOfRangeException( "Value is invalid" );
				}
                _controlPort = value;
			}
        }

        /// <summary>
        /// Asks the sensor system which port its Gocator protocol server listens on; a value
        /// outside 0..65535 makes the conversion throw.
        /// </summary>
        public UInt16 GdpPort()
        {
            return _rest
                .Read(GDP_RESOURCE_PATH_ROOT, null)
                .GetResponse(GDP_TIMEOUT_MSEC)
                .Payload[GDP_RESOURCE_PORT_KEY]
                .ToObject<UInt16>();
        }

		public bool IsConnected
		{
            get { return _rest.IsConnected; }
		}

        public GoSystem()
        { }

		public GoSystem(IPAddress address, UInt16 port = 3600)
		{
            Address = address;
            ControlPort = port;
        }

		public void Connect()
        {
            // Without an address there is nowhere to connect, so this fails before touching the
            // client.
            if (_address == null)
            {
                throw new GoRequestException();
            }

            _rest.Connect(_address, ControlPort);
        }


		public void Disconnect()
        {
            _rest.Disconnect();
        }
        
        public void Start()
        {
            _rest
                .Call(SYSTEM_RESOURCE_PATH_START_CMD, null)
                .CheckResponse(START_TIMEOUT_MSEC);
        }

        public void Stop()
        {
            _rest
                .Call(SYSTEM_RESOURCE_PATH_STOP_CMD, null)
                .CheckResponse(STOP_TIMEOUT_MSEC);
        }

        public enum State : int
        {
            Ready,
            Running,
            Conflict
        }

		/// <summary>
		/// runState must be one of Ready, Running or Conflict; any other text fails the enum
		/// conversion.
		/// </summary>
		public State RunningState()
        {
            return _rest
                .Read(SYSTEM_RESOURCE_PATH_ROOT, null)
                .GetResponse(RUNNING_STATE_TIMEOUT_MSEC)
                .Payload[SYSTEM_RESOURCE_RUNSTATE_KEY]
                .ToObject<State>();
        }
        
        public void EnableQuickEdit()
        {
            JObject payload = new JObject
            {
                [SYSTEM_RESOURCE_QUICKEDIT_KEY] = true
            };

            _rest
                .Update(SYSTEM_RESOURCE_PATH_ROOT, payload)
                .CheckResponse(QUICKEDIT_TIMEOUT_MSEC);
        }

        public void DisableQuickEdit()
        {
            JObject payload = new JObject
            {
                [SYSTEM_RESOURCE_QUICKEDIT_KEY] = false
            };

            _rest
                .Update(SYSTEM_RESOURCE_PATH_ROOT, payload)
                .CheckResponse(QUICKEDIT_TIMEOUT_MSEC);
        }

		/// <summary>
		/// Shares the run-state timeout because it reads the same /system resource.
		/// </summary>
		public bool QuickEditEnabled()
        {
            return _rest.Read(SYSTEM_RESOURCE_PATH_ROOT, null)
                .GetResponse(RUNNING_STATE_TIMEOUT_MSEC)
                .Payload[SYSTEM_RESOURCE_QUICKEDIT_KEY]
                .ToObject<bool>();
        }

		public GoRestClient Client()
		{
			return _rest;
		}

		/// <summary>
		/// Walks engines, then scanners, then sensors, reading each sensor resource until one's
		/// serialNumber equals serialNum. Returns an empty string when none match, so callers must
		/// test for that rather than null.
		/// </summary>
		public string SensorPath(string serialNum)
        {
            var engpaths = GetChildPaths(SCAN_RESOURCE_PATH_ENGINES);
            foreach(var enginepath in engpaths)
            {
                // Child paths are self hrefs, so the subpath is appended directly, for example
                // "/scan/engines/0" becomes "/scan/engines/0/scanners".
                string scannerpath = enginepath + SCAN_RESOURCE_SUBPATH_SCANNERS;
                var scanpaths = GetChildPaths(scannerpath);
                foreach(var scanpath in scanpaths)
                {
                    string sensorpath = scanpath + SCAN_RESOURCE_SUBPATH_SENSORS;
                    var senpaths = GetChildPaths(sensorpath);
                    foreach(var senpath in senpaths)
                    {
                        var senSerialNum = _rest
                            .Read(senpath, null)
                            .GetResponse(SENSOR_PATH_TIMEOUT_MSEC)
                            .Payload[SCAN_RESOURCE_SERIALNUM_KEY]
                            .ToObject<string>();
                        // Ordinal, case-sensitive comparison; the first match in enumeration order
                        // wins if serial numbers repeat.
                        if (senSerialNum == serialNum)
                        {
                            return senpath;
                        }
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Returns the self href of every item under _embedded.item; a resource with no embedded
        /// items yields an empty list instead of throwing.
        /// </summary>
        private List<string> GetChildPaths(string path)
        {
            List<string> serialNums = new List<string>();
            var resp = _rest.Read(path, null).GetResponse(CHILD_PATH_TIMEOUT_MSEC).Payload;

            var items = resp.SelectToken(CONTENT_PATH_EMBEDDED_ITEM);
            if (items != null)
            {
                foreach (var item in items)
                {
                    // Throws if an item lacks _links.self.href, since ToObject is called on a null
                    // token.
                    var itempath = item.SelectToken(CONTENT_PATH_EMBEDDED_LINKS).ToObject<string>();
                    serialNums.Add(itempath);
                }
            }

            return serialNums;
        }

        /// <summary>
        /// Disposing only disconnects; the instance keeps its address and port and can connect
        /// again.
        /// </summary>
        public void Dispose() { Disconnect(); }

        /// <summary>
        /// Hash mixes address and port so that systems pointing at the same endpoint hash alike;
        /// Equals is not overridden, so equality stays by reference.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = -1281709372;
            hashCode = hashCode * -1521134295 + EqualityComparer<IPAddress>.Default.GetHashCode(Address);
            hashCode = hashCode * -1521134295 + ControlPort.GetHashCode();
            return hashCode;
        }
    }
}

/*
 * Wraps one GoRestClient to control a system at a given address and port. It connects, starts and
 * stops the system, reads its run state, toggles quick edit and looks up sensors by serial number.
 * Each operation sends one REST request, or a chain of them, and blocks on the returned
 * transaction with a 15-second timeout. A non-Ok status surfaces as a GoRequestException and a
 * missing reply as a GoChannelException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using GoPxLSdk;
using Newtonsoft.Json.Linq;

namespace GoPxLSdk
{
	public class GoSystem : IDisposable
	{
		public IPAddress Address {
			get => _address;
			set {
				if (value == null) {
					throw new ArgumentNullException("Value is invalid");
				}
				_address = value;
			}
		}

		public ushort ControlPort {
			get => _controlPort;
			set {
				// Port 0 is refused; any other value is accepted.
				if (value == INVALID_PORT_NUMBER) {
					throw new ArgumentOutOfRangeException("Value is invalid");
				}
				_controlPort = value;
			}
		}

		/// <summary>
		/// Reads the gocator control resource and returns its serverPort field. A missing field or
		/// a non-Ok status throws rather than returning a default.
		/// </summary>
		public ushort GdpPort() {
			var response = _rest.Read(GDP_RESOURCE_PATH_ROOT).GetResponse(GDP_TIMEOUT_MSEC);
			return response.Payload[GDP_RESOURCE_PORT_KEY].ToObject<ushort>();
		}

		public bool IsConnected => _rest.IsConnected;
		private IPAddress _address;
		private ushort _controlPort = 3600;
		private readonly GoRestClient _rest = new GoRestClient();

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
		private const int GDP_TIMEOUT_MSEC = 15_000;
		private const int START_TIMEOUT_MSEC = 15_000;
		private const int STOP_TIMEOUT_MSEC = 15_000;
		private const int RUNNING_STATE_TIMEOUT_MSEC = 15_000;
		private const int SENSOR_PATH_TIMEOUT_MSEC = 15_000;
		private const int CHILD_PATH_TIMEOUT_MSEC = 15_000;
		private const int QUICKEDIT_TIMEOUT_MSEC = 15_000;
		private const ushort INVALID_PORT_NUMBER = 0;

		public GoSystem() {}

		public GoSystem(IPAddress address, ushort port = 3600) {
			Address = address;
			ControlPort = port;
		}
		
		/// <summary>
		/// A system built with the parameterless constructor has no address, so it must be given
		/// one before this call.
		/// </summary>
		public void Connect() {
			if (_address == null) {
				throw new GoRequestException();
			}

			_rest.Connect(_address, ControlPort);
		}

		public void Disconnect() {
			_rest.Disconnect();
		}

		public void Start() {
			_rest.Call(SYSTEM_RESOURCE_PATH_START_CMD).CheckResponse(START_TIMEOUT_MSEC);
		}

		public void Stop() {
			_rest.Call(SYSTEM_RESOURCE_PATH_STOP_CMD).CheckResponse(STOP_TIMEOUT_MSEC);
		}

		public enum State
		{
			Ready,
			Running,
			Conflict
		}

		public State RunningState()
		{
			var response = _rest.Read(SYSTEM_RESOURCE_PATH_ROOT).GetResponse(RUNNING_STATE_TIMEOUT_MSEC);
			// Json.NET converts the runState value into State, so it must name or number Ready,
			// Running or Conflict.
			return response.Payload[SYSTEM_RESOURCE_RUNSTATE_KEY].ToObject<State>();
		}

		public void EnableQuickEdit() {
			var data = new JObject() {[SYSTEM_RESOURCE_QUICKEDIT_KEY] = true};
			_rest.Update(SYSTEM_RESOURCE_PATH_ROOT, data).CheckResponse(QUICKEDIT_TIMEOUT_MSEC);
		}

		public void DisableQuickEdit() {
			var data = new JObject {[SYSTEM_RESOURCE_QUICKEDIT_KEY] = false};
			_rest.Update(SYSTEM_RESOURCE_PATH_ROOT, data).CheckResponse(QUICKEDIT_TIMEOUT_MSEC);
		}
		
		public bool QuickEditEnabled() {
			return _rest.Read(SYSTEM_RESOURCE_PATH_ROOT).GetResponse(QUICKEDIT_TIMEOUT_MSEC).Payload[SYSTEM_RESOURCE_QUICKEDIT_KEY].ToObject<bool>();
		}
		
		/*
		 * Get the REST client, used for interrogating sensors.
		 */
		public GoRestClient Client() {
			return _rest;
		}

		/// <summary>
		/// Walks the tree depth-first, from each engine to its scanners and then to their sensors,
		/// reading sensors until one reports the requested serial number. Each step is a blocking
		/// round trip: with 2 engines, 2 scanners each and 3 sensors per scanner, a miss costs 1 +
		/// 2 + 4 + 12 = 19 reads.
		/// </summary>
		public string SensorPath(string serialNum) {
			var enginePaths = GetChildPaths(SCAN_RESOURCE_PATH_ENGINES);
			foreach (var enginePath in enginePaths) {
				var scannersPath = enginePath + SCAN_RESOURCE_SUBPATH_SCANNERS;
				var scannerPaths = GetChildPaths(scannersPath);
				foreach (var scannerPath in scannerPaths) {
					var sensorsPath = scannerPath + SCAN_RESOURCE_SUBPATH_SENSORS;
					var sensorPaths = GetChildPaths(sensorsPath);
					foreach (var sensorPath in sensorPaths) {
						var response = _rest.Read(sensorPath);
						var gotSerialNum = response.GetResponse(SENSOR_PATH_TIMEOUT_MSEC).Payload[SCAN_RESOURCE_SERIALNUM_KEY].ToObject<string>();
						if (gotSerialNum == serialNum) {
							return sensorPath;
						}
					}
				}
			}
			return ""; // Return something invalid when no sensor found for the specified serial number.
		}

		// Get all of the paths under this path
		private List<string> GetChildPaths(string path) {
			// Children are listed under _embedded.item, each giving its own path at
			// _links.self.href. A payload without that list yields an empty list, but an item
			// without the link throws.
			List<string> childPaths = new List<string>();
			var childPathReponse = _rest.Read(path).GetResponse(CHILD_PATH_TIMEOUT_MSEC);
			JToken childObjects = childPathReponse.Payload.SelectToken(CONTENT_PATH_EMBEDDED_ITEM);

			if (childObjects != null) {
				foreach (var childObject in childObjects) {
					var childPath = childObject.SelectToken(CONTENT_PATH_EMBEDDED_LINKS).ToObject<string>();
					childPaths.Add(childPath);
				}
			}
			return childPaths;
		}

		public void Dispose() {
			// Disposal only disconnects the client; nothing else is released here.
			Disconnect();
		}
		
		public override int GetHashCode() {
			// Mixes in Address and then ControlPort, so systems with the same endpoint get the
			// same hash; a null Address contributes 0.
			var hashCode = -1281709372;
			hashCode = hashCode * -1521134295 + EqualityComparer<IPAddress>.Default.GetHashCode(Address);
			hashCode = hashCode * -1521134295 + ControlPort.GetHashCode();
			return hashCode;
		}
	}
}

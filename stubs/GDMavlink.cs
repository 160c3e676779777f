// Stand-in for the host's (gdGCS) MAVLink state classes: MAVCurrentState, MAVLinkParamList and
// MAVLinkParam, with the members the project reads and writes. Derived values are computed here.
using System;
using System.Collections.Generic;
using GMap.NET;
using MavLinkNet;
using Utilities;

namespace gdGCS.GDMavlink
{
    public class MAVCurrentState
    {
        public UasHeartbeat HeartBeat = new UasHeartbeat();
        public UasSysStatus SysStatus = new UasSysStatus();
        public UasGpsRawInt GpsRawInt = new UasGpsRawInt();
        public UasGps2Raw Gps2Raw = new UasGps2Raw();
        public UasAttitude Attitude = new UasAttitude();
        public UasLocalPositionNed LocalPositionNed = new UasLocalPositionNed();
        public UasGlobalPositionInt GlobalPositionInt = new UasGlobalPositionInt();
        public UasMissionCurrent MissionCurrent = new UasMissionCurrent();
        public UasNavControllerOutput NavControllerOutput = new UasNavControllerOutput();
        public UasRcChannels RcChannels = new UasRcChannels();
        public UasRcChannelsOverride RcChannelsOverride = new UasRcChannelsOverride();
        public UasVfrHud VfrHud = new UasVfrHud();
        public UasAttitudeTarget AttitudeTarget = new UasAttitudeTarget();
        public UasPositionTargetLocalNed PositionTargetLocalNed = new UasPositionTargetLocalNed();
        public UasPositionTargetGlobalInt PositionTargetGlobalInt = new UasPositionTargetGlobalInt();
        public UasHighresImu HighResImu = new UasHighresImu();
        public UasScaledImu UasScaledImu = new UasScaledImu();
        public UasScaledImu2 UasScaledImu2 = new UasScaledImu2();
        public UasScaledImu3 UasScaledImu3 = new UasScaledImu3();
        public UasRawImu UasRawImu = new UasRawImu();
        public UasScaledPressure UasScaledPressure = new UasScaledPressure();
        public UasRadioStatus RadioStatus = new UasRadioStatus();
        public UasRadioStatus RadioStatusLte = new UasRadioStatus();
        public UasActuatorControlTarget ActuatorControlTargetFW = new UasActuatorControlTarget();
        public UasActuatorControlTarget ActuatorControlTargetMC = new UasActuatorControlTarget();
        public UasAltitude Altitude = new UasAltitude();
        public UasBatteryStatus BatteryStatusVehicle = new UasBatteryStatus();
        public UasBatteryStatus BatteryStatusPayload = new UasBatteryStatus();
        public UasEstimatorStatus EstimatorStatus = new UasEstimatorStatus();
        public UasWindCov WindCov = new UasWindCov();
        public UasHomePosition HomePosition = new UasHomePosition();
        public UasExtendedSysState ExtendedSysState = new UasExtendedSysState();
        public UasStorageInformation _storageInformation = new UasStorageInformation();
        public UasFlightInformation FlightInformation = new UasFlightInformation();
        public UasMountOrientation MountOrientation = new UasMountOrientation();
        public UasV2Extension.SysReport NvSysReport { get; set; } = new UasV2Extension.SysReport();
        public UasV2Extension.GndCrsReport NvGndCrsReport = new UasV2Extension.GndCrsReport();
        public UasV2Extension.LosReport NvLosReport = new UasV2Extension.LosReport();
        public Dictionary<string, UasDebugVect> debugPackets = new Dictionary<string, UasDebugVect>();
        public readonly object debugPacketsLock = new object();
        public List<PointLatLng> gimbal_los_points = new List<PointLatLng>();
        public Dictionary<uint, UasAdsbVehicle> AdsbVehicles = new Dictionary<uint, UasAdsbVehicle>();

        public double VehicleLatitude, VehicleLongitude, VehicleHomeAltitude, GuidedPositionRadius = 100, GuidedPositionYaw;
        /// <summary>
        /// One altitude above mean sea level under three names.
        /// </summary>
        public double VehicleAltitudeASL { get; set; }
        public double VehicleAltitudeAMSL { get { return VehicleAltitudeASL; } set { VehicleAltitudeASL = value; } }
        public double VehicleAltitudeAbs { get { return VehicleAltitudeASL; } set { VehicleAltitudeASL = value; } }
        public float VehicleAltitude, distTraveled, dist_sensor, PDBTemperature, gndCrsLat, gndCrsLon, gndCrsAlt;
        public float NV_FOV, NV_Pitch, NV_Roll;
        public int NV_Mode, NV_RecState, NV_SensorState, NV_TrackerStatus, WindDirection;
        public double WindSpeed;
        public uint FwMajorVersion, FwMinorVersion, FwPatchVersion;
        public ulong TimestampBootLast;
        public bool GpsRawIntReceived, useLocation, armedStatePrev, TargetGlobalIntUpdated;
        public DateTime LastGpsUpdate = DateTime.Now, lastValidHeartbeat, nextvisionMessageSeen, datetime, connectedTime = DateTime.Now;
        public PointLatLngAlt lastpos = new PointLatLngAlt();

        public bool IsVehicleArmed { get { return (HeartBeat.BaseMode & 128) != 0; } }
        public string VehicleFlightMode { get { return Common.GetNameByMode(HeartBeat.BaseMode, HeartBeat.CustomMode); } }
        public PointLatLng VehiclePosition { get { return new PointLatLng(VehicleLatitude, VehicleLongitude); } }
        public uint VehicleVTOL_Status { get { return (uint)ExtendedSysState.VtolState; } }
        public double telemetryLostSeconds { get { return (DateTime.Now - lastValidHeartbeat).TotalSeconds; } }
        /// <summary>
        /// The camera counts as connected while its reports came within the last 3 s.
        /// </summary>
        public bool NV_Connected { get { return (DateTime.Now - nextvisionMessageSeen).TotalSeconds < 3; } }
        public int Radio_RSSI { get { return RadioStatus.Rssi; } }
        public int Radio_RemRSSI { get { return RadioStatus.Remrssi; } }
        public int LTE_RSSI { get { return RadioStatusLte.Rssi; } }
        public int LTE_RemRSSI { get { return RadioStatusLte.Remrssi; } }
        public string StorageInformation { get { return $"{_storageInformation.UsedCapacity} of {_storageInformation.TotalCapacity} MiB used"; } }

        private static readonly string[] tripModes = { "STOW", "PILOT", "HOLD", "OBS", "L.POS", "G.POS", "GRR", "TRACK", "EPR", "NADIR", "N.SCAN", "2D SCAN", "PTC", "UNSTAB" };
        /// <summary>
        /// The camera's NV_Mode by name, "" for a code without one.
        /// </summary>
        public string TripMode { get { return NV_Mode >= 0 && NV_Mode < tripModes.Length ? tripModes[NV_Mode] : ""; } }

        private readonly List<string> messages = new List<string>();

        /// <summary>
        /// Keeps the text as "[source]: text" and shows it in the host's message pane.
        /// </summary>
        public void AddMessage(string text, string source)
        {
            lock (messages)
                messages.Add($"[{source}]: {text}");
            MessageColorManager.AddMessage(text, source, "", "Messages", false);
        }

        public List<string> GetMessages() { lock (messages) return new List<string>(messages); }
        public string GetLastMessage() { lock (messages) return messages.Count > 0 ? messages[messages.Count - 1] : null; }
        public void RemoveMessageAt(int index) { lock (messages) messages.RemoveAt(index); }

        public void HandleAdsbVehicle(UasAdsbVehicle vehicle) { AdsbVehicles[vehicle.IcaoAddress] = vehicle; }
        public void ResetGPS_Count() { GpsRawInt = new UasGpsRawInt(); }
        public void ResetGPS2_Count() { Gps2Raw = new UasGps2Raw(); }

        public void SetTargetGlobalInt(double lat, double lng, float alt, float radius, float yaw)
        {
            PositionTargetGlobalInt = new UasPositionTargetGlobalInt { LatInt = (int)(lat * 1e7), LonInt = (int)(lng * 1e7), Alt = alt, Yaw = yaw };
            GuidedPositionRadius = radius;
            TargetGlobalIntUpdated = true;
        }
    }

    /// <summary>
    /// The vehicle's parameters by name.
    /// </summary>
    public class MAVLinkParamList : Dictionary<string, MAVLinkParam>
    {
    }

    public class MAVLinkParam
    {
        public string Name { get; }
        public MavParamType TypeAP { get; }
        public ushort ParamIndex { get; set; }
        /// <summary>
        /// The value decoded from its bytes as the stored type.
        /// </summary>
        public double Value { get; }

        public MAVLinkParam(string name, byte[] data, MavParamType storeType, MavParamType typeAP)
        {
            Name = name;
            TypeAP = typeAP;
            switch (storeType)
            {
                case MavParamType.Real32: Value = BitConverter.ToSingle(data, 0); break;
                case MavParamType.Uint8: Value = data[0]; break;
                case MavParamType.Int8: Value = (sbyte)data[0]; break;
                case MavParamType.Uint16: Value = BitConverter.ToUInt16(data, 0); break;
                case MavParamType.Int16: Value = BitConverter.ToInt16(data, 0); break;
                case MavParamType.Uint32: Value = BitConverter.ToUInt32(data, 0); break;
                default: Value = BitConverter.ToInt32(data, 0); break;
            }
        }
    }
}

// Stand-in for the MavLinkNet MAVLink library and the camera's nextvision_mavlink definitions: the
// message classes, fields, enums, packet and transport that the project calls. Wire encoding is not
// done here; stubs/TextLink.cs carries the messages as text lines.
using System;
using System.Linq;
using System.Text;

namespace MavLinkNet
{
    public enum MavlinkMessageType : uint
    {
        HEARTBEAT = 0, SYS_STATUS = 1, PING = 4, PARAM_VALUE = 22, GPS_RAW_INT = 24, SCALED_IMU = 26, RAW_IMU = 27,
        SCALED_PRESSURE = 29, ATTITUDE = 30, LOCAL_POSITION_NED = 32, GLOBAL_POSITION_INT = 33, MISSION_CURRENT = 42,
        NAV_CONTROLLER_OUTPUT = 62, RC_CHANNELS = 65, RC_CHANNELS_OVERRIDE = 70, VFR_HUD = 74, COMMAND_LONG = 76,
        COMMAND_ACK = 77, ATTITUDE_TARGET = 83, POSITION_TARGET_LOCAL_NED = 85, POSITION_TARGET_GLOBAL_INT = 87,
        HIL_ACTUATOR_CONTROLS = 93, HIGHRES_IMU = 105, SCALED_IMU2 = 116, RADIO_STATUS = 109, GPS2_RAW = 124,
        SCALED_IMU3 = 129, DISTANCE_SENSOR = 132, ACTUATOR_CONTROL_TARGET = 140, ALTITUDE = 141, BATTERY_STATUS = 147,
        AUTOPILOT_VERSION = 148, ESTIMATOR_STATUS = 230, WIND_COV = 231, HOME_POSITION = 242, EXTENDED_SYS_STATE = 245,
        ADSB_VEHICLE = 246, V2_EXTENSION = 248, DEBUG_VECT = 250, NAMED_VALUE_FLOAT = 251, STATUSTEXT = 253,
        STORAGE_INFORMATION = 261, FLIGHT_INFORMATION = 264, MOUNT_ORIENTATION = 265
    }

    /// <summary>
    /// MavType, MavAutopilot and MavComponent hold only a few members of the MAVLink enums of those
    /// names. A script line can't name any other value of them.
    /// </summary>
    public enum MavType : byte { Generic = 0, FixedWing = 1, Quadrotor = 2, Gcs = 6, Gimbal = 26, Camera = 30 }
    public enum MavAutopilot : byte { Generic = 0, Ardupilotmega = 3, Invalid = 8, Px4 = 12 }
    public enum MavComponent : byte { MavcompidAll = 0, MavcompidAutopilot1 = 1, MavcompidCamera = 100, MavcompidGimbal = 154 }
    public enum MavParamType : byte { Uint8 = 1, Int8 = 2, Uint16 = 3, Int16 = 4, Uint32 = 5, Int32 = 6, Real32 = 9 }
    public enum MavSeverity : byte { Emergency = 0, Alert = 1, Critical = 2, Error = 3, Warning = 4, Notice = 5, Info = 6, Debug = 7 }
    public enum MavVtolState : byte { Undefined = 0, TransitionToFw = 1, TransitionToMc = 2, Mc = 3, Fw = 4 }
    public enum MavResult : byte { Accepted = 0, TemporarilyRejected = 1, Denied = 2, Unsupported = 3, Failed = 4, InProgress = 5 }
    /// <summary>
    /// GPS_FIX_TYPE stops at the 3D fix here; MAVLink's enum continues with DGPS, RTK and further
    /// fix types.
    /// </summary>
    public enum GPS_FIX_TYPE : byte { GPS_FIX_TYPE_NO_GPS = 0, GPS_FIX_TYPE_NO_FIX = 1, GPS_FIX_TYPE_2D_FIX = 2, GPS_FIX_TYPE_3D_FIX = 3 }

    /// <summary>
    /// Commands. The project calls some under two names; both stand for one value. PAYLOAD_POWER and
    /// VTX_CONTROL are the vehicle's own commands in the user range.
    /// </summary>
    public enum MavCmd : ushort
    {
        DoSetMode = 176, DoReposition = 192, DO_SET_ROI_LOCATION = 195, DO_SET_ROI_NONE = 197,
        DoDigicamControl = 203, DO_DIGICAM_CONTROL = 203, DO_MOUNT_CONTROL = 205, RequestMessage = 512,
        PAYLOAD_POWER = 31010, VTX_CONTROL = 31011
    }

    /// <summary>
    /// Base of every message. Its name is the class name less "Uas" in upper snake case
    /// (UasGpsRawInt is GPS_RAW_INT), and MessageId is that name's number.
    /// </summary>
    public abstract class UasMessage
    {
        public uint MessageId { get { return (uint)(MavlinkMessageType)Enum.Parse(typeof(MavlinkMessageType), MessageName); } }
        public string MessageName
        {
            get
            {
                var sb = new StringBuilder();
                string n = GetType().Name.Substring(3);
                for (int i = 0; i < n.Length; i++)
                {
                    if (i > 0 && char.IsUpper(n[i]) && !char.IsUpper(n[i - 1]))
                        sb.Append('_');
                    sb.Append(char.ToUpperInvariant(n[i]));
                }
                return sb.ToString();
            }
        }
        /// <summary>
        /// False for an empty message, true once a received one has been taken in.
        /// </summary>
        public bool IsValid { get; private set; }
        public void DataUpdated() { IsValid = true; }
    }

    /// <summary>
    /// Most message classes here declare only a few of their MAVLink fields, and several declare
    /// none. A missing field can't be set from a script line, and SendMessage prints only the
    /// declared ones.
    /// </summary>
    public class UasHeartbeat : UasMessage { public MavType Type { get; set; } public MavAutopilot Autopilot { get; set; } public byte BaseMode { get; set; } public uint CustomMode { get; set; } }
    public class UasSysStatus : UasMessage { }
    public class UasPing : UasMessage { public ulong TimeUsec { get; set; } public uint Seq { get; set; } public byte TargetSystem { get; set; } public byte TargetComponent { get; set; } }
    public class UasParamValue : UasMessage { public char[] ParamId { get; set; } = new char[16]; public float ParamValue { get; set; } public MavParamType ParamType { get; set; } public ushort ParamCount { get; set; } public ushort ParamIndex { get; set; } }
    public class UasGpsRawInt : UasMessage { public int Lat { get; set; } public int Lon { get; set; } public int Alt { get; set; } public GPS_FIX_TYPE FixType { get; set; } public byte SatellitesVisible { get; set; } }
    public class UasAttitude : UasMessage { public float Roll { get; set; } public float Pitch { get; set; } public float Yaw { get; set; } }
    public class UasLocalPositionNed : UasMessage { }
    public class UasGlobalPositionInt : UasMessage { public int Lat { get; set; } public int Lon { get; set; } public int Alt { get; set; } public int RelativeAlt { get; set; } }
    public class UasMissionCurrent : UasMessage { }
    public class UasNavControllerOutput : UasMessage { }
    public class UasRcChannels : UasMessage { }
    public class UasRcChannelsOverride : UasMessage { }
    public class UasVfrHud : UasMessage { }
    public class UasAttitudeTarget : UasMessage { }
    public class UasPositionTargetLocalNed : UasMessage { }
    public class UasPositionTargetGlobalInt : UasMessage { public int LatInt { get; set; } public int LonInt { get; set; } public float Alt { get; set; } public float Yaw { get; set; } public float YawRate { get; set; } }
    public class UasHighresImu : UasMessage { public ulong TimeUsec { get; set; } }
    public class UasScaledImu : UasMessage { }
    public class UasScaledImu2 : UasMessage { }
    public class UasScaledImu3 : UasMessage { }
    public class UasRawImu : UasMessage { }
    public class UasScaledPressure : UasMessage { }
    /// <summary>
    /// These five fields are int here, while MAVLink's RADIO_STATUS carries them as 8-bit unsigned
    /// values.
    /// </summary>
    public class UasRadioStatus : UasMessage { public int Rssi { get; set; } public int Remrssi { get; set; } public int Txbuf { get; set; } public int Noise { get; set; } public int Remnoise { get; set; } }
    public class UasGps2Raw : UasMessage { }
    public class UasDistanceSensor : UasMessage { public ushort CurrentDistance { get; set; } }
    public class UasActuatorControlTarget : UasMessage { public byte GroupMlx { get; set; } }
    public class UasAltitude : UasMessage { public float AltitudeAmsl { get; set; } public float AltitudeRelative { get; set; } }
    public class UasBatteryStatus : UasMessage { public byte Id { get; set; } }
    public class UasAutopilotVersion : UasMessage { public uint FlightSwVersion { get; set; } public byte[] FlightCustomVersion { get; set; } = new byte[8]; }
    public class UasEstimatorStatus : UasMessage { }
    public class UasWindCov : UasMessage { public float WindX { get; set; } public float WindY { get; set; } }
    public class UasHomePosition : UasMessage { public int Latitude { get; set; } public int Longitude { get; set; } public int Altitude { get; set; } }
    public class UasExtendedSysState : UasMessage { public MavVtolState VtolState { get; set; } }
    public class UasAdsbVehicle : UasMessage { public uint IcaoAddress { get; set; } }
    public class UasDebugVect : UasMessage { public char[] Name { get; set; } = new char[10]; }
    public class UasNamedValueFloat : UasMessage { public char[] Name { get; set; } = new char[10]; public float Value { get; set; } }
    /// <summary>
    /// MAVLink's STATUSTEXT also carries an id field beside ChunkSeq; this class has none.
    /// </summary>
    public class UasStatustext : UasMessage { public MavSeverity Severity { get; set; } public char[] Text { get; set; } = new char[50]; public byte ChunkSeq { get; set; } }
    public class UasStorageInformation : UasMessage { public float TotalCapacity { get; set; } public float UsedCapacity { get; set; } }
    public class UasFlightInformation : UasMessage { }
    public class UasMountOrientation : UasMessage { public float YawAbsolute { get; set; } }
    /// <summary>
    /// This COMMAND_LONG lacks the confirmation field that the MAVLink message carries.
    /// </summary>
    public class UasCommandLong : UasMessage
    {
        public byte TargetSystem { get; set; }
        public byte TargetComponent { get; set; }
        public MavCmd Command { get; set; }
        public float Param1 { get; set; }
        public float Param2 { get; set; }
        public float Param3 { get; set; }
        public float Param4 { get; set; }
        public float Param5 { get; set; }
        public float Param6 { get; set; }
        public float Param7 { get; set; }
    }
    public class UasCommandAck : UasMessage { public MavCmd Command { get; set; } public MavResult Result { get; set; } }

    /// <summary>
    /// The camera's V2_EXTENSION message: MessageType says which of the three reports it carries.
    /// </summary>
    public class UasV2Extension : UasMessage
    {
        public ushort MessageType { get; set; }
        public SysReport sysReport { get; set; } = new SysReport();
        public GndCrsReport gndCrsReport { get; set; } = new GndCrsReport();
        public LosReport losReport { get; set; } = new LosReport();

        public class SysReport
        {
            public float roll, pitch, fov, cpu_temp, cam_temp;
            public int trackerStatus, recordingStatus, activeSensor, systemMode, bit_status, camera_type;
        }

        public class GndCrsReport
        {
            public float gndCrsLat, gndCrsLon, gndCrsAlt, gndCrsSlantRange;
        }

        public class LosReport
        {
            public double upperLeftLat = 400, upperLeftLon = 400, upperRightLat = 400, upperRightLon = 400;
            public double lowerRightLat = 400, lowerRightLon = 400, lowerLeftLat = 400, lowerLeftLon = 400;
            public float losElevation, losAzimuth;
        }
    }

    public class MavLinkPacketBase
    {
        public byte SystemId { get; set; }
        public byte ComponentId { get; set; }
        public UasMessage Message { get; set; }
    }

    public delegate void PacketReceivedDelegate(object sender, MavLinkPacketBase packet);

    /// <summary>
    /// A link to the vehicle: raises OnPacketReceived for each message taken in, and sends messages.
    /// </summary>
    public abstract class MavLinkGenericTransport
    {
        public event PacketReceivedDelegate OnPacketReceived;

        public abstract void SendMessage(UasMessage msg);

        protected void HandlePacketReceived(MavLinkPacketBase packet)
        {
            OnPacketReceived?.Invoke(this, packet);
        }
    }
}

namespace nextvision_mavlink
{
    public enum nxvision_msg_type
    {
        SYSTEM_REPORT_V2 = 0,
        GIMBAL_LOS_REPORT = 1,
        GROUND_COURSE_V2 = 2
    }
}

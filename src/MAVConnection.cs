/*
 * Keeps a ground-side model of one MAVLink vehicle and sends commands to it. Each packet from the
 * transport goes through Connection_OnPacketReceived, which tracks boot timestamps, adopts the
 * vehicle's system id from autopilot heartbeats and copies each known message type into the shared
 * MAVCurrentState, the parameter list or the link-quality fields. DoCommandFast builds and sends
 * COMMAND_LONG, and DoCommand adds a wait for the COMMAND_ACK that the receive handler stores and
 * signals. GoToLocationAction checks distance, flight state and terrain before sending a
 * reposition command from a background task. Packets are dropped until CurrentState has been read
 * once, because that getter creates the state object.
 */
using System;
using System.Text;
using Utilities;
using GMap.NET;
using MavLinkNet;
using System.Collections.Generic;
using System.Reflection;
using gdGCS.GDMavlink;

namespace GimbalControlPlugin
{
    public class MAVConnection
    {
        /// <summary>
        /// Transport the class sends on and listens to; it is set by the constructor, and
        /// IsConnected only tests it for null.
        /// </summary>
        public MavLinkGenericTransport connection;
        /// <summary>
        /// System id of the tracked vehicle, used as the default command target and to filter
        /// timestamps and status texts; it starts at 1 and follows autopilot heartbeats from
        /// non-GCS sources whose id is neither 0 nor 255.
        /// </summary>
        public byte sysid = 1;
        /// <summary>
        /// Component id used as the default target of DoCommandFast and to tell status texts of
        /// other components apart; it is never assigned, so it holds 0.
        /// </summary>
        private byte compid;
        /// <summary>
        /// Link quality from 0 to 100, recomputed on every RADIO_STATUS from the local and remote
        /// RSSI values.
        /// </summary>
        public int RxQuality;
        public int TxQuality;
        /// <summary>
        /// Signal strength from 0 to 100, also set on RADIO_STATUS; for a moment it holds the raw
        /// RSSI of the radio link, or of the LTE link when the radio value is 0, before the clamped
        /// value replaces it.
        /// </summary>
        public int RSSI_percent;
        /// <summary>
        /// Has no setter, so the state object made here on first read lasts for the life of this
        /// connection object.
        /// </summary>
        public MAVCurrentState CurrentState 
        { 
           get { 
                if (currentState == null) { currentState = new MAVCurrentState(); }
                return currentState; 
           }
        }

        
        /// <summary>
        /// Parameters keyed by name, filled from PARAM_VALUE messages. The getter only has to
        /// recreate the list after a caller sets it to null, since the field starts non-null.
        /// </summary>
        public MAVLinkParamList ParamList { 
            get
            {
                if(paramList == null) { paramList = new MAVLinkParamList(); }
                return paramList;
            }
            set
            {
                paramList = value;
            }
        }
        /// <summary>
        /// Total parameter count the vehicle reported in the latest PARAM_VALUE, not the number of
        /// entries received so far.
        /// </summary>
        public ushort ParamsCount
        {
            get { return paramsCount; }
        }

        /// <summary>
        /// True whenever a transport object was given; it does not reflect whether packets are
        /// arriving.
        /// </summary>
        public bool IsConnected {
            get{ return connection != null; }
        }

        private MAVLinkParamList paramList = new MAVLinkParamList();
        private MAVCurrentState currentState = null;
        private ushort paramsCount = 0;
        /// <summary>
        /// Largest distance, in the units GetDistance returns, from the vehicle to a
        /// GoToLocationAction target; farther targets are dropped without a message.
        /// </summary>
        private const int maxGotoHereDistance = 2000;
        /// <summary>
        /// How long DoCommand waits for a COMMAND_ACK before it sends again, in milliseconds.
        /// </summary>
        private const int commandAckTimeout = 1000;
        /// <summary>
        /// The last COMMAND_ACK of each command; DoCommand waits on it under its lock.
        /// </summary>
        private readonly Dictionary<MavCmd, UasCommandAck> commandAcks = new Dictionary<MavCmd, UasCommandAck>();
        /// <summary>
        /// The connection time for which "No GPS connected" has been shown, so it is shown once.
        /// </summary>
        private DateTime noGpsWarningFor;

        /// <summary>
        /// The transport must be non-null, since it is dereferenced here.
        /// </summary>
        public MAVConnection(MavLinkGenericTransport mavlink)
        {
            this.connection = mavlink;
            this.connection.OnPacketReceived += Connection_OnPacketReceived;


        }

        /// <summary>
        /// Process packets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="packet"></param>
        private void Connection_OnPacketReceived(object sender, MavLinkPacketBase packet)
        {
            var message = packet.Message;

            // DataUpdated runs before the state check below, so it happens even for packets that
            // are otherwise ignored.
            message?.DataUpdated();
            
            if (currentState == null)
            {
                return;
            }

            // Tracks the vehicle's boot time from any message with a TimeUsec property that comes
            // from the tracked system; HOME_POSITION and HIL_ACTUATOR_CONTROLS are left out.
            if (message.GetType().GetProperty("TimeUsec") != null && packet.SystemId == sysid && message.MessageId != (uint)MavLinkNet.MavlinkMessageType.HOME_POSITION && message.MessageId != (uint)MavLinkNet.MavlinkMessageType.HIL_ACTUATOR_CONTROLS)
            {
                ulong tnow = 0;
                PropertyInfo pi = message.GetType().GetProperty("TimeUsec");
                try
                {
                    // Only a UInt64 TimeUsec is read; any other type, or a failing read, leaves
                    // tnow at 0, which the check below rejects.
                    if (pi.PropertyType.Name == "UInt64")
                        tnow = (ulong)pi.GetValue(message, null);
                }
                catch (Exception)
                {
                }

                {
                    // dt is the step in seconds against the last accepted timestamp. Example: last
                    // 4,000,000 µs and tnow 5,000,000 µs give dt = 1, accepted; tnow 1,000,000 µs
                    // after a last value of 200,000,000 µs gives dt = -199, accepted as a jump
                    // back; dt = -50 is always rejected, and dt = 1500 only when no timestamp has
                    // been accepted yet.
                    var dt = tnow * 1e-6 - currentState.TimestampBootLast * 1e-6;

                    if (tnow < 8.64e12 && tnow != 0) // this is an arbitary number, but will suffice to remove most corrupt packets
                    {
                        if (dt > 0 || dt < -100)
                        {
                            if (dt < 1000 || currentState.TimestampBootLast == 0)
                            {
                                currentState.TimestampBootLast = tnow;
                            }
                        }
                    }
                }
            }
            


            switch ((MavlinkMessageType)message.MessageId)
            {
                case MavLinkNet.MavlinkMessageType.HEARTBEAT:
                    // Only heartbeats from autopilot component 1 of a non-GCS source count; other
                    // heartbeats neither change sysid nor refresh lastValidHeartbeat.
                    if (((UasHeartbeat)message).Type != MavType.Gcs && packet.ComponentId == (byte)MavComponent.MavcompidAutopilot1)
                    {
                        // The tracked system follows the latest such heartbeat, so with two
                        // vehicles on one link sysid switches to whichever sent last.
                        if (sysid != packet.SystemId && packet.SystemId > 0 && packet.SystemId != 255)
                        {
                            sysid = packet.SystemId;
                        }
                        currentState.lastValidHeartbeat = DateTime.Now;
                        currentState.HeartBeat = (UasHeartbeat)message;
                        // armedStatePrev remembers the last armed state seen, so the request below
                        // goes out only on the heartbeat where the vehicle changes from disarmed
                        // to armed, not on every armed heartbeat.
                        if (currentState.IsVehicleArmed != currentState.armedStatePrev)
                        {
                            currentState.armedStatePrev = currentState.IsVehicleArmed;
                            if (currentState.IsVehicleArmed)
                            {
                                // The reply is stored by the FLIGHT_INFORMATION case further down.
                                DoCommandFast(MavCmd.RequestMessage, (float)MavlinkMessageType.FLIGHT_INFORMATION, 0, 0, 0, 0, 0, 0);
                            }
                        }
                    }
                    break;
                case MavLinkNet.MavlinkMessageType.COMMAND_ACK:
                    // Stores the ack under its command and wakes every DoCommand waiting on the
                    // dictionary; each waiter then checks whether its own command now has an
                    // entry. A later ack for the same command replaces the earlier one.
                    lock (commandAcks)
                    {
                        var ack = (message as UasCommandAck);
                        commandAcks[ack.Command] = ack;
                        System.Threading.Monitor.PulseAll(commandAcks);
                    }
                    break;
                case MavLinkNet.MavlinkMessageType.SYS_STATUS:
                    {
                        var sysstatus = (message as UasSysStatus);
                        currentState.SysStatus = sysstatus;
                    }
                    break;
                case MavLinkNet.MavlinkMessageType.PING:
                    {
                        var ping = (message as UasPing);

                        // The reply carries the ping's time and sequence and is addressed to the
                        // system and component that sent it.
                        if (connection != null)
                        {
                            // respond to pings
                            connection.SendMessage(new UasPing { TimeUsec = ping.TimeUsec, Seq = ping.Seq, TargetSystem = packet.SystemId, TargetComponent = packet.ComponentId });
                        }
                    }
                    break;
                case MavLinkNet.MavlinkMessageType.PARAM_VALUE:
                    {
                        var par = (message as UasParamValue);

                        // ParamId is a fixed-length char array; the name ends at the first NUL,
                        // and a name that fills the whole array has none and is kept whole.
                        string paramID = new string(par.ParamId);

                        int index = paramID.IndexOf('\0');
                        if (index != -1)
                            paramID = paramID.Substring(0, index);

                        paramsCount = par.ParamCount;

                        MAVLinkParam ret;

                        // For the autopilot type checked here the value is stored as Real32, with
                        // the reported type kept as the second type argument; other autopilots use
                        // the reported type for both. The four bytes of the float ParamValue are
                        // passed either way.
                        if ((uint)CurrentState.HeartBeat.Autopilot == (uint)MavAutopilot.Ardupilotmega)
                        {
                            ret = new MAVLinkParam(paramID, BitConverter.GetBytes(par.ParamValue), MavParamType.Real32, par.ParamType);
                        }
                        else
                        {
                            ret = new MAVLinkParam(paramID, BitConverter.GetBytes(par.ParamValue), par.ParamType, par.ParamType);
                        }

                        ret.ParamIndex = par.ParamIndex;
                        // Entries are keyed by name, so a repeated name overwrites the older entry
                        // along with its index.
                        if(ret != null) { paramList[paramID] = ret;}
                    }
                    break;
                case MavLinkNet.MavlinkMessageType.GPS_RAW_INT: // 24 
                    {
                        var gpsraw = (message as UasGpsRawInt);
                        currentState.GpsRawInt = gpsraw;
                        // GpsRawIntReceived suppresses the no-GPS warning at the end of the
                        // handler, and LastGpsUpdate feeds the 20-second staleness check there.
                        currentState.GpsRawIntReceived = true;
                        currentState.LastGpsUpdate = DateTime.Now;

                        // ignore lat lng from gps unless it is the only source
                        if (!currentState.useLocation)
                        {
                            if (gpsraw.Lat != 0 && gpsraw.Lon != 0 && (int)gpsraw.FixType >= (int)GPS_FIX_TYPE.GPS_FIX_TYPE_2D_FIX) // accept only good 2D or better fix, because on NSH lat/long may be really wrong
                            {
                                // Latitude and longitude arrive as degrees times 1e7 and altitude
                                // in millimetres: Lat 473977418 becomes 47.3977418 and Alt 488000
                                // becomes 488. These are written only while useLocation is false,
                                // which GLOBAL_POSITION_INT controls.
                                currentState.VehicleLatitude = gpsraw.Lat / 1.0e7;
                                currentState.VehicleLongitude = gpsraw.Lon / 1.0e7;
                                currentState.VehicleAltitudeASL = gpsraw.Alt / 1000.0f; // using the gps alt for now, as we don't know the terrain alt
                            }
                        }
                    }
                    break;
                case MavLinkNet.MavlinkMessageType.ATTITUDE:
                    {
                        // Falls back to an empty UasAttitude when the cast fails, so Attitude is
                        // never set to null here.
                        var att = new UasAttitude();
                        if ((message as UasAttitude) != null)
                        {
                            att = (message as UasAttitude);
                        }
                        currentState.Attitude = att;
                    }
                    break;
                case MavLinkNet.MavlinkMessageType.LOCAL_POSITION_NED:
                    currentState.LocalPositionNed = (message as UasLocalPositionNed);
                    break;
                case MavLinkNet.MavlinkMessageType.GLOBAL_POSITION_INT:
                    {
                        var loc = (message as UasGlobalPositionInt);
                        currentState.GlobalPositionInt = loc;

                        // RelativeAlt and Alt are in millimetres; RelativeAlt 12500 gives
                        // VehicleAltitude 12.5.
                        currentState.VehicleAltitude = loc.RelativeAlt / 1000.0f;

                        // A fix of exactly 0,0 counts as no position: useLocation goes false,
                        // which lets GPS_RAW_INT supply the coordinates again, and the previous
                        // latitude and longitude stay in place.
                        currentState.useLocation = true;
                        if (loc.Lat == 0 && loc.Lon == 0) {
                            currentState.useLocation = false;
                        } else {
                            currentState.VehicleLatitude = loc.Lat / 1e7;
                            currentState.VehicleLongitude = loc.Lon / 1e7;
                            currentState.VehicleAltitudeASL = loc.Alt / 1000.0f;
                        }
                        

                        // Distance accumulates only while armed and once a non-zero previous point
                        // exists; lastpos is refreshed on every message either way, so movement
                        // while disarmed adds nothing after arming.
                        if (currentState.lastpos.Lat != 0 && currentState.lastpos.Lng != 0 && currentState.IsVehicleArmed)
                        {
                            currentState.distTraveled += (float)currentState.lastpos.GetDistance(new PointLatLngAlt(currentState.VehicleLatitude, currentState.VehicleLongitude, 0));
                            currentState.lastpos = new PointLatLngAlt(currentState.VehicleLatitude, currentState.VehicleLongitude, 0);
                        } else
                        {
                            currentState.lastpos = new PointLatLngAlt(currentState.VehicleLatitude, currentState.VehicleLongitude, 0);
                        }
                    }
                    break;
                case MavLinkNet.MavlinkMessageType.MISSION_CURRENT:
                    {
                        var cur = (message as UasMissionCurrent);
                        currentState.MissionCurrent = cur;
                    }
                    break;
                case MavLinkNet.MavlinkMessageType.NAV_CONTROLLER_OUTPUT: // 62
                    {
                        var nav = message as UasNavControllerOutput;

                        currentState.NavControllerOutput = nav;
                    }
                    break;
                case MavLinkNet.MavlinkMessageType.RC_CHANNELS: // 65
                    {
                        var rcin = (message as UasRcChannels);
                        currentState.RcChannels = rcin;

                    }
                    break;
                case MavLinkNet.MavlinkMessageType.RC_CHANNELS_OVERRIDE: // 70
                    {
                        var rcover = (message as UasRcChannelsOverride);
                        currentState.RcChannelsOverride = rcover;

                    }
                    break;
                case MavLinkNet.MavlinkMessageType.VFR_HUD:
                    {
                        var vfr = (message as UasVfrHud);
                        currentState.VfrHud = vfr;
                    }
                    break;
                case MavLinkNet.MavlinkMessageType.ATTITUDE_TARGET:
                    currentState.AttitudeTarget = ((message as UasAttitudeTarget));
                    break;
                case MavLinkNet.MavlinkMessageType.POSITION_TARGET_LOCAL_NED: // 85
                    currentState.PositionTargetLocalNed = (message as UasPositionTargetLocalNed);
                    break;
                case MavLinkNet.MavlinkMessageType.POSITION_TARGET_GLOBAL_INT: // 87
                    {
                        var loc = (message as UasPositionTargetGlobalInt);
                        // Copies fields into the existing PositionTargetGlobalInt rather than
                        // replacing it, keeps the previous yaw whenever the new yaw rate is 0, and
                        // then sets TargetGlobalIntUpdated.
                        currentState.PositionTargetGlobalInt.LatInt = loc.LatInt;
                        currentState.PositionTargetGlobalInt.LonInt = loc.LonInt;
                        currentState.PositionTargetGlobalInt.Alt = loc.Alt;
                        if (loc.YawRate != 0)
                        {
                            currentState.PositionTargetGlobalInt.Yaw = loc.Yaw;
                            currentState.PositionTargetGlobalInt.YawRate = loc.YawRate;
                        }
                        currentState.TargetGlobalIntUpdated = true;
                    }
                    break;
                case MavLinkNet.MavlinkMessageType.HIGHRES_IMU: //105
                    currentState.HighResImu = (message as UasHighresImu);
                    break;
                case MavLinkNet.MavlinkMessageType.SCALED_IMU:
                    currentState.UasScaledImu = (message as UasScaledImu);
                    break;
                case MavLinkNet.MavlinkMessageType.SCALED_IMU2:
                    currentState.UasScaledImu2 = (message as UasScaledImu2);
                    break;
                case MavLinkNet.MavlinkMessageType.SCALED_IMU3:
                    currentState.UasScaledImu3 = (message as UasScaledImu3);
                    break;
                case MavLinkNet.MavlinkMessageType.RAW_IMU:
                    currentState.UasRawImu = (message as UasRawImu);
                    break;
                case MavLinkNet.MavlinkMessageType.SCALED_PRESSURE:
                    currentState.UasScaledPressure = (message as UasScaledPressure);
                    break;
                case MavLinkNet.MavlinkMessageType.RADIO_STATUS:
                    {
                        // Reports from system 51 are kept as the radio link and all others as the
                        // LTE link.
                        if(packet.SystemId == 51)
                            currentState.RadioStatus = (message as UasRadioStatus);
                        else
                            currentState.RadioStatusLte = (message as UasRadioStatus);
                        
                        // The local and remote RSSI each come from the radio link unless its value
                        // is 0, and then from the LTE link.
                        RSSI_percent = (currentState.Radio_RSSI == 0 ? currentState.LTE_RSSI : currentState.Radio_RSSI);
                        double localrssi = (currentState.Radio_RSSI == 0 ? currentState.LTE_RSSI : currentState.Radio_RSSI);
                        double remrssi = (currentState.Radio_RemRSSI == 0 ? currentState.LTE_RemRSSI : currentState.Radio_RemRSSI);

                        // This formula is used when the radio report is valid with remote noise,
                        // remote RSSI and transmit buffer all 0. It maps RSSI r to 100·(130 −
                        // r)/90, clamped to 0..100: r = 85 gives 50, and r = 130 or more gives 0.
                        if (currentState.RadioStatus.IsValid && currentState.RadioStatus.Remnoise == 0 && currentState.RadioStatus.Remrssi == 0 && currentState.RadioStatus.Txbuf == 0)
                        {
                            RxQuality = (int)Math.Max(0, Math.Min(100, 100.0 * (130 - localrssi) / 90)); // percent at 40 dBm
                            TxQuality = (int)Math.Max(0, Math.Min(100, 100.0 * (130 - remrssi) / 90)); // percent at 40 dBm
                            RSSI_percent = (int)Math.Max(0, Math.Min(100, 100.0 * (130 - currentState.RadioStatus.Rssi) / 90));
                        }
                        else
                        {
                            // Otherwise each quality is r − 100 clamped to 0..100, so r = 150
                            // gives 50 and anything at or below 100 gives 0. RSSI_percent takes
                            // the radio report when valid and the LTE one otherwise, and keeps the
                            // raw value from above when neither is valid.
                            if (currentState.RadioStatus.IsValid)
                            {
                                RSSI_percent = (int)Math.Max(0, Math.Min(100, (currentState.RadioStatus.Rssi - 100)));
                            }
                            else if (currentState.RadioStatusLte.IsValid)
                            {
                                // The LTE RSSI is only clamped, without the 100 offset.
                                RSSI_percent = (int)Math.Max(0, Math.Min(100, (currentState.RadioStatusLte.Rssi)));
                            }
                            RxQuality = (int)Math.Max(0, Math.Min(100, (localrssi - 100)));
                            TxQuality = (int)Math.Max(0, Math.Min(100, (remrssi - 100)));
                        }

                    }
                    break;
                case MavLinkNet.MavlinkMessageType.GPS2_RAW: //124
                    currentState.LastGpsUpdate = DateTime.Now;
                    currentState.Gps2Raw = (message as UasGps2Raw);
                    break;
                case MavLinkNet.MavlinkMessageType.DISTANCE_SENSOR: //132
                    var laser = (message as UasDistanceSensor);
                    currentState.dist_sensor = laser.CurrentDistance / 100.0f;//cm to m
                    break;
                case MavLinkNet.MavlinkMessageType.ACTUATOR_CONTROL_TARGET:
                    var actuatorControlTarget = (message as UasActuatorControlTarget);
                    // Group 1 goes to ActuatorControlTargetFW and group 0 to
                    // ActuatorControlTargetMC; any other group is dropped.
                    if (actuatorControlTarget.GroupMlx == 1)
                    {
                        currentState.ActuatorControlTargetFW = actuatorControlTarget;
                    }
                    else if (actuatorControlTarget.GroupMlx == 0)
                    {
                        currentState.ActuatorControlTargetMC = actuatorControlTarget;
                    }
                    break;
                case MavLinkNet.MavlinkMessageType.ALTITUDE: //141
                    currentState.Altitude = (message as UasAltitude);

                    // This overrides the relative altitude that GLOBAL_POSITION_INT sets, so
                    // whichever of the two arrived last wins.
                    currentState.VehicleAltitude = currentState.Altitude.AltitudeRelative;
                    currentState.VehicleAltitudeAMSL = currentState.Altitude.AltitudeAmsl;
                    break;
                case MavLinkNet.MavlinkMessageType.BATTERY_STATUS://147
                    // Battery id 0 fills the vehicle slot; every other id shares the payload slot,
                    // so with several payload batteries only the last one reported is kept.
                    if ((message as UasBatteryStatus).Id == 0)
                    {
                        currentState.BatteryStatusVehicle = (message as UasBatteryStatus);

                    }
                    else
                    {
                        currentState.BatteryStatusPayload = (message as UasBatteryStatus);

                    }

                    break;
                case MavLinkNet.MavlinkMessageType.AUTOPILOT_VERSION: //148
                    var version = (message as UasAutopilotVersion);
                    // The eight FlightCustomVersion bytes are reversed, written as lowercase hex
                    // and cut to 7 characters: bytes 11 22 33 44 55 66 77 88 give
                    // 8877665544332211, shown as 8877665. The array must hold at least 8 bytes.
                    byte[] customVersionBytes = new byte[8];
                    for(int i = 7; i >= 0; i--)
                    {
                        customVersionBytes[7 - i] = version.FlightCustomVersion[i];
                    }
                    var sb = new StringBuilder();       
                    for (int i = 0; i < customVersionBytes.Length; i++) {
                        sb.Append(customVersionBytes[i].ToString("x2"));
                    }    
                    string firmwareHash = sb.ToString().Substring(0, 7);

                    currentState.AddMessage("Firmware hash: " + firmwareHash, "INFO");

                    // FlightSwVersion packs major, minor and patch in its top three bytes:
                    // 0x010C0300 gives 1.12.3, and the lowest byte is not used.
                    currentState.FwMajorVersion = version.FlightSwVersion >> (8 * 3) & 0xFF;
                    currentState.FwMinorVersion = version.FlightSwVersion >> (8 * 2) & 0xFF;
                    currentState.FwPatchVersion = version.FlightSwVersion >> (8 * 1) & 0xFF;

                    currentState.AddMessage("Firmware version " + currentState.FwMajorVersion + "." + currentState.FwMinorVersion + "." + currentState.FwPatchVersion, "INFO");

                    break;
                case MavLinkNet.MavlinkMessageType.ESTIMATOR_STATUS: //230
                    currentState.EstimatorStatus = (message as UasEstimatorStatus);
                    break;
                case MavLinkNet.MavlinkMessageType.WIND_COV: //231
                    {
                    var wind_cov = (message as UasWindCov);
                    currentState.WindCov = wind_cov;
                    // The direction comes from atan2 of the Y and X components, rounded down and
                    // folded into 0..359: WindX 0 and WindY −5 give −90, which the step below
                    // turns into 270, and WindSpeed is the vector length, 5.
                    currentState.WindDirection = (int)Math.Floor(57.29577951308232f * Math.Atan2(wind_cov.WindY, wind_cov.WindX));
                    if (currentState.WindDirection < 0)
                    {
                        // Adding whole turns makes a negative angle non-negative; integer division
                        // keeps the count exact, so −90 / 360 is 0 and one turn is added.
                        currentState.WindDirection += ((Math.Abs(currentState.WindDirection / 360)) + 1) * 360;
                    }
                    while (currentState.WindDirection >= 360)
                    {
                        currentState.WindDirection -= 360;
                    }

                    currentState.WindSpeed = Math.Sqrt(Math.Pow(wind_cov.WindX, 2) + Math.Pow(wind_cov.WindY, 2));
                    
                    
                    break;
                    }
                case MavLinkNet.MavlinkMessageType.HOME_POSITION:
                    currentState.HomePosition = (message as UasHomePosition);
                    break;
                case MavLinkNet.MavlinkMessageType.EXTENDED_SYS_STATE: // 245
                    {
                        var vtolstatus = (message as UasExtendedSysState);
                        currentState.ExtendedSysState = vtolstatus;

                        break;
                    }
                case MavLinkNet.MavlinkMessageType.ADSB_VEHICLE: //246
                    {
                    currentState.HandleAdsbVehicle(message as UasAdsbVehicle);
                    break;
                    }

                case MavLinkNet.MavlinkMessageType.V2_EXTENSION: //248
                    {
                        var v2ExtMsg = (message as UasV2Extension);

                        // Any extension message refreshes the last-seen time, whatever its
                        // sub-type; only the three sub-types below do anything more.
                        currentState.nextvisionMessageSeen = DateTime.Now;
                        if (v2ExtMsg.MessageType == (int)nextvision_mavlink.nxvision_msg_type.SYSTEM_REPORT_V2) //SYSTEM_REPORT_V2 
                        {
                            currentState.NvSysReport = v2ExtMsg.sysReport;
                            // The handler is copied to a local before the null check, so an
                            // unsubscribe between check and call cannot leave it null. Subscribers
                            // run inside packet handling, before the mode and angle fields below
                            // are updated.
                            var handler = NvSysReportUpdated;
                            handler?.Invoke(this, new NvSysReportEventArgs(currentState.NvSysReport));

                            //Mode and status
                            currentState.NV_Mode = v2ExtMsg.sysReport.systemMode;               
                            currentState.NV_RecState = v2ExtMsg.sysReport.recordingStatus;      
                            currentState.NV_SensorState = v2ExtMsg.sysReport.activeSensor;
                            currentState.NV_TrackerStatus = v2ExtMsg.sysReport.trackerStatus;

                            currentState.NV_Pitch = v2ExtMsg.sysReport.pitch;
                            currentState.NV_Roll = v2ExtMsg.sysReport.roll;
                            currentState.NV_FOV = v2ExtMsg.sysReport.fov;

                        }
                        else if (v2ExtMsg.MessageType == (int)nextvision_mavlink.nxvision_msg_type.GROUND_COURSE_V2) // GROUND_COURSE_V2
                        {
                            currentState.NvGndCrsReport = v2ExtMsg.gndCrsReport;
                            currentState.gndCrsLat = v2ExtMsg.gndCrsReport.gndCrsLat;
                            currentState.gndCrsLon = v2ExtMsg.gndCrsReport.gndCrsLon;

                            // Coordinates equal to 400 or 0 count as unknown. A known point gets
                            // its height from terrain data, and the report's own altitude is used
                            // only when the terrain lookup gives 0 and that altitude is not NaN;
                            // otherwise, with a valid vehicle position, the terrain height under
                            // the vehicle is used.
                            if (currentState.gndCrsLat != 400 && currentState.gndCrsLon != 400 && currentState.gndCrsLon != 0 && currentState.gndCrsLat != 0)
                            {
                                currentState.gndCrsAlt = (float)srtm.getAltitude(currentState.gndCrsLat, currentState.gndCrsLon, 16).alt;

                                if (currentState.gndCrsAlt == 0 && !float.IsNaN(v2ExtMsg.gndCrsReport.gndCrsAlt)) 
                                {
                                    currentState.gndCrsAlt = v2ExtMsg.gndCrsReport.gndCrsAlt;
                                }
                            }
                            else if (new PointLatLngAlt(currentState.VehiclePosition).isValid())
                            {
                                //Use vehicle position as target if local target is not known.
                                currentState.gndCrsAlt = (float)srtm.getAltitude(currentState.VehiclePosition.Lat, currentState.VehiclePosition.Lng, 16).alt;
                            }

                        }
                        else if (v2ExtMsg.MessageType == (int)nextvision_mavlink.nxvision_msg_type.GIMBAL_LOS_REPORT) // GIMBAL_LOS_REPORT
                        {
                            currentState.NvLosReport = v2ExtMsg.losReport;

                            // The corner list is cleared and rebuilt under a lock on the list
                            // itself, so a reader taking the same lock sees the old or the new
                            // set, never a partial one. A corner whose latitude equals 400 is left
                            // out, so the list can hold fewer than four points.
                            lock (currentState.gimbal_los_points)
                            {
                                currentState.gimbal_los_points.Clear();
                                var losReport = v2ExtMsg.losReport;
                                if (losReport.upperLeftLat != 400)
                                    currentState.gimbal_los_points.Add(new PointLatLngAlt(losReport.upperLeftLat, losReport.upperLeftLon));
                                if (losReport.upperRightLat != 400)
                                    currentState.gimbal_los_points.Add(new PointLatLngAlt(losReport.upperRightLat, losReport.upperRightLon));
                                if (losReport.lowerRightLat != 400)
                                    currentState.gimbal_los_points.Add(new PointLatLngAlt(losReport.lowerRightLat, losReport.lowerRightLon));
                                if (losReport.lowerLeftLat != 400)
                                    currentState.gimbal_los_points.Add(new PointLatLngAlt(losReport.lowerLeftLat, losReport.lowerLeftLon));
                            }
                        }

                    }
                    break;
                    
                case MavLinkNet.MavlinkMessageType.DEBUG_VECT: //250
                    // Vectors are keyed by the text before the first NUL in their name, so a newer
                    // vector replaces the one with the same name; any exception, such as from a
                    // failed cast, is swallowed.
                    lock (currentState.debugPacketsLock)
                    {
                        try
                        {
                            UasDebugVect mavmsg = (message as UasDebugVect);
                            
                            var name = new string(mavmsg.Name);
                            
                            var namearray = name.Split('\0');
                    
                            if (namearray.Length != 0)
                            {
                                currentState.debugPackets[namearray[0]] = mavmsg;    
                            }
                        }
                        catch { }
                    }
                    break;

                // custom named value float message used for PDB temperature
                case MavlinkMessageType.NAMED_VALUE_FLOAT: //MAVLINK_MSG_ID_NAMED_VALUE_FLOAT
                        var namedfloat = message as UasNamedValueFloat;
                        try
                        {
                            // The name is matched with Contains, so NUL padding after it does not
                            // matter and any name containing tempPDB sets the temperature.
                            var nametemp = new string(namedfloat.Name);
                                
                            if (nametemp.Contains("tempPDB"))
                            {
                                currentState.PDBTemperature = namedfloat.Value;
                            }
                        }
                        catch
                        { }

                     break;

                case MavLinkNet.MavlinkMessageType.STATUSTEXT: //MAVLINK_MSG_ID_STATUSTEXT
                    {
                    // Text is cut at the first NUL, as parameter names are.
                    var severity = (byte)(message as UasStatustext).Severity;
                    var text = new string((message as UasStatustext).Text);
                    int index = text.IndexOf('\0');
                    if (index != -1)
                        text = text.Substring(0, index);

                    try
                    {
                        // A ChunkSeq above 0 marks a continuation: the last stored message loses
                        // everything up to and including its first "]:", gets this chunk appended
                        // and is removed, so the joined text is added again below. If the last
                        // message has no "]:" after its first character, the chunk is added on its
                        // own.
                        if ((message as UasStatustext).ChunkSeq > 0)
                        {
                            var current = currentState.GetLastMessage();
                            if (!string.IsNullOrEmpty(current))
                            {
                                int idx = current.IndexOf("]:");
                                if(idx > 0 && idx + 2 <= current.Length) // valid text to remove
                                {
                                    current = current.Remove(0, current.IndexOf("]:") + 2).Trim();
                                    current += text;
                                    currentState.RemoveMessageAt(currentState.GetMessages().Count - 1);
                                    text = current;
                                }
                            }
                        }
                    } catch { }


                    // Messages from the tracked system are added once tagged with the sending
                    // component id, except from the component in compid.
                    if (packet.SystemId == sysid && packet.ComponentId != compid)
                        currentState.AddMessage(text ?? "", string.Format("{0}", packet.ComponentId));

                    // Every message, from any system, is added again with a tag from its severity:
                    // Emergency, Alert, Critical and every level not listed here get AP, Info gets
                    // INFO and Warning gets WARN.
                    switch (severity)
                    {
                        case (byte)MavSeverity.Emergency:
                        case (byte)MavSeverity.Alert:
                        case (byte)MavSeverity.Critical:  
                            currentState.AddMessage(text, "AP");
                            break;
                        case (byte)MavSeverity.Info:
                            currentState.AddMessage(text, "INFO");
                            break;
                        case (byte)MavSeverity.Warning:
                            currentState.AddMessage(text, "WARN");
                            break;
                        default:
                            currentState.AddMessage(text, "AP");
                            break;
                    }

                    break;
                    }

                case MavlinkMessageType.STORAGE_INFORMATION: //261
                    {
                        var stormessage = (message as UasStorageInformation);
                        // Sets the backing field directly, then adds a message built from the
                        // StorageInformation property.
                        currentState._storageInformation = stormessage;
                        currentState.AddMessage("Storage Status: " + currentState.StorageInformation, "GCS");
                    
                        break;
                    }
                case MavlinkMessageType.FLIGHT_INFORMATION: //264
                    {
                        var flightinfo_message = (message as UasFlightInformation);
                        currentState.FlightInformation = flightinfo_message;
                    
                        break;
                    }
                case MavlinkMessageType.MOUNT_ORIENTATION://265
                    {
                        var mo_message = (message as UasMountOrientation);
                        currentState.MountOrientation = mo_message;
                        break;
                    }

            }

            // This clock drives the checks below and moves on every packet that reached the
            // switch, whether or not its type was handled.
            currentState.datetime = DateTime.Now;

            // Warns once per connection, after 20 s connected, when telemetry is live and no
            // GPS_RAW_INT has ever arrived.
            if (!currentState.GpsRawIntReceived && currentState.telemetryLostSeconds <= 3 && currentState.HeartBeat.IsValid)
            {
                if ((currentState.datetime - currentState.connectedTime).TotalSeconds > 20 && noGpsWarningFor != currentState.connectedTime)
                {
                    noGpsWarningFor = currentState.connectedTime;
                    currentState.AddMessage("No GPS connected, check cable!", "GCS");
                }
            }

            // When neither GPS_RAW_INT nor GPS2_RAW has arrived for over 20 seconds, both GPS
            // counters are reset, and this repeats on every packet until GPS data comes back.
            if ((currentState.datetime - currentState.LastGpsUpdate).TotalSeconds > 20)
            {
                currentState.ResetGPS_Count();

                currentState.ResetGPS2_Count();
            }
          }

        /// <summary>
        /// Perform MAV_ACTION
        /// </summary>
        /// <param name="actionid">actionid</param>
        /// <param name="p1"></param>
        /// <returns>True if success</returns>
        public bool DoCommandFast(MavCmd actionid, float p1, float p2, float p3, float p4, float p5, float p6, float p7)
        {
            // Targets the tracked vehicle's sysid and compid.
            return DoCommandFast(sysid, compid, actionid, p1, p2, p3, p4, p5, p6, p7);
        }
        /// <summary>
        /// Sends COMMAND_LONG to the tracked vehicle and, when requireack is set, waits for its
        /// COMMAND_ACK, sending again up to retries times while none comes. The callback, when given,
        /// gets whether the command was accepted, which is also returned. Without requireack it sends
        /// once, like DoCommandFast.
        /// </summary>
        public bool DoCommand(MavCmd actionid, float p1, float p2, float p3, float p4, float p5, float p6, float p7, int retries = 3, Action<bool> callback = null, bool requireack = true)
        {
            if (!requireack)
            {
                return DoCommandFast(actionid, p1, p2, p3, p4, p5, p6, p7);
            }

            UasCommandAck ack = null;
            // The whole send-and-wait runs under the dictionary's lock; Monitor.Wait releases it
            // while waiting, which lets the COMMAND_ACK case take the lock, store the ack and
            // pulse.
            lock (commandAcks)
            {
                // Dropping any earlier ack for this command first keeps a stale reply from ending
                // the wait at once.
                commandAcks.Remove(actionid);
                // Each try sends again and waits up to commandAckTimeout; with the default 3
                // retries that is at most three sends and about 3 seconds. Any ack ends the loop,
                // a rejection included, so a refused command is not resent. With retries 0 nothing
                // is sent and the result is false.
                for (int tries = 0; tries < retries && ack == null; tries++)
                {
                    DoCommandFast(actionid, p1, p2, p3, p4, p5, p6, p7);
                    var deadline = DateTime.Now.AddMilliseconds(commandAckTimeout);
                    // The loop rechecks because a pulse may come from an ack for another command;
                    // the remaining time is recomputed on each pass and floored at 0.
                    while (!commandAcks.TryGetValue(actionid, out ack) && DateTime.Now < deadline)
                    {
                        System.Threading.Monitor.Wait(commandAcks, (int)Math.Max(0, (deadline - DateTime.Now).TotalMilliseconds));
                    }
                }
            }

            // Only MavResult.Accepted counts; no ack or any other result gives false, and the
            // callback gets the same value on the calling thread.
            bool accepted = ack != null && ack.Result == MavResult.Accepted;
            callback?.Invoke(accepted);
            return accepted;
        }

        /// <summary>
        /// Builds a COMMAND_LONG with the seven parameters and sends it when a transport exists; it
        /// returns true in every case.
        /// </summary>
        public bool DoCommandFast(byte sysid, byte compid, MavCmd actionid, float p1, float p2, float p3, float p4, float p5, float p6, float p7)
        {

            var req = new UasCommandLong();

            req.TargetSystem = sysid;
            req.TargetComponent = compid;
            req.Command = actionid;

            req.Param1 = p1;
            req.Param2 = p2;
            req.Param3 = p3;
            req.Param4 = p4;
            req.Param5 = p5;
            req.Param6 = p6;
            req.Param7 = p7;
            

           if (connection != null)
            connection.SendMessage(req);

            return true;
        }

         public bool setFlightModeAndValidate(string modein)
        {

            // Targets the tracked vehicle's sysid and compid.
            return setFlightModeAndValidate(this.sysid, this.compid, modein);
        }

        public bool setFlightModeAndValidate(byte sysid, byte compid, string modein)
        {
            uint base_mode, custom_mode;

            gdGCS.Common.GetModeByName(modein.ToUpper(), out base_mode, out custom_mode);

            // The mode is looked up from the upper-cased name, and DO_SET_MODE with param1 1 goes
            // out only when the lookup yields a base mode above 0.
            if (base_mode > 0 && custom_mode >= 0)
            {
                
                DoCommandFast(sysid, compid, MavCmd.DoSetMode, 1, base_mode, custom_mode, 0, 0, 0, 0);
            }
            
            return false;
            
        }

        /// <summary>
        /// Returns the guided yaw only while the flight mode name contains LOITER or GUIDED,
        /// otherwise NaN, which GoToLocationAction sends as the reposition yaw when no platform yaw
        /// is given.
        /// </summary>
        private float getLoiterYaw()
        {
            if (!(CurrentState.VehicleFlightMode.Contains("LOITER") || CurrentState.VehicleFlightMode.Contains("GUIDED"))) return float.NaN;
            return (float)CurrentState.GuidedPositionYaw;
        }

        private int getDistance(PointLatLngAlt vehiclePosition, PointLatLngAlt targetPosition)
        {
            // Truncates the distance to a whole number.
            return (int)vehiclePosition.GetDistance(targetPosition);
        }

        /// <summary>
        /// Samples terrain every 50 distance units along the straight path, from the vehicle up to
        /// one step short of the target, and reports a collision when a sample plus minHeight
        /// reaches the vehicle's altitude. Example: 320 apart gives 6 steps, samples 0 to 5; under
        /// 50 apart gives 0 steps and no collision. A terrain value of 0 or less ends the check
        /// with no collision, even if later samples would collide.
        /// </summary>
        private bool checkTerrainCollision(PointLatLngAlt vehiclePosition, PointLatLngAlt targetPosition, int minHeight = 50)
        {
            int steps = (int)(vehiclePosition.GetDistance(targetPosition) / 50);
            if (steps == 0)
            {
                return false;
            }
            var lat_step = (float)(targetPosition.Lat - vehiclePosition.Lat) / steps;
            var lng_step = (float)(targetPosition.Lng - vehiclePosition.Lng) / steps;

            float vehicleAltitude = (float)vehiclePosition.Alt;

            for (int i = 0; i < steps; i++)
            {
                float terrainAltitude = (float)srtm.getAltitude(vehiclePosition.Lat + (i * lat_step), vehiclePosition.Lng + (i * lng_step), 16).alt;

                if (terrainAltitude <= 0)
                    return false; // we are in a no-fence zone

                if (terrainAltitude + minHeight >= vehicleAltitude)
                    return true;
            }

            return false;
        }

        private bool checkTerrainRadiusCollision(PointLatLngAlt targetPosition, int radius, int minHeight = 50)
        {
            // Checks 36 points around the target at the given radius, with bearings 0, 10, … 350
            // passed to newpos, against the target's altitude plus minHeight; a terrain value of 0
            // or less also stops this check with no collision.
            float vehicleAltitude = (float)targetPosition.Alt;
            for (int i = 0; i < 360; i += 10)
            {
                PointLatLngAlt newPos = targetPosition.newpos(i, radius);
                float terrainAltitude = (float)srtm.getAltitude(newPos.Lat, newPos.Lng, 16).alt;
                if (terrainAltitude <= 0)
                    return false; // we are in a no-fence zone

                if (terrainAltitude + minHeight >= vehicleAltitude)
                    return true;
            }

            return false;
            
        }

        /// <summary>
        /// Sends a reposition towards targetPosition after a chain of checks; each failed check
        /// returns without sending, and only the unknown-altitude and zero-coordinate cases add a
        /// message.
        /// </summary>
        public void GoToLocationAction(PointLatLng targetPosition, bool askRadius = true, float newAltitude = float.NaN, float platformYaw = float.NaN, float loiterRadius = 0)
        {
            if (!IsConnected) 
                return;
            // An AMSL altitude of 0 or below is taken as the vehicle position not being known yet.
            if (CurrentState.VehicleAltitudeAMSL <= 0)
            {
                CurrentState.AddMessage("Unable to go to location, vehicle position not known.", "GCS");
                return;
            }

            Locationwp newLocation = new Locationwp();
            newLocation.lat = targetPosition.Lat;
            newLocation.lng = targetPosition.Lng;
            // Without newAltitude the current AMSL altitude is kept; otherwise newAltitude is read
            // as height above home, so 100 with a home altitude of 450 gives 550.
            newLocation.alt = float.IsNaN(newAltitude) ? (float)CurrentState.VehicleAltitudeAMSL : (newAltitude + (float)CurrentState.VehicleHomeAltitude);
            newLocation.p4 = float.IsNaN(platformYaw) ? getLoiterYaw() : platformYaw;

            float newRadius = loiterRadius;
            // A target with latitude or longitude exactly 0 is refused.
            if (newLocation.lat == 0 || newLocation.lng == 0)
            {
                CurrentState.AddMessage("Unable to go to location, vehicle loiter location is unknown.", "GCS");
                return;
            }

            PointLatLngAlt vehicleLocation = new PointLatLngAlt(CurrentState.VehicleLatitude, CurrentState.VehicleLongitude, 0);
            PointLatLngAlt targetLocation = new PointLatLngAlt(newLocation.lat, newLocation.lng, 0);
            int trueTargetRange = getDistance(vehicleLocation, targetLocation);
            // A target 2500 away, beyond maxGotoHereDistance, is dropped silently.
            if (trueTargetRange > maxGotoHereDistance)
            {
                return;
            }


            // With askRadius set, a vehicle in the MavVtolState.Fw state is not repositioned at
            // all.
            if (askRadius && CurrentState.VehicleVTOL_Status == (uint)MavVtolState.Fw)
            {
                return;

            }

            // A loiterRadius of 0 means using the current guided radius, which then sizes both the
            // terrain circle check and the command.
            if (loiterRadius == 0)
            {
                newRadius = (float)CurrentState.GuidedPositionRadius;
            }
            
            //Obstacle Collision Alert using terrain data
            bool groundCollisionRiskDetected = false;

            //Check collision risk
            bool routeCollisionCheck = checkTerrainCollision(new PointLatLngAlt(CurrentState.VehicleLatitude, CurrentState.VehicleLongitude, CurrentState.VehicleAltitudeAbs), new PointLatLngAlt(newLocation.lat, newLocation.lng, 0));
            // Both checks use VehicleAltitudeAbs as the flight height: the route check from the
            // vehicle to the target, the radius check around the target at newRadius.
            bool radiusCollisionCheck = checkTerrainRadiusCollision(new PointLatLngAlt(newLocation.lat, newLocation.lng, CurrentState.VehicleAltitudeAbs), (int)newRadius);

            if (routeCollisionCheck || radiusCollisionCheck)
            {
                groundCollisionRiskDetected = true;
                // When a risk is found in the MavVtolState.Fw state the reposition is dropped; in
                // other states it goes ahead with an explicit altitude.
                if (CurrentState.VehicleVTOL_Status == (uint)MavVtolState.Fw)
                {
                    return;
                }
                else
                {
                    float homealt = (float)Utilities.srtm.getAltitude(CurrentState.HomePosition.Latitude, CurrentState.HomePosition.Longitude, 16).alt;

                    float terrain_height_amsl_m = (float)Utilities.srtm.getAltitude(newLocation.lat, newLocation.lng, 16).alt;
                    float target_alt_above_home_m = terrain_height_amsl_m - homealt;
                    float current_alt_above_home_m = CurrentState.VehicleAltitude;

                    if (target_alt_above_home_m > 0 && (current_alt_above_home_m - target_alt_above_home_m) < 35 && CurrentState.VehicleVTOL_Status == (uint)MavVtolState.Fw)
                    {
                        return;
                    }
                }
            }

            // The send runs on a thread-pool task so the caller does not wait, and any exception
            // inside it is swallowed.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    float newAlt = float.NaN;
                        
                    // An altitude is sent only when terrain risk was found, using the target
                    // altitude worked out above; otherwise param7 is NaN.
                    if (groundCollisionRiskDetected)
                    {
                        newAlt = newLocation.alt;
                    }
                    if (DoCommandFast(MavCmd.DoReposition, -1, 1, newRadius, newLocation.p4, (float)newLocation.lat, (float)newLocation.lng, newAlt))
                    {
                        // The stored target gets the same values as the command.
                        CurrentState.SetTargetGlobalInt(newLocation.lat, newLocation.lng, newAlt, newRadius, newLocation.p4);  //only sets the targetlat longitude values
                    }

                        
                }
                catch { }
            });
        }

        /// <summary>
        /// Raised with the system report each time a SYSTEM_REPORT_V2 extension arrives, from
        /// inside packet handling.
        /// </summary>
        public event EventHandler<NvSysReportEventArgs> NvSysReportUpdated;
    }
}

/*
 * Tests MAVConnection by feeding it text script lines through a TestTransport, the way the example
 * host does. Each line holds a message name followed by field=value pairs, with sys= and comp= for
 * the sender. The checks then read CurrentState, ParamList and what the connection sent back,
 * through link.Sent and link.Commands. Every test gets a fresh link and connection from the
 * constructor. DoCommand calls that wait for acknowledgement block, so they run on a worker task.
 * The test feeds COMMAND_ACK only once HostFixture.WaitFor has seen the expected number of sends.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MavLinkNet;
using Xunit;

namespace GimbalControlPlugin.Tests
{
    /// <summary>
    /// MAVConnection fed through a test link with script lines, as the example host feeds it.
    /// </summary>
    public class MAVConnectionTests
    {
        private readonly TestTransport link = new TestTransport();
        private readonly MAVConnection mav;

        public MAVConnectionTests()
        {
            mav = new MAVConnection(link);
            var state = mav.CurrentState;
        }

        private void Feed(params string[] lines)
        {
            foreach (var line in lines)
                link.ReadLine(line);
        }

        [Fact]
        public void TelemetryFillsCurrentState()
        {
            // Worked values. Lat 504500000 at 1e7 scale gives 50.45°. Alt 350000 and RelativeAlt
            // 200000 in millimetres give 350 m and 200 m. CustomMode 12 is expected to read as
            // LOITER. WindX 1 and WindY -2 give a speed of √5 and an expected direction of 296.
            // RSSI 85 from system 51 is expected as RxQuality 50. FlightSwVersion 17564416 is
            // 0x010C0300, which gives 1.12.3. The two STATUSTEXT chunks join into "Ready to fly".
            Feed("HEARTBEAT sys=5 Type=FixedWing Autopilot=Ardupilotmega BaseMode=1 CustomMode=12",
                "GLOBAL_POSITION_INT sys=5 Lat=504500000 Lon=305200000 Alt=350000 RelativeAlt=200000",
                "ATTITUDE sys=5 Yaw=0.5",
                "WIND_COV sys=5 WindX=1 WindY=-2",
                "RADIO_STATUS sys=51 Rssi=85",
                "AUTOPILOT_VERSION sys=5 FlightSwVersion=17564416 FlightCustomVersion=1,2,3,4,5,6,7,8",
                "PARAM_VALUE sys=5 ParamId=WP_RADIUS ParamValue=90 ParamType=Real32 ParamCount=1",
                "STATUSTEXT sys=5 Severity=Info Text=\"Ready to fl\"",
                "STATUSTEXT sys=5 Severity=Info ChunkSeq=1 Text=y");

            var state = mav.CurrentState;
            Assert.Equal(5, mav.sysid);
            Assert.Equal("LOITER", state.VehicleFlightMode);
            Assert.Equal(50.45, state.VehiclePosition.Lat, 6);
            Assert.Equal(350, state.VehicleAltitudeAMSL);
            Assert.Equal(200, state.VehicleAltitude);
            Assert.Equal(0.5f, state.Attitude.Yaw);
            Assert.Equal(296, state.WindDirection);
            Assert.Equal(Math.Sqrt(5), state.WindSpeed, 3);
            Assert.Equal(50, mav.RxQuality);
            Assert.Equal(90, mav.ParamList["WP_RADIUS"].Value);
            Assert.Contains("[INFO]: Firmware hash: 0807060", state.GetMessages());
            Assert.Contains("[INFO]: Firmware version 1.12.3", state.GetMessages());
            Assert.Equal("[INFO]: Ready to fly", state.GetLastMessage());

            // 20 s after connecting with no GPS_RAW_INT, the warning is shown once.
            state.connectedTime = DateTime.Now.AddSeconds(-30);
            // A second heartbeat is fed after the deadline to check that the warning is not added
            // again.
            Feed("HEARTBEAT sys=5", "HEARTBEAT sys=5");
            Assert.Single(state.GetMessages(), m => m == "[GCS]: No GPS connected, check cable!");
        }

        [Fact]
        public void HeartbeatsOfGroundStationsAndOtherComponentsAreIgnored()
        {
            Feed("HEARTBEAT sys=255 Type=FixedWing", "HEARTBEAT sys=9 Type=Gcs", "HEARTBEAT sys=8 comp=100 Type=Camera");

            // Only the autopilot's heartbeat is taken, though its system id 255 is not adopted.
            Assert.Equal(1, mav.sysid);
            // FixedWing can only have come from the sys=255 line, since the other two heartbeats
            // carry Gcs and Camera types.
            Assert.Equal(MavType.FixedWing, mav.CurrentState.HeartBeat.Type);
        }

        [Fact]
        public void ArmingAsksFlightInformationOncePerArming()
        {
            // BaseMode 129 has the armed bit (128) set and 1 has it clear. So the sequence is
            // armed, still armed, disarmed, armed again, which gives two arming edges and two
            // FLIGHT_INFORMATION requests.
            Feed("HEARTBEAT BaseMode=129", "HEARTBEAT BaseMode=129", "HEARTBEAT BaseMode=1", "HEARTBEAT BaseMode=129");

            var requests = link.Commands(MavCmd.RequestMessage);
            Assert.Equal(2, requests.Count);
            Assert.All(requests, r => Assert.Equal((float)MavlinkMessageType.FLIGHT_INFORMATION, r.Param1));
        }

        [Fact]
        public void ZeroGlobalPositionHandsPositionBackToGps()
        {
            // While GLOBAL_POSITION_INT is non-zero, it wins over GPS_RAW_INT: the latitude stays
            // 50.45, not 10.
            Feed("GLOBAL_POSITION_INT Lat=504500000 Lon=305200000",
                "GPS_RAW_INT Lat=100000000 Lon=200000000 FixType=GPS_FIX_TYPE_3D_FIX");
            Assert.Equal(50.45, mav.CurrentState.VehicleLatitude, 6);

            // Once the global position is zero, the no-fix GPS line is expected to leave no trace.
            // The 3D-fix line then supplies latitude 10 and Alt 5000 mm, which is 5 m.
            Feed("GLOBAL_POSITION_INT Lat=0 Lon=0",
                "GPS_RAW_INT Lat=100000000 Lon=200000000 FixType=GPS_FIX_TYPE_NO_FIX",
                "GPS_RAW_INT Lat=100000000 Lon=200000000 Alt=5000 FixType=GPS_FIX_TYPE_3D_FIX");
            Assert.Equal(10, mav.CurrentState.VehicleLatitude, 6);
            Assert.Equal(5, mav.CurrentState.VehicleAltitudeAMSL);
        }

        [Fact]
        public void PingIsAnsweredToItsSender()
        {
            // The reply goes to the ping's own sender (system 9, component 3), not to the vehicle
            // at 7. It echoes TimeUsec and Seq and is the only message sent.
            Feed("HEARTBEAT sys=7", "PING sys=9 comp=3 TimeUsec=1000 Seq=42");

            var reply = Assert.IsType<UasPing>(Assert.Single(link.Sent));
            Assert.Equal(new ulong[] { 1000, 42, 9, 3 }, new ulong[] { reply.TimeUsec, reply.Seq, reply.TargetSystem, reply.TargetComponent });
        }

        [Fact]
        public void CameraReportsFillTheNvState()
        {
            object report = null;
            mav.NvSysReportUpdated += (s, e) => report = e.Report;
            // MessageType 0 carries the system report, 2 the ground crossing and 1 the
            // line-of-sight corners. systemMode 3 is expected to show as trip mode "OBS".
            Feed("V2_EXTENSION MessageType=0 sysReport.systemMode=3 sysReport.activeSensor=1 sysReport.recordingStatus=1 sysReport.fov=25 sysReport.roll=10",
                "V2_EXTENSION MessageType=2 gndCrsReport.gndCrsLat=50.46 gndCrsReport.gndCrsLon=30.53 gndCrsReport.gndCrsAlt=150",
                "V2_EXTENSION MessageType=1 losReport.upperLeftLat=50.1 losReport.upperLeftLon=30.1 losReport.upperRightLat=50.1 losReport.upperRightLon=30.2 losReport.lowerLeftLat=50 losReport.lowerLeftLon=30.1");

            var state = mav.CurrentState;
            Assert.Same(state.NvSysReport, report);
            Assert.True(state.NV_Connected);
            Assert.Equal(new[] { 3, 1, 1 }, new[] { state.NV_Mode, state.NV_SensorState, state.NV_RecState });
            Assert.Equal(new[] { 25f, 10f }, new[] { state.NV_FOV, state.NV_Roll });
            Assert.Equal("OBS", state.TripMode);
            Assert.Equal(new[] { 50.46f, 30.53f, 150f }, new[] { state.gndCrsLat, state.gndCrsLon, state.gndCrsAlt });
            // The lower right corner is at 400 (none), so three corners stand.
            Assert.Equal(new[] { 30.1, 30.2, 30.1 }, state.gimbal_los_points.Select(p => Math.Round(p.Lng, 6)));
        }

        [Fact]
        public void GroundCrossingTakesTerrainAltitudeWhereATileIsKnown()
        {
            // The file is a synthetic SRTM tile of 1201×1201 big-endian 16-bit heights. Only each
            // low byte is set, so every sample is 123 m. Its name N50E030 covers the cell that
            // holds 50.46, 30.53. The reported 150 is expected to be replaced by that terrain
            // height.
            string folder = Path.Combine(Path.GetTempPath(), "srtm-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            var tile = new byte[1201 * 1201 * 2];
            for (int i = 1; i < tile.Length; i += 2)
                tile[i] = 123;
            File.WriteAllBytes(Path.Combine(folder, "N50E030.hgt"), tile);
            string saved = Utilities.srtm.datadirectory;
            Utilities.srtm.datadirectory = folder;
            try
            {
                Feed("V2_EXTENSION MessageType=2 gndCrsReport.gndCrsLat=50.46 gndCrsReport.gndCrsLon=30.53 gndCrsReport.gndCrsAlt=150");
                Assert.Equal(123f, mav.CurrentState.gndCrsAlt);
            }
            finally
            {
                // srtm.datadirectory is static, so it is restored even when the assertion fails.
                Utilities.srtm.datadirectory = saved;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void DoCommandResendsUntilAcknowledged()
        {
            bool? outcome = null;
            // The call allows 3 tries, reports its outcome through the callback, and waits for an
            // acknowledgement. The ack fed after the second send ends it with true and no third
            // send.
            var sending = Task.Run(() => mav.DoCommand(MavCmd.PAYLOAD_POWER, 1, 0, 0, 0, 0, 0, 0, 3, accepted => outcome = accepted, true));
            Assert.True(HostFixture.WaitFor(() => link.Commands(MavCmd.PAYLOAD_POWER).Count == 2));
            Feed("COMMAND_ACK Command=PAYLOAD_POWER Result=Accepted");

            Assert.True(sending.Result);
            Assert.True(outcome);
            Assert.Equal(2, link.Commands(MavCmd.PAYLOAD_POWER).Count);
        }

        [Fact]
        public void DoCommandGivesUpAfterItsTriesOrOnRefusal()
        {
            // With no ack ever fed, the call blocks through both tries and returns false after
            // exactly two sends.
            Assert.False(mav.DoCommand(MavCmd.PAYLOAD_POWER, 0, 0, 0, 0, 0, 0, 0, 2, null, true));
            Assert.Equal(2, link.Commands(MavCmd.PAYLOAD_POWER).Count);

            var sending = Task.Run(() => mav.DoCommand(MavCmd.VTX_CONTROL, 0, 0, 0, 0, 0, 0, 0, 3, null, true));
            Assert.True(HostFixture.WaitFor(() => link.Commands(MavCmd.VTX_CONTROL).Count == 1));
            // A Denied ack after the first send ends the call with false, with no resend.
            Feed("COMMAND_ACK Command=VTX_CONTROL Result=Denied");
            Assert.False(sending.Result);
            Assert.Single(link.Commands(MavCmd.VTX_CONTROL));
        }

        [Fact]
        public void DoCommandWithoutAcknowledgementSendsOnce()
        {
            // With the last argument false, the command goes out once and true comes back without
            // any ack.
            Assert.True(mav.DoCommand(MavCmd.PAYLOAD_POWER, 1, 0, 0, 0, 0, 0, 0, 3, null, false));
            Assert.Single(link.Commands(MavCmd.PAYLOAD_POWER));
        }

        [Fact]
        public void FlightModeByNameSendsSetMode()
        {
            // Mode names are matched regardless of case. "guided" is expected as Param1 1, Param2
            // 1 and custom mode 15. The unknown name sends nothing, so only 2 commands are
            // recorded.
            mav.setFlightModeAndValidate("guided");
            mav.setFlightModeAndValidate("NO_SUCH_MODE");
            mav.setFlightModeAndValidate(9, 2, "loiter");

            var cmds = link.Commands(MavCmd.DoSetMode);
            Assert.Equal(2, cmds.Count);
            Assert.Equal(new[] { 1f, 1f, 15f }, new[] { cmds[0].Param1, cmds[0].Param2, cmds[0].Param3 });
            // The explicit target system and component, 9 and 2, are used, and "loiter" maps to
            // custom mode 12, the same value read as LOITER from heartbeats.
            Assert.Equal(new[] { 9, 2, 12 }, new[] { cmds[1].TargetSystem, cmds[1].TargetComponent, (int)cmds[1].Param3 });
        }

        [Fact]
        public void GoToLocationRepositionsWithinRange()
        {
            Feed("GLOBAL_POSITION_INT Lat=504500000 Lon=305200000 Alt=350000");
            // The target is 0.005° north of the vehicle, about 556 m away. The command goes out
            // asynchronously, so the test polls. NaN goes in Param7 rather than an altitude.
            mav.GoToLocationAction(new GMap.NET.PointLatLng(50.455, 30.52), false);

            Assert.True(HostFixture.WaitFor(() => link.Commands(MavCmd.DoReposition).Count == 1));
            var cmd = link.Commands(MavCmd.DoReposition)[0];
            Assert.Equal(new[] { 50.455f, 30.52f }, new[] { cmd.Param5, cmd.Param6 });
            Assert.True(float.IsNaN(cmd.Param7));
        }

        [Fact]
        public void GoToLocationIsRefusedTooFarOrWithoutPosition()
        {
            // No position line has been fed yet, so the refusal message is the last message.
            mav.GoToLocationAction(new GMap.NET.PointLatLng(50.455, 30.52), false);
            Assert.Equal("[GCS]: Unable to go to location, vehicle position not known.", mav.CurrentState.GetLastMessage());

            Feed("GLOBAL_POSITION_INT Lat=504500000 Lon=305200000 Alt=350000");
            // 0.03° north is about 3.3 km away, and this target is expected to be refused.
            mav.GoToLocationAction(new GMap.NET.PointLatLng(50.48, 30.52), false);
            Feed("HEARTBEAT", "EXTENDED_SYS_STATE VtolState=Fw");
            // The same 556 m target is also refused once a heartbeat and VTOL state Fw have been
            // fed and the last argument is true.
            mav.GoToLocationAction(new GMap.NET.PointLatLng(50.455, 30.52), true);

            // The pause gives any asynchronous reposition time to appear before the test checks
            // that none was sent.
            System.Threading.Thread.Sleep(200);
            Assert.Empty(link.Commands(MavCmd.DoReposition));
        }
    }
}

/*
 * Exercises the plugin's dock, toolbar button, map menus and overlay inside the host fixture the
 * way a user would. Lines passed to f.Feed stand for camera and vehicle reports, and f.Click and
 * raised Control events stand for user input. Each test then checks the commands recorded by
 * f.Link, control state read through f.Ui, or lines the plugin writes to the console. xUnit makes
 * a fresh instance per test, so the constructor runs before each one and brings the camera
 * controls up from a known set of reports. All tests share one fixture and the static MainView and
 * GimbalControl state, so they put back what they change: console writer, LinkLost, dock
 * visibility, the saved joystick flag and joystick control.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using gdGCS;
using GMap.NET;
using MavLinkNet;
using Xunit;

namespace GimbalControlPlugin.Tests
{
    /// <summary>
    /// The dock and the map overlay in the stand-in host, used as a user would.
    /// </summary>
    [Collection("Host")]
    public class DockTests
    {
        /// <summary>
        /// Shared host fixture. Its state carries over from one test to the next, because every
        /// class in the "Host" collection gets the same instance.
        /// </summary>
        private readonly HostFixture f;

        public DockTests(HostFixture fixture)
        {
            f = fixture;
            // The link's record of sent messages is emptied first. Tests count commands exactly,
            // for example with Assert.Single or Count == 1, which only works if the record holds
            // nothing from earlier tests.
            lock (f.Link.Sent)
                f.Link.Sent.Clear();
            // Camera reports: the feedback tick enables the controls.
            f.Feed("GLOBAL_POSITION_INT Lat=504500000 Lon=305200000 Alt=350000",
                "V2_EXTENSION MessageType=0 sysReport.systemMode=0 sysReport.fov=30 sysReport.camera_type=21 sysReport.cam_temp=41.5 sysReport.bit_status=4",
                "V2_EXTENSION MessageType=2 gndCrsReport.gndCrsLat=50.46 gndCrsReport.gndCrsLon=30.53 gndCrsReport.gndCrsAlt=150");
            // The reports are handled asynchronously, so the constructor waits for CameraActions
            // to become enabled rather than reading it once. If they never enable it, every test
            // in the class fails here.
            Assert.True(HostFixture.WaitFor(() => f.Ui(() => Find("CameraActions").Enabled)));
        }

        /// <summary>
        /// Searches nested children too. Indexing [0] throws when no control has that name, so a
        /// renamed control fails the test at this lookup.
        /// </summary>
        internal Control Find(string name) => f.Dock.Controls.Find(name, true)[0];

        /// <summary>
        /// Invokes Control's protected On... method through reflection, so the control's handlers
        /// and any override run as if the event came from the user. The method must be a non-public
        /// instance method taking one EventArgs; otherwise GetMethod yields null and Invoke fails.
        /// </summary>
        private static void Raise(Control control, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        /// <summary>
        /// Matches the exact item Text. First throws when no item matches, which catches a renamed
        /// menu entry.
        /// </summary>
        private static ToolStripItem MenuItem(ContextMenuStrip menu, string text) => menu.Items.Cast<ToolStripItem>().First(i => i.Text == text);

        [Fact]
        public void HostStartBringsUpDockAndOverlay()
        {
            // The plugin's overlay must be the first overlay on the map, ahead of any later ones.
            Assert.Same(f.Plugin.gimbaloverlay, MainView._dockMap.MainMap.Overlays[0]);
            Assert.Same(f.View, f.Ui(() => f.Dock.Parent));
            Assert.Contains(f.Dock.BTN_ToggleJoystick, f.View.TopMenuToolStrip.Items.Cast<ToolStripItem>());
            // The empty text is the separator between the refine entry and the two camera entries,
            // so this fixes both the order and the separator's place.
            Assert.Equal(new[] { "Refine camera position", "", "Point Camera Here", "Loiter here and PTC" }, MainView._dockMap.MapActionsMenu.Items.Cast<ToolStripItem>().Select(i => i.Text));
            Assert.Equal("Point Camera Here", MainView._dockMap.MapPlanningToolsMenu.Items[0].Text);
            Assert.True(f.Plugin.gimbalOverlayTimer.Enabled);
            Assert.True(f.EnabledOnConnect);
        }

        [Fact]
        public void ModeButtonsSendTheModeFiveTimesWithRoiNone()
        {
            // Stow then Pilot. Each click is expected to send its DO_DIGICAM_CONTROL mode command
            // five times and DO_SET_ROI_NONE five times, giving the 5+5 modes and 10 ROI-none
            // commands asserted below.
            f.Click("BTN_CamModeStow");
            f.Click("BTN_CamModePilot");

            var modes = f.Link.Commands(MavCmd.DO_DIGICAM_CONTROL).Where(c => c.Param1 == 0).ToList();
            Assert.Equal(Enumerable.Repeat(0f, 5).Concat(Enumerable.Repeat(4f, 5)), modes.Select(c => c.Param2));
            // Only the Pilot command carries an angle. Param3 holds the negated pilot angle.
            Assert.Equal(-GimbalControl.Colibri.CameraControl.GetPilotAngle(), modes.Last().Param3);
            Assert.Equal(10, f.Link.Commands(MavCmd.DO_SET_ROI_NONE).Count);
        }

        [Fact]
        public void DayIrResendsUntilTheReportMatches()
        {
            // The report is set to the sensor opposite the current flag. The first click therefore
            // asks for the sensor the camera already reports and goes out once. The second asks
            // for the other sensor, which the report never shows, and goes out five times.
            bool wasIr = GimbalControl.Colibri.Camera.SetIrDayStatus;
            f.Feed($"V2_EXTENSION MessageType=0 sysReport.activeSensor={(wasIr ? 0 : 1)}");
            f.Click("BTN_CamModeDayIR");
            Assert.Single(f.Link.Commands(MavCmd.DO_DIGICAM_CONTROL).Where(c => c.Param1 == 3));

            f.Click("BTN_CamModeDayIR");
            var sensor = f.Link.Commands(MavCmd.DO_DIGICAM_CONTROL).Where(c => c.Param1 == 3).Skip(1).ToList();
            Assert.Equal(Enumerable.Repeat(wasIr ? 1f : 0f, 5), sensor.Select(c => c.Param2));
            // Each click flips the flag, so after two clicks it is back where it started.
            Assert.Equal(wasIr, GimbalControl.Colibri.Camera.SetIrDayStatus);
        }

        [Fact]
        public void ZoomKeysStepTheFieldOfViewWithinTheSensorLimits()
        {
            // The state is written directly, without reports, to place the FOV at chosen values
            // before each key. The keys go through the view's OnKeyDown.
            var state = MainView.MavConnection.CurrentState;
            state.NV_SensorState = 0;
            state.NV_FOV = 55;
            f.Ui(() => Raise(f.View, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.PageDown)));
            state.NV_FOV = 30;
            f.Ui(() => Raise(f.View, "OnKeyDown", new KeyEventArgs(Keys.VolumeUp)));
            state.NV_SensorState = 1;
            state.NV_FOV = 12;
            f.Ui(() => Raise(f.View, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.PageUp)));

            // Traced: sensor 0 at 55 with Ctrl+PageDown gives 60, at 30 with VolumeUp gives 20,
            // and sensor 1 at 12 with Ctrl+PageUp gives 8.
            Assert.Equal(new[] { 60f, 20f, 8f }, f.Link.Commands(MavCmd.DO_DIGICAM_CONTROL).Where(c => c.Param1 == 4).Select(c => c.Param2));
        }

        [Fact]
        public void PointCameraHereSendsTheRegionOfInterest()
        {
            // MouseDownStart is the map point the planning menu acts on, so setting it stands in
            // for a right click at 50.47, 30.54.
            MainView._dockMap.GDMap.MouseDownStart = new PointLatLng(50.47, 30.54);
            f.Ui(() => MenuItem(MainView._dockMap.MapPlanningToolsMenu, "Point Camera Here").PerformClick());

            // The ROI is sent off the UI thread, hence the wait. Two copies are expected, both
            // carrying the point in Param5 and Param6 as floats.
            Assert.True(HostFixture.WaitFor(() => f.Link.Commands(MavCmd.DO_SET_ROI_LOCATION).Count == 2));
            Assert.All(f.Link.Commands(MavCmd.DO_SET_ROI_LOCATION), c => Assert.Equal(new[] { 50.47f, 30.54f }, new[] { c.Param5, c.Param6 }));
            Assert.Equal(NextVisionControl.ColibriCamera.NvSystemModes.NASA, GimbalControl.Colibri.Camera.CameraMode);
        }

        [Fact]
        public void RefinePositionTakesOneClickAndRefusesOver10Km()
        {
            var state = MainView.MavConnection.CurrentState;
            var map = MainView._dockMap.MainMap;
            var log = new StringWriter();
            // The plugin's messages are read back from the console, so it is captured here and
            // always restored in finally, even when an assertion fails.
            var console = Console.Out;
            Console.SetOut(log);
            try
            {
                // The ground point from the constructor is 50.46, 30.53. A click at 50.6 lies
                // 0.14° north, about 15.6 km, and is refused. A click at 50.47 lies 0.01° north,
                // about 1112 m, and is sent.
                foreach (var centre in new[] { new PointLatLng(50.6, 30.53), new PointLatLng(50.47, 30.53) })
                {
                    f.Ui(() =>
                    {
                        map.Position = centre;
                        MenuItem(MainView._dockMap.MapActionsMenu, "Refine camera position").PerformClick();
                        // The menu item arms a single pick. The second mouse down must change
                        // nothing, which the three-line log assertion below checks.
                        Raise(map, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, map.Width / 2, map.Height / 2, 0));
                        Raise(map, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, map.Width / 2, map.Height / 2, 0));
                    });
                }
                // With the ground latitude at 400, the next pick is expected to log "No valid
                // camera location", wherever the click lands.
                state.gndCrsLat = 400;
                f.Ui(() =>
                {
                    MenuItem(MainView._dockMap.MapActionsMenu, "Refine camera position").PerformClick();
                    Raise(map, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                });
            }
            finally
            {
                Console.SetOut(console);
            }

            var lines = log.ToString().Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            // Exact order matters: too large, then sent, then no valid location. The
            // refined-position line is left out here and checked separately.
            Assert.Equal(new[] { "LOG [GCS] Camera Refine Position too large: 15.6km", "LOG [GCS] Camera Refine Position by: 1112m sent", "LOG [GCS] Refine Position:No valid camera location" },
                lines.Where(l => !l.Contains("Refined position")));
            // The vehicle moves by the 1112 m from the ground point to the click: north of 50.45, 30.52.
            var refined = lines.Single(l => l.Contains("Refined position")).Split(' ').Skip(4).Select(t => double.Parse(t, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            // Compared rounded to four decimal places.
            Assert.Equal(50.46, refined[0], 4);
            Assert.Equal(30.52, refined[1], 4);
        }

        [Fact]
        public void FeedbackTickFollowsTheCameraReports()
        {
            f.Feed("V2_EXTENSION MessageType=0 sysReport.systemMode=0 sysReport.pitch=-30 sysReport.fov=25 sysReport.camera_type=21 sysReport.cam_temp=41.5 sysReport.bit_status=4");
            // The pitch reaches the indicator, and the Stow button turns green for system mode 0.
            // Both come from the next feedback tick, hence the wait.
            Assert.True(HostFixture.WaitFor(() => f.Ui(() => Find("BTN_CamModeStow").BackColor == Color.Green && f.Dock.gimbalMavIndication.CamPitch == -30)));
            // The ground-course labels come from the report fed by the constructor: degrees to
            // five decimals, altitude to one decimal with " m".
            Assert.Equal(new[] { "50.46000", "30.53000", "150.0 m" }, f.Ui(() => new[] { Find("GND_CRS_Lat_Value").Text, Find("GND_CRS_Lon_Value").Text, Find("GND_CRS_Alt_Value").Text }));
            string tip = f.Ui(() => f.Dock.toolTip.GetToolTip(Find("BTN_CamInfo")));
            // Newlines are replaced by "|" so the whole tooltip is compared at once. cpu_temp was
            // never fed and shows 0.0.
            Assert.Equal("Camera type: Colibri-2|System mode: STOW|CAM Temp(C): 41.5|CPU Temp(C): 0.0|BIT Report: Day sensor|", tip.Replace(Environment.NewLine, "|"));

            // Backdating the last camera message makes the reports look stale, so a later tick
            // must disable the camera controls again.
            MainView.MavConnection.CurrentState.nextvisionMessageSeen = DateTime.MinValue;
            Assert.True(HostFixture.WaitFor(() => f.Ui(() => !Find("CameraActions").Enabled)));
        }

        [Fact]
        public void OverlayDrawsTheLosFootprintAndClearsWhenHidden()
        {
            f.Feed("V2_EXTENSION MessageType=1 losReport.upperLeftLat=50.47 losReport.upperLeftLon=30.52 losReport.upperRightLat=50.47 losReport.upperRightLon=30.54 losReport.lowerRightLat=50.45 losReport.lowerRightLon=30.54 losReport.lowerLeftLat=50.45 losReport.lowerLeftLon=30.52");
            var overlay = f.Plugin.gimbaloverlay;
            // The collections are copied with ToArray before searching, because the tick changes
            // them on the UI thread while this thread reads them.
            Assert.True(HostFixture.WaitFor(() => overlay.Polygons.ToArray().Any(p => p.Name == "Los")));
            Assert.Equal(4, overlay.Polygons.First(p => p.Name == "Los").Points.Count);
            Assert.Contains(overlay.Polygons.ToArray(), p => p.Name == "Cone");
            // The marker is compared at the ground-course point built from floats, since the
            // report fields are float.
            Assert.Contains(overlay.Markers.ToArray(), m => m is GMap.NET.WindowsForms.Markers.GMapMarkerPTC && m.Position == new PointLatLng(50.46f, 30.53f));

            // The tick changes the overlay on the UI thread, where the map paints it.
            int uiThread = f.Ui(() => Thread.CurrentThread.ManagedThreadId);
            var changedOn = new ConcurrentQueue<int>();
            NotifyCollectionChangedEventHandler record = (s, e) => changedOn.Enqueue(Thread.CurrentThread.ManagedThreadId);
            overlay.Markers.CollectionChanged += record;
            // More than two changes are awaited, so that several ticks are recorded before the
            // handler is removed.
            Assert.True(HostFixture.WaitFor(() => changedOn.Count > 2));
            overlay.Markers.CollectionChanged -= record;
            Assert.All(changedOn, id => Assert.Equal(uiThread, id));

            f.Ui(() => f.Dock.Visible = false);
            // Hiding the dock must empty both the polygons and the markers.
            Assert.True(HostFixture.WaitFor(() => overlay.Polygons.Count == 0 && overlay.Markers.Count == 0));
            f.Ui(() => f.Dock.Visible = true);
            // The dock is shown again and a LOS report with the default corner values is fed,
            // replacing the footprint so later tests do not see it.
            f.Feed("V2_EXTENSION MessageType=1");
        }

        [Fact]
        public void PowerAndVtxButtonsSendTheirCommands()
        {
            f.Click("BTN_PayloadOn");
            Assert.True(HostFixture.WaitFor(() => f.Link.Commands(MavCmd.PAYLOAD_POWER).Count == 1));
            // The power command is acknowledged before the VTX click.
            f.Feed("COMMAND_ACK Command=PAYLOAD_POWER Result=Accepted");
            f.Click("BTN_VTX_Off");

            Assert.True(HostFixture.WaitFor(() => f.Link.Commands(MavCmd.VTX_CONTROL).Count == 1));
            // The VTX Off command carries 353 in Param1, and the earlier Payload On carried 1.
            Assert.Equal(353f, f.Link.Commands(MavCmd.VTX_CONTROL)[0].Param1);
            Assert.Equal(1f, f.Link.Commands(MavCmd.PAYLOAD_POWER)[0].Param1);

            // With the link lost, the failures are logged and the program goes on.
            var log = new StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            // With the link marked lost, both clicks must only log their failure. finally clears
            // the flag and restores the console so later tests can send again.
            f.Link.LinkLost = true;
            try
            {
                f.Click("BTN_PayloadOff");
                f.Click("BTN_VTX_On");
                Assert.True(HostFixture.WaitFor(() => log.ToString().Contains("LOG DockJoystick. PayloadOff_Click link lost") && log.ToString().Contains("LOG DockJoystick. VTX_On Click link lost")));
            }
            finally
            {
                f.Link.LinkLost = false;
                Console.SetOut(console);
            }
        }

        [Fact]
        public void ThemeSwitchRecoloursTheIndicator()
        {
            // Dark mode (false) gives a grey outline of 50,50,50 and light mode a white one. The
            // test ends in light mode.
            f.Ui(() => MainView.SwitchColorMode(false));
            Assert.Equal(Color.FromArgb(50, 50, 50), f.Dock.gimbalMavIndication.OutlineColor);
            f.Ui(() => MainView.SwitchColorMode(true));
            Assert.Equal(Color.White, f.Dock.gimbalMavIndication.OutlineColor);
        }

        [Fact]
        public void ToolbarButtonGivesTheJoystickTheCameraUntilUnplugged()
        {
            // A connected device with three centred axes and no buttons pressed. The row count is
            // taken now so the new track point can be counted.
            JoystickDevice.Current.Set("Joystick", true, new float[3], new int[0]);
            int rows = f.Ui(() => f.Dock.GimbalTrackPoints.Items.Count);
            f.Ui(() => f.Dock.BTN_ToggleJoystick.PerformClick());
            Assert.True(GimbalControl.Colibri.IsCameraControlEnabled);

            // Closing the host saves that the joystick was active and takes the camera back from
            // it. The flag is then reset and saved so that later runs start without it.
            f.Plugin.RunOnClose();
            Assert.True(GimbalControlPlugin.Properties.Settings.Default.JoysickWasActive);
            Assert.False(GimbalControl.Colibri.IsCameraControlEnabled);
            GimbalControlPlugin.Properties.Settings.Default.JoysickWasActive = false;
            GimbalControlPlugin.Properties.Settings.Default.Save();
            // This click hands the camera back to the joystick after the close above.
            f.Ui(() => f.Dock.BTN_ToggleJoystick.PerformClick());

            // Half deflection on the first axis with button 5 pressed is expected to send one
            // mount command and add one track point row.
            f.Feed("JOYSTICK axes=0.5,0,0 buttons=5");
            Assert.Single(f.Link.Commands(MavCmd.DO_MOUNT_CONTROL));
            Assert.True(HostFixture.WaitFor(() => f.Ui(() => f.Dock.GimbalTrackPoints.Items.Count) == rows + 1));

            // Unplugging ends joystick control. Plugging back in with centred axes and no buttons
            // must not hand the camera back or send another mount command.
            f.Feed("JOYSTICK connected=false", "JOYSTICK connected=true axes=0,0,0 buttons=");
            Assert.False(GimbalControl.Colibri.IsCameraControlEnabled);
            Assert.Single(f.Link.Commands(MavCmd.DO_MOUNT_CONTROL));
        }

        [Fact]
        public void GearOpensTheSettingsAndRestoresControlWhenClosed()
        {
            f.Ui(() => f.Dock.BTN_ToggleJoystick.PerformClick());
            Assert.True(GimbalControl.Colibri.IsCameraControlEnabled);
            // The gear button reacts to a mouse click, so OnMouseClick is raised rather than
            // calling PerformClick.
            f.Ui(() => Raise(f.Dock.BTN_JoystickSettings, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0)));
            var document = f.Ui(() => Application.OpenForms["NextVisionSettingsTool"]);
            Assert.IsType<GimbalJoystickConfig>(f.Ui(() => document.Controls[0]));
            // While the settings form is open, the joystick gives up the camera.
            Assert.False(GimbalControl.Colibri.IsCameraControlEnabled);

            f.Ui(() => document.Close());
            // Control returns after the form closes, which is waited for. The final click turns it
            // off again so the next test starts without joystick control.
            Assert.True(HostFixture.WaitFor(() => GimbalControl.Colibri.IsCameraControlEnabled));
            f.Ui(() => f.Dock.BTN_ToggleJoystick.PerformClick());
            Assert.False(GimbalControl.Colibri.IsCameraControlEnabled);
        }
    }
}

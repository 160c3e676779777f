using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using gdGCS;
using GimbalControlPlugin.Properties;
using JoystickControlApi;
using MavLinkNet;
using NextVisionControl;
using Xunit;

namespace GimbalControlPlugin.Tests
{
    /// <summary>
    /// The joystick camera API on a link of its own, driven through the stand-in joystick device.
    /// </summary>
    [Collection("Host")]
    public class JoystickControlTests : IDisposable
    {
        /// <summary>
        /// Settings.Default is shared, and the tests change JoystickName and PilotAngle, so the
        /// values from before the test are kept here and saved back in Dispose.
        /// </summary>
        private readonly string savedName = Settings.Default.JoystickName;
        private readonly float savedAngle = Settings.Default.PilotAngle;
        private readonly TestTransport link = new TestTransport();
        private readonly MAVConnection mav;
        private readonly GimbalControlApi api;

        public JoystickControlTests()
        {
            JoystickDevice.Current.Set("Joystick", true, new float[3], new int[0]);
            // A saved name with no matching device leaves the API reporting "(not connected)" and
            // sending nothing, as SavedConfigurationIsReadBack shows, so the name is cleared to
            // keep the other tests on the "Joystick" device.
            Settings.Default.JoystickName = "";
            mav = new MAVConnection(link);
            api = new GimbalControlApi(null, false);
            // As the dock does: each joystick update goes to UpdateCamera.
            api.CameraControl.gotJoystickUpdate += (s, e) => api.UpdateCamera(mav);
        }

        public void Dispose()
        {
            // Turning control off stops later device changes made by other tests from reaching
            // this test's connection.
            api.DisableCameraControl();
            Settings.Default.JoystickName = savedName;
            Settings.Default.PilotAngle = savedAngle;
            Settings.Default.Save();
            JoystickDevice.Current.Set("Joystick", true, new float[3], new int[0]);
        }

        /// <summary>
        /// The axes are given in the order pan, tilt, zoom. Each Set delivers its update before the
        /// next line runs, so assertions can follow straight after.
        /// </summary>
        private static void Stick(float pan, float tilt, float zoom, params int[] buttons)
        {
            JoystickDevice.Current.Set("Joystick", true, new[] { pan, tilt, zoom }, buttons);
        }

        private List<UasCommandLong> Mount => link.Commands(MavCmd.DO_MOUNT_CONTROL);

        [Fact]
        public void UpdatesArriveOnlyWhileEnabled()
        {
            int updates = 0;
            api.CameraControl.gotJoystickUpdate += (s, e) => updates++;

            // The deflection before enabling produces no update. Only the 0.6 move counts, because
            // the 0.7 move comes after control is disabled.
            Stick(0.5f, 0, 0);
            api.EnableCameraControl();
            Assert.True(api.IsCameraControlEnabled);
            Stick(0.6f, 0, 0);
            api.DisableCameraControl();
            Assert.False(api.IsCameraControlEnabled);
            Stick(0.7f, 0, 0);

            Assert.Equal(1, updates);
            Assert.Single(Mount);
        }

        [Fact]
        public void StickMoveSendsGimbalCommandOnce()
        {
            // The ground-crossing altitude on the connection's state becomes Param4 of the mount
            // command.
            mav.CurrentState.gndCrsAlt = 123;
            api.EnableCameraControl();

            Stick(0.5f, -0.3f, 0.8f);
            // The second, identical reading sends nothing. The zoom of 0.8 is expected to go out
            // as 1 in Param3.
            Stick(0.5f, -0.3f, 0.8f);

            var cmd = Assert.Single(Mount);
            Assert.Equal(new[] { 0.5f, -0.3f, 1f, 123f }, new[] { cmd.Param1, cmd.Param2, cmd.Param3, cmd.Param4 });
        }

        [Fact]
        public void SmallDeflectionSendsNothing()
        {
            api.EnableCameraControl();

            // Pan 0.05, tilt -0.09 and zoom 0.4 are all expected to send nothing at all, not even
            // a mount command.
            Stick(0.05f, -0.09f, 0.4f);

            Assert.Empty(link.Sent);
        }

        [Fact]
        public void ReturnToCentreStartsTrackingOnce()
        {
            api.CameraControl.DoAutoTracking = true;
            api.EnableCameraControl();

            // The deflection and the first return to centre each send a mount command, 2 in all.
            // Only the first centred reading switches the camera to TRACKING. The repeated centre
            // sends nothing more.
            Stick(0.5f, 0, 0);
            Stick(0, 0, 0);
            Stick(0, 0, 0);

            var mode = Assert.Single(link.Commands(MavCmd.DO_DIGICAM_CONTROL));
            Assert.Equal(0f, mode.Param1);
            Assert.Equal((float)ColibriCamera.NvSystemModes.TRACKING, mode.Param2);
            Assert.Equal(ColibriCamera.NvSystemModes.TRACKING, api.Camera.CameraMode);
            Assert.Equal(2, Mount.Count);
        }

        [Fact]
        public void NewButtonPressesAreReported()
        {
            var pressed = new List<List<int>>();
            api.OnJoystickButtonPressed += (s, e) => pressed.Add(e);
            api.EnableCameraControl();

            // Button 2 is reported on its first reading. When 2 and 5 are held only 5 is new, and
            // releasing every button reports nothing.
            Stick(0, 0, 0, 2);
            Stick(0, 0, 0, 2, 5);
            Stick(0, 0, 0);

            Assert.Equal(new[] { "2", "5" }, pressed.Select(p => string.Join(",", p)));
        }

        [Fact]
        public void UnpluggingRaisesDisconnected()
        {
            bool disconnected = false;
            api.CameraControl.joystickDisconnected += (s, e) => disconnected = true;
            api.EnableCameraControl();

            JoystickDevice.Current.Set("Joystick", false, new float[0], new int[0]);

            Assert.True(disconnected);
        }

        [Fact]
        public void SavedConfigurationIsReadBack()
        {
            Settings.Default.JoystickName = "Pad 2";
            // The form is expected to select the saved name and to list the connected "Joystick".
            // By the time it is disposed, the new pilot angle has reached Settings.Default.
            using (var config = new GimbalJoystickConfig())
            {
                var combo = (ComboBox)config.Controls.Find("CMB_Joystick", true)[0];
                Assert.Equal("Pad 2", combo.SelectedItem);
                Assert.Contains("Joystick", combo.Items.Cast<string>());
                ((NumericUpDown)config.Controls.Find("NUM_PilotAngle", true)[0]).Value = 45;
            }
            Assert.Equal(45f, Settings.Default.PilotAngle);

            // The loaded name "Pad 2" matches no connected device, so the stick move is sent
            // nowhere. Once a connected "Pad 2" appears, even with null axes and buttons, the
            // "(not connected)" suffix goes away.
            api.LoadCameraControlConfig();
            api.EnableCameraControl();
            Stick(0.5f, 0, 0);

            Assert.Equal(45f, api.CameraControl.GetPilotAngle());
            Assert.Equal("Pad 2 (not connected)", api.CameraControl.GetName());
            Assert.Empty(link.Sent);
            JoystickDevice.Current.Set("Pad 2", true, null, null);
            Assert.Equal("Pad 2", api.CameraControl.GetName());
        }
    }
}

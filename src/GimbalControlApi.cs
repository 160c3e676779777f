using System;
using System.Collections.Generic;
using System.Linq;
using gdGCS;
using GimbalControlPlugin;
using MavLinkNet;
using NextVisionControl;
using Settings = GimbalControlPlugin.Properties.Settings;

namespace JoystickControlApi
{
    /// <summary>
    /// The camera API the plug-in holds in GimbalControl.Colibri: the camera's state, the joystick
    /// camera control, and the gimbal commands the joystick produces.
    /// </summary>
    public class GimbalControlApi
    {
        /// <summary>Axis deflections smaller than this count as centred.</summary>
        private const float DeadZone = 0.1f;
        /// <summary>The zoom axis must pass this to zoom in or out.</summary>
        private const float ZoomThreshold = 0.5f;

        private readonly object updateLock = new object();

        public ColibriCamera Camera { get; } = new ColibriCamera();
        public GimbalCameraControl CameraControl { get; } = new GimbalCameraControl();
        public bool IsCameraControlEnabled => CameraControl.Enabled;

        /// <summary>
        /// Raised with the numbers (from 1) of the joystick buttons newly pressed since the last
        /// joystick update. It comes on the thread that updated the joystick.
        /// </summary>
        public event EventHandler<List<int>> OnJoystickButtonPressed;

        /// <param name="args">The host's start-up arguments (may be null; not used here).</param>
        /// <param name="enableOnStart">Turns joystick camera control on at once.</param>
        public GimbalControlApi(string[] args, bool enableOnStart)
        {
            CameraControl.gotJoystickUpdate += CameraControl_gotJoystickUpdate;
            LoadCameraControlConfig();
            if (enableOnStart)
                EnableCameraControl();
        }

        public void EnableCameraControl() => CameraControl.Enable();

        public void DisableCameraControl() => CameraControl.Disable();

        /// <summary>
        /// Reads the saved joystick name and pilot angle into the camera control and refreshes the
        /// gear's tooltip.
        /// </summary>
        public void LoadCameraControlConfig()
        {
            CameraControl.JoystickName = Settings.Default.JoystickName ?? "";
            CameraControl.PilotAngle = Settings.Default.PilotAngle;
            GimbalControl.Instance?.UpdateJoystickTooltip();
        }

        /// <summary>
        /// Turns the joystick position into the camera's gimbal command (pan rate, tilt rate, zoom
        /// direction) and sends it when it differs from the last one sent. With auto tracking on,
        /// the first return to centre after a move puts the camera in tracking mode.
        /// </summary>
        public void UpdateCamera(MAVConnection mav)
        {
            if (mav == null || !IsCameraControlEnabled)
                return;

            lock (updateLock)
            {
                float[] axes = CameraControl.Axes;
                float roll = ApplyDeadZone(AxisAt(axes, 0));
                float pitch = ApplyDeadZone(AxisAt(axes, 1));
                float zoomAxis = AxisAt(axes, 2);
                int zoom = zoomAxis < -ZoomThreshold ? -1 : zoomAxis > ZoomThreshold ? 1 : 0;

                if (roll != CameraControl.SentRoll || pitch != CameraControl.SentPitch || zoom != CameraControl.SentZoom)
                {
                    mav.DoCommandFast(MavCmd.DO_MOUNT_CONTROL, roll, pitch, zoom, mav.CurrentState.gndCrsAlt, 0, 0, 0);
                    CameraControl.SentRoll = roll;
                    CameraControl.SentPitch = pitch;
                    CameraControl.SentZoom = zoom;
                }

                bool centred = roll == 0 && pitch == 0 && zoom == 0;
                if (!centred)
                {
                    CameraControl.MovedSinceCentre = true;
                }
                else if (CameraControl.MovedSinceCentre)
                {
                    CameraControl.MovedSinceCentre = false;
                    if (CameraControl.DoAutoTracking)
                    {
                        Camera.CameraMode = ColibriCamera.NvSystemModes.TRACKING;
                        mav.DoCommandFast(MavCmd.DO_DIGICAM_CONTROL, 0, (float)ColibriCamera.NvSystemModes.TRACKING, 0, 0, 0, 0, 0);
                    }
                }
            }
        }

        private static float AxisAt(float[] axes, int index) =>
            axes != null && index < axes.Length && !float.IsNaN(axes[index]) ? axes[index] : 0f;

        private static float ApplyDeadZone(float value) => Math.Abs(value) < DeadZone ? 0f : value;

        /// <summary>
        /// Finds the buttons pressed since the previous update and reports them.
        /// </summary>
        private void CameraControl_gotJoystickUpdate(object sender, EventArgs e)
        {
            List<int> pressed = CameraControl.Buttons.Except(CameraControl.PreviousButtons).ToList();
            if (pressed.Count > 0)
                OnJoystickButtonPressed?.Invoke(this, pressed);
        }
    }

    /// <summary>
    /// Follows the joystick used for the camera (the host's device, gdGCS.JoystickDevice.Current)
    /// while enabled, and reports its changes and its loss.
    /// </summary>
    public class GimbalCameraControl
    {
        private const string NotConnectedSuffix = " (not connected)";

        /// <summary>Raised on each change of the joystick's axes or buttons while enabled.</summary>
        public event EventHandler gotJoystickUpdate;
        /// <summary>Raised when the joystick goes away while enabled.</summary>
        public event EventHandler joystickDisconnected;

        /// <summary>When on, the camera goes to tracking mode once the stick returns to centre.</summary>
        public bool DoAutoTracking { get; set; }

        internal bool Enabled { get; private set; }
        /// <summary>The configured joystick name; empty means whichever device the host has.</summary>
        internal string JoystickName { get; set; } = "";
        internal float PilotAngle { get; set; }

        /// <summary>The joystick's axes (-1..1) and pressed buttons (from 1) at the last update.</summary>
        internal float[] Axes { get; private set; } = new float[0];
        internal int[] Buttons { get; private set; } = new int[0];
        /// <summary>The pressed buttons at the update before the last one.</summary>
        internal int[] PreviousButtons { get; private set; } = new int[0];

        /// <summary>The last gimbal command sent, and whether the stick left centre since.</summary>
        internal float SentRoll { get; set; }
        internal float SentPitch { get; set; }
        internal int SentZoom { get; set; }
        internal bool MovedSinceCentre { get; set; }

        private static JoystickDevice Device => JoystickDevice.Current;

        /// <summary>
        /// The name of the joystick in use, with " (not connected)" when it is not there.
        /// </summary>
        public string GetName()
        {
            string name = string.IsNullOrEmpty(JoystickName) ? Device.Name : JoystickName;
            return IsDeviceInUse() && Device.Connected ? name : name + NotConnectedSuffix;
        }

        public float GetPilotAngle() => PilotAngle;

        internal void Enable()
        {
            if (Enabled)
                return;
            // Buttons already held when control starts are not counted as presses.
            Buttons = PreviousButtons = IsDeviceInUse() ? Device.Buttons : new int[0];
            Enabled = true;
            Device.Changed += Device_Changed;
        }

        internal void Disable()
        {
            Device.Changed -= Device_Changed;
            Enabled = false;
        }

        /// <summary>
        /// A configured name that differs from the device's name means the device is not ours.
        /// </summary>
        private bool IsDeviceInUse() =>
            string.IsNullOrEmpty(JoystickName) || string.Equals(JoystickName, Device.Name, StringComparison.Ordinal);

        private void Device_Changed(object sender, EventArgs e)
        {
            if (!Enabled || !IsDeviceInUse())
                return;

            if (!Device.Connected)
            {
                joystickDisconnected?.Invoke(this, EventArgs.Empty);
                return;
            }

            Take(Device.Axes, Device.Buttons);
            gotJoystickUpdate?.Invoke(this, EventArgs.Empty);
        }

        private void Take(float[] axes, int[] buttons)
        {
            PreviousButtons = Buttons;
            Axes = (float[])axes.Clone();
            Buttons = (int[])buttons.Clone();
        }
    }
}

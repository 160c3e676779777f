/*
 * Builds the joystick settings window: a device list, a pilot-angle box and a button grid. These
 * are first filled from Settings.Default and the host's current joystick, then wired so that each
 * user edit writes its setting and saves. The window also listens to
 * JoystickDevice.Current.Changed, and each change is posted to the UI thread, where ShowDevice
 * lights the pressed buttons and adds any new device name. The listener is removed when the handle
 * is destroyed for good or the window is disposed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DarkUI.Controls;
using DarkUI.Docking;
using gdGCS;
using GimbalControlPlugin.Properties;

namespace GimbalControlPlugin
{
    /// <summary>
    /// The joystick settings document the gear opens: which joystick moves the camera, the pilot
    /// angle, and the joystick's buttons as they are pressed. Every change is saved at once.
    /// </summary>
    public class GimbalJoystickConfig : DarkToolWindow
    {
        private readonly ComboBox joystickCombo;
        private readonly NumericUpDown pilotAngle;
        private readonly ButtonsGridControl buttonsGrid;

        public GimbalJoystickConfig()
        {
            DockText = "Gimbal Joystick";
            DefaultDockArea = DarkDockArea.Document;
            SerializationKey = "GimbalJoystickConfig";
            Name = "GimbalJoystickConfig";
            Size = new Size(260, 200);

            joystickCombo = new ComboBox
            {
                Name = "CMB_Joystick",
                DropDownStyle = ComboBoxStyle.DropDownList,
                FlatStyle = FlatStyle.Flat,
                BackColor = DarkUI.Config.Colors.LightBackground,
                ForeColor = DarkUI.Config.Colors.LightText,
                Location = new Point(100, 6),
                Width = 150,
            };
            pilotAngle = new NumericUpDown
            {
                Name = "NUM_PilotAngle",
                Minimum = 0,
                Maximum = 90,
                BackColor = DarkUI.Config.Colors.LightBackground,
                ForeColor = DarkUI.Config.Colors.LightText,
                BorderStyle = BorderStyle.FixedSingle,
                Location = new Point(100, 34),
                Width = 60,
            };
            buttonsGrid = new ButtonsGridControl
            {
                Name = "GRID_Buttons",
                OutlineColor = DarkUI.Config.Colors.LightText,
                Location = new Point(8, 78),
                Size = new Size(212, 98),
            };

            var content = new Panel { Dock = DockStyle.Fill };
            content.Controls.Add(Label("Joystick", 9));
            content.Controls.Add(joystickCombo);
            content.Controls.Add(Label("Pilot angle, °", 37));
            content.Controls.Add(pilotAngle);
            content.Controls.Add(Label("Buttons", 60));
            content.Controls.Add(buttonsGrid);
            Controls.Add(content);

            // The handlers are attached after filling, so filling saves nothing.
            string device = JoystickDevice.Current.Name;
            string saved = Settings.Default.JoystickName;
            // The current device is always listed first. A saved name that differs from it is
            // listed second and selected: device "A" with saved "B" gives the items A, B with B
            // chosen, while an empty saved name selects the device.
            joystickCombo.Items.Add(device);
            if (!string.IsNullOrEmpty(saved) && saved != device)
                joystickCombo.Items.Add(saved);
            joystickCombo.SelectedItem = string.IsNullOrEmpty(saved) ? device : saved;
            // NumericUpDown throws when Value lies outside 0..90, so the saved angle is clamped
            // first: a saved 120 shows as 90 while the stored 120 is left as it is.
            pilotAngle.Value = (decimal)Math.Max(0f, Math.Min(90f, Settings.Default.PilotAngle));
            joystickCombo.SelectedIndexChanged += JoystickCombo_SelectedIndexChanged;
            pilotAngle.ValueChanged += PilotAngle_ValueChanged;

            // Shows the buttons already held when the window opens, before any device change
            // arrives.
            ShowDevice();
            JoystickDevice.Current.Changed += Device_Changed;
        }

        private static DarkLabel Label(string text, int y) =>
            new DarkLabel { Text = text, AutoSize = true, Location = new Point(8, y) };

        private void JoystickCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A list with no selection gives null here, and returning keeps the saved name instead
            // of storing null.
            if (joystickCombo.SelectedItem == null)
                return;
            // The camera control takes the name from the settings in LoadCameraControlConfig, not
            // from this handler.
            Settings.Default.JoystickName = (string)joystickCombo.SelectedItem;
            Settings.Default.Save();
        }

        private void PilotAngle_ValueChanged(object sender, EventArgs e)
        {
            Settings.Default.PilotAngle = (float)pilotAngle.Value;
            Settings.Default.Save();
        }

        /// <summary>
        /// The device changes on the thread that reads it, so the display is updated on the UI
        /// thread.
        /// </summary>
        private void Device_Changed(object sender, EventArgs e)
        {
            // BeginInvoke needs a window handle, so changes that arrive before the handle exists
            // are skipped.
            if (!IsHandleCreated)
                return;
            try
            {
                // BeginInvoke queues ShowDevice without waiting, so the device's thread is not
                // held up by painting.
                BeginInvoke(new MethodInvoker(ShowDevice));
            }
            catch (InvalidOperationException)
            {
                // The handle went away in between; there is nothing left to show.
            }
        }

        /// <summary>
        /// Lights the device's pressed buttons and lists its name if it is new.
        /// </summary>
        private void ShowDevice()
        {
            JoystickDevice device = JoystickDevice.Current;
            // Names are only ever added, so a device seen once stays selectable after it goes
            // away.
            if (!joystickCombo.Items.Contains(device.Name))
                joystickCombo.Items.Add(device.Name);

            // There is one slot per grid button. Device buttons are numbered from 1, so button 3
            // sets status[2], and numbers beyond the grid's length are dropped. A disconnected
            // device leaves every slot at 0.
            int[] status = new int[buttonsGrid.ButtonStatus.Length];
            if (device.Connected)
            {
                foreach (int n in device.Buttons)
                {
                    if (n >= 1 && n <= status.Length)
                        status[n - 1] = 1;
                }
            }
            buttonsGrid.ButtonStatus = status;
            buttonsGrid.Invalidate();
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // A recreated handle means the window lives on, so only the final destruction drops
            // the listener.
            if (!RecreatingHandle)
                JoystickDevice.Current.Changed -= Device_Changed;
            base.OnHandleDestroyed(e);
        }

        protected override void Dispose(bool disposing)
        {
            // This also unsubscribes a window disposed before its handle was created, where
            // OnHandleDestroyed never runs.
            if (disposing)
                JoystickDevice.Current.Changed -= Device_Changed;
            base.Dispose(disposing);
        }
    }
}

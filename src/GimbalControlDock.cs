/*
 * Builds a dockable gimbal panel that turns button clicks, keys and map context-menu picks into
 * MAVLink commands sent through MainView.MavConnection, and mirrors the camera's reported state
 * back onto its buttons. The constructor wires the controls, adds map menu items, hooks the main
 * window's key and connection events, and starts a 250 ms timer. Each timer tick reads
 * CurrentState and recolours the buttons, the gimbal indicator and the ground crosshair labels.
 * Joystick control is switched through GimbalControl.Colibri, whose update event forwards joystick
 * input to the vehicle. Mode, recording and sensor buttons resend their command on the UI thread,
 * while ROI, payload-power and VTX commands are queued on the thread pool.
 */
using DarkUI.Controls;
using DarkUI.Docking;
using System;
using System.Windows.Forms;
using gdGCS;
using MavLinkNet;
using System.Threading;
using System.Drawing;

namespace GimbalControlPlugin
{
    /// <summary>
    /// The dock keeps no connection of its own. Every command reads MainView.MavConnection at the
    /// moment it is issued, and most handlers return early when it is null or MainView reports no
    /// connection.
    /// </summary>
    internal class GimbalControlDock : DarkToolWindow
    {
        /// <summary>
        /// Holds the most recently constructed dock. It is assigned partway through the
        /// constructor, after the controls exist, and stays null until a dock has been built.
        /// </summary>
        public static GimbalControlDock Instance;
        /// <summary>
        /// Field-of-view clamps used by ZoomIn and ZoomOut. The day pair applies when
        /// NV_SensorState is 0, and the IR pair applies for any other sensor state.
        /// </summary>
        private readonly float FOV_DAY_MAX = 60.0f;
        private readonly float FOV_DAY_MIN = 1.5f;
        private readonly float FOV_IR_MAX = 32.0f;
        private readonly float FOV_IR_MIN = 8.0f;
        /// <summary>
        /// StartupArgs may be null or empty. Only a "--gim_enable" entry followed by an integer is
        /// recognised; all other entries are ignored.
        /// </summary>
        public GimbalControlDock(string[] StartupArgs)
        {
            // This setup must run first, because the tooltips, the grid sizing and every later
            // line dereference controls created here. It also inserts the toggle button into the
            // main window's top tool strip.
            this.InitializeComponent();

            InitializeToolTips();
            updateActionsGrid();

            Instance = this;

            // This is a Windows Forms timer, so nvFeedBackTick runs on the UI thread every 250 ms
            // and may touch controls directly.
            nvFeedBack = new System.Windows.Forms.Timer();
            nvFeedBack.Interval = 250;
            nvFeedBack.Tick += nvFeedBackTick;
            nvFeedBack.Start();

            BTN_CamModeCalIR.BackColor = DarkUI.Config.Colors.LightBackground;
            BTN_CamModeDayIR.BackColor = DarkUI.Config.Colors.LightBackground;
            // _isControlEnabled starts as true, so this assignment is a real change and runs
            // ToggleUI. The camera actions and the indicator stay disabled until the feedback tick
            // sees NV_Connected.
            isControlEnabled = false;

            this.BTN_JoystickSettings.MouseClick += BTN_JoystickSettings_MouseClick;
            this.BTN_ToggleJoystick.Click += BTN_ToggleJoystick_MouseClick;
            this.JoyNameToolTip();

            // Recolours the indicator and swaps icons on each theme switch. The enable state is
            // read at the moment of the switch. While control is on, the toggle button shows
            // camera_active in both themes; only the inactive image depends on the theme.
            MainView.ColorModeSwitched += (sender, e) =>
            {
                bool isActive = GimbalControl.Colibri.IsCameraControlEnabled;
                if (MainView.isDayMode)
                {
                    gimbalMavIndication.OutlineColor = Color.White;
                    gimbalMavIndication.FovConeColor = Color.FromArgb(70, Color.White);
                    gimbalMavIndication.RayColor = Color.White;
                    BTN_JoystickSettings.Image = Properties.Resources.setting;
                    BTN_ToggleJoystick.Image = (isActive) ? Properties.Resources.camera_active : Properties.Resources.camera_inactive_light;
                    
                }
                else
                {
                    gimbalMavIndication.OutlineColor = Color.FromArgb(50, 50, 50);
                    gimbalMavIndication.FovConeColor = Color.FromArgb(70, Color.Black);
                    gimbalMavIndication.RayColor = Color.FromArgb(50, 50, 50);
                    BTN_JoystickSettings.Image = Properties.Resources.setting_b;
                    BTN_ToggleJoystick.Image = (isActive) ? Properties.Resources.camera_active : Properties.Resources.camera_inactive_dark;
                }
            };

            // All map menu items below act on the map position that GDMap stored in MouseDownStart
            // on the last mouse press.
            ToolStripMenuItem cameraPointMI = new ToolStripMenuItem
            {
                ForeColor = Color.FromArgb(220, 220, 220),
                Name = "pointCameraHereToolStripMenuItem",
                Size = new System.Drawing.Size(198, 22),
                Text = "Point Camera Here"
            };
            cameraPointMI.Click += PointCameraHereToolStripMenuItem_Click;

            ToolStripMenuItem gotoAndPointMI = new ToolStripMenuItem
            {
                ForeColor = Color.FromArgb(220, 220, 220),
                Name = "goToLocationAndPTCToolStripMenuItem",
                Size = new System.Drawing.Size(198, 22),
                Text = "Loiter here and PTC"
            };
            gotoAndPointMI.Click += GoToLocationAndPTCToolStripMenuItem_Click;

            ToolStripMenuItem refinePosMI = new ToolStripMenuItem
            {
                ForeColor = Color.FromArgb(220, 220, 220),
                Name = "refineUavGpsPositionToolStripMenuItem",
                Size = new System.Drawing.Size(198, 22),
                Text = "Refine camera position"
            };
            refinePosMI.Click += RefineUavGpsPositionToolStripMenuItem_Click;

            // Appends the refine item, a separator and the two camera items to the end of the
            // existing map actions menu, in that order.
            MainView._dockMap.MapActionsMenu.Items.AddRange(new ToolStripItem[] { refinePosMI, new ToolStripSeparator(), cameraPointMI, gotoAndPointMI });

            ToolStripMenuItem cameraPointPlanningMI = new ToolStripMenuItem
            {
                ForeColor = Color.FromArgb(220, 220, 220),
                Name = "pointCameraHereToolStripMenuItem_Planning",
                Size = new System.Drawing.Size(198, 22),
                Text = "Point Camera Here"
            };
            cameraPointPlanningMI.Click += PointCameraHereToolStripMenuItem_Click;
            // The planning menu gets its own item instance, bound to the same handler as the
            // actions-menu item.
            MainView._dockMap.MapPlanningToolsMenu.Items.Add(cameraPointPlanningMI);

            // Zoom keys are taken from the main window's KeyDown event rather than from this
            // dock's.
            MainView.GetInstance().KeyDown += GimbalControlDock_KeyDown;

            int startCamEnable = 0;
            if (StartupArgs != null && StartupArgs.Length > 0)
            {
                for (int i = 0; i < StartupArgs.Length; i++)
                {
                    string f = StartupArgs[i];
                    if (f == null) continue;
                    if (f.Equals("--gim_enable"))
                    {
                        // ++i consumes the value so it is not scanned again as an option. When the
                        // value is missing, TryParse is skipped and startCamEnable keeps its
                        // value. When the value cannot be parsed, TryParse sets it to 0. In both
                        // cases the hint is printed. For example "--gim_enable 1" yields 1, and
                        // "--gim_enable yes" yields 0.
                        if (i + 1 >= StartupArgs.Length || !int.TryParse(StartupArgs[(++i)], out startCamEnable))
                        {
                            Console.WriteLine("Gimbal do enable must be set: [ gim_enable 1 ]");
                        }
                    }
                }
            }
            // Auto-enable applies when the argument is positive or the saved JoysickWasActive
            // setting is true. The handler stays subscribed, so control is switched on at every
            // later Connected event in which it is off.
            if (startCamEnable > 0 || Properties.Settings.Default.JoysickWasActive)
            {
                MainView.Connected += (object s, EventArgs e) =>
                {
                    // ToggleCameraControl(true) only ever switches control on. This check skips
                    // the call when control is already on.
                    if (!GimbalControl.Colibri.IsCameraControlEnabled)
                    {
                        ToggleCameraControl(true);
                    }
                };
            }
        }

        /// <summary>
        /// Updates Joystick Name
        /// </summary>
        public void UpdateJoystickTooltipSafe()
        {
            // SetToolTip touches a control, so a call from another thread is marshalled to the UI
            // thread. Invoke blocks the caller until the tooltip is updated.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(JoyNameToolTip));
                return;
            }
            JoyNameToolTip();
        }

        /// <summary>
        /// Creates ToolTip
        /// </summary>
        public void JoyNameToolTip()
        {
            string text = GimbalControl.Colibri.CameraControl.GetName();
            // The tooltip is cleared and then set again. The name comes from whichever
            // CameraControl is current at the time of the call.
            this.toolTip.SetToolTip(BTN_JoystickSettings, null);
            this.toolTip.SetToolTip(this.BTN_JoystickSettings, text);
        }

        /// <summary>
        /// Joystick Dock Keypress.
        /// Zoom Control.
        /// </summary>
        void GimbalControlDock_KeyDown(object sender, KeyEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl+Shift+PageUp falls through to the
            // second switch and does nothing. With Ctrl alone, the return means the volume keys
            // are ignored.
            if (e.Modifiers == Keys.Control)
            {
                switch (e.KeyCode)
                {
                    case Keys.PageDown:
                        ZoomOut();
                        break;
                    case Keys.PageUp:
                        ZoomIn();
                        break;
                    default:
                        break;
                }
                return;
            }
            // Without a modifier, the volume keys zoom out and in.
            switch (e.KeyCode)
            {
                case Keys.VolumeDown:
                    ZoomOut();
                    break;
                case Keys.VolumeUp:
                    ZoomIn();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads the current FOV from telemetry, widens it by 10 and clamps it to the active
        /// sensor's maximum. For example, day at 55 gives 65 and is sent as 60; IR at 28 gives 38
        /// and is sent as 32.
        /// </summary>
        private void ZoomOut()
        {
            if (MainView.MavConnection != null)
            {
                bool day = (MainView.MavConnection.CurrentState.NV_SensorState == 0);
                float calcFOV = MainView.MavConnection.CurrentState.NV_FOV + 10;
                if (day)
                    calcFOV = calcFOV >= this.FOV_DAY_MAX ? this.FOV_DAY_MAX : calcFOV;
                else
                    calcFOV = calcFOV >= this.FOV_IR_MAX ? this.FOV_IR_MAX : calcFOV;
                // The computed FOV is only sent while MainView reports a connection. The value is
                // passed as the second DO_DIGICAM_CONTROL parameter.
                if (MainView.GetInstance().IsConnected)
                    MainView.MavConnection.DoCommandFast(1, 0, MavCmd.DO_DIGICAM_CONTROL, 4, calcFOV, 0, 0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Narrows the FOV by 10 and clamps it to the sensor minimum. For example, day at 5 gives
        /// -5 and is sent as 1.5; IR at 15 gives 5 and is sent as 8.
        /// </summary>
        private void ZoomIn()
        {
            if (MainView.MavConnection != null)
            {
                bool day = (MainView.MavConnection.CurrentState.NV_SensorState == 0);
                float calcFOV = MainView.MavConnection.CurrentState.NV_FOV - 10;
                if (day)
                    calcFOV = calcFOV <= this.FOV_DAY_MIN ? this.FOV_DAY_MIN : calcFOV;
                else
                    calcFOV = calcFOV <= this.FOV_IR_MIN ? this.FOV_IR_MIN : calcFOV;
                if (MainView.GetInstance().IsConnected)
                    MainView.MavConnection.DoCommandFast(1, 0, MavCmd.DO_DIGICAM_CONTROL, 4, calcFOV, 0, 0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Enters a one-shot pick mode. The cross cursor and two handlers stay until the next mouse
        /// press on the map or Escape. Both exits remove both handlers and restore the arrow
        /// cursor.
        /// </summary>
        private void RefineUavGpsPositionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MainView.MavConnection == null)
                return;
            MainView._dockMap.MainMap.Cursor = Cursors.Cross;
            MainView._dockMap.MainMap.MouseDown += RefineMouseDown;
            MainView.GetInstance().KeyDown += RefineKeyDown;
        }

        /// <summary>
        /// The handlers are unsubscribed before any other work, so an exception further down still
        /// leaves pick mode closed.
        /// </summary>
        private void RefineMouseDown(object sender, MouseEventArgs e)
        {
            MainView._dockMap.MainMap.MouseDown -= RefineMouseDown;
            MainView.GetInstance().KeyDown -= RefineKeyDown;
            MainView._dockMap.MainMap.Cursor = Cursors.Arrow;

            // These are the same ground crosshair values the feedback tick shows in the GND_CRS
            // labels.
            double gndLat = MainView.MavConnection.CurrentState.gndCrsLat;
            double gndLon = MainView.MavConnection.CurrentState.gndCrsLon;

            // A latitude or longitude equal to 400 or 0 counts as no valid ground point; the
            // request is dropped and a message is posted.
            if (gndLat != 400 && gndLon != 400 && gndLat != 0 && gndLon != 0)
            {
                // The bearing and distance from the reported ground point to the clicked point are
                // applied to the vehicle position. For example, a click 120 m north-east of the
                // crosshair sends a position 120 m north-east of VehiclePosition.
                var target = new Utilities.PointLatLngAlt(MainView._dockMap.GDMap.MouseDownStart.Lat, MainView._dockMap.GDMap.MouseDownStart.Lng);
                var ground = new Utilities.PointLatLngAlt(gndLat, gndLon);
                var origin = new Utilities.PointLatLngAlt(MainView.MavConnection.CurrentState.VehiclePosition);

                double bearing = ground.GetBearing(target);
                double distanceToMove = ground.GetDistance(target);
                // Offsets above 10000 m are rejected. For example, 12345 m is reported as "12.3km"
                // and nothing is sent.
                if (distanceToMove > 10000)
                {
                    MessageColorManager.AddMessage($"Camera Refine Position too large: {distanceToMove * 1e-3:F1}km", "GCS", "", "DockMessages", false);
                    return;
                }
                
                MessageColorManager.AddMessage($"Camera Refine Position by: {distanceToMove:F0}m sent", "GCS", "", "DockMessages", false);
                Utilities.PointLatLngAlt newpos = origin.newpos(bearing, distanceToMove);
                // Only latitude and longitude are supplied; the two remaining arguments are passed
                // as NaN.
                MainView._dockMap.SendRefinePosition(newpos.Lat, newpos.Lng, double.NaN, float.NaN);
            }
            else
            {
                MessageColorManager.AddMessage("Refine Position:No valid camera location", "GCS", "", "DockMessages", false);
            }
        }

        /// <summary>
        /// Escape leaves pick mode without sending anything; any other key leaves pick mode active.
        /// </summary>
        private void RefineKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                MainView._dockMap.MainMap.MouseDown -= RefineMouseDown;
                MainView.GetInstance().KeyDown -= RefineKeyDown;
                MainView._dockMap.MainMap.Cursor = Cursors.Arrow;
            }
        }


        private void PointCameraHereToolStripMenuItem_Click(object sender, EventArgs e)
        {
            pointCameraAction(new GMap.NET.PointLatLng(MainView._dockMap.GDMap.MouseDownStart.Lat, MainView._dockMap.GDMap.MouseDownStart.Lng));
        }

        /// <summary>
        /// Starts the go-to action for the pressed point first, then queues camera pointing at the
        /// same point.
        /// </summary>
        private void GoToLocationAndPTCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MainView._dockMap.GoToLocationAction(new GMap.NET.PointLatLng(MainView._dockMap.GDMap.MouseDownStart.Lat, MainView._dockMap.GDMap.MouseDownStart.Lng), true, float.NaN, float.NaN, 0f);
            pointCameraAction(new GMap.NET.PointLatLng(MainView._dockMap.GDMap.MouseDownStart.Lat, MainView._dockMap.GDMap.MouseDownStart.Lng));
        }

        /// <summary>
        /// Does nothing without a connection. The terrain lookup and the sends run on a thread-pool
        /// thread, off the UI thread.
        /// </summary>
        private void pointCameraAction(GMap.NET.PointLatLng targetPoint)
        {
            if (MainView.MavConnection != null)
            {
                System.Threading.ThreadPool.QueueUserWorkItem(delegate(object state)
                {
                    try
                    {
                        // Altitude comes from the SRTM terrain lookup at the target. It is stored,
                        // together with the target, in the shared GimbalControl.ptcPoint before
                        // any command is sent.
                        double alt = Utilities.srtm.getAltitude(targetPoint.Lat, targetPoint.Lng, 16.0).alt;

                        GimbalControl.ptcPoint.Lat = targetPoint.Lat;
                        GimbalControl.ptcPoint.Lng = targetPoint.Lng;
                        GimbalControl.ptcPoint.Alt = alt;
                        
                        // The ROI location is sent both before and after the camera mode is set to
                        // NASA, so the ROI is also the last of the three steps. Coordinates are
                        // narrowed from double to float for the command parameters.
                        MainView.MavConnection.DoCommandFast(1, 0, MavCmd.DO_SET_ROI_LOCATION, 0.0f, 0.0f, 0.0f, 0.0f, (float)GimbalControl.ptcPoint.Lat, (float)GimbalControl.ptcPoint.Lng, (float)GimbalControl.ptcPoint.Alt);
                        GimbalControl.Colibri.Camera.CameraMode = NextVisionControl.ColibriCamera.NvSystemModes.NASA;
                        MainView.MavConnection.DoCommandFast(1, 0, MavCmd.DO_SET_ROI_LOCATION, 0.0f, 0.0f, 0.0f, 0.0f, (float)GimbalControl.ptcPoint.Lat, (float)GimbalControl.ptcPoint.Lng, (float)GimbalControl.ptcPoint.Alt);
                    }
                    catch {
                        // Any exception, whether from the terrain lookup, the mode assignment or a
                        // send, ends the work item with this one message. No retry is made.
                        MessageColorManager.AddMessage("Camera Do-Set-Roi failed", "GCS", "", "DockMessages", false);
                    }
                });
            }
        }

        /// <summary>
        /// Control is switched off while the config document is open. When that document's handle
        /// is destroyed, the config is reloaded, and control is switched back on if it had been on.
        /// Exceptions in each step are swallowed.
        /// </summary>
        private void BTN_JoystickSettings_MouseClick(object sender, MouseEventArgs e)
        {
            var joystickWasEnabled = GimbalControl.Colibri.IsCameraControlEnabled;
            try
            {
                if (joystickWasEnabled)
                    ToggleCameraControl();
            }
            catch { }
            var jsconfig = new GimbalJoystickConfig();
            jsconfig.HandleDestroyed += (object fcSender, EventArgs fcEvent) =>
            {
                try
                {
                    GimbalControl.Colibri.LoadCameraControlConfig();
                }
                catch { }
                if (joystickWasEnabled)
                {
                    try
                    {
                        ToggleCameraControl(true);
                    }
                    catch { }
                }
            };
            // The config opens as a main-window document. The HandleDestroyed handler above is
            // what restores control afterwards.
            MainView.GetInstance().CreateActivateDocument(jsconfig, "NextVisionSettingsTool");
        }

        private void BTN_ToggleJoystick_MouseClick(object sender, EventArgs e)
        {
            ToggleCameraControl();
        }

        /// <summary>
        /// Toggles Gimbal Control
        /// </summary>
        private void ToggleCameraControl(bool enable = false)
        {
            // Returns without any change while disconnected, including when called from the
            // auto-enable path.
            if (!MainView.GetInstance().IsConnected) return;

            // When control is off it is switched on whatever enable is. The joystick update event
            // is then subscribed, so input is forwarded.
            if (GimbalControl.Colibri.IsCameraControlEnabled == false)
            {
                GimbalControl.Colibri.EnableCameraControl();
                GimbalControl.Colibri.CameraControl.gotJoystickUpdate += ColibriUpdateCamera;
                // Reflection checks whether the controller type declares a joystickDisconnected
                // event before subscribing to it.
                if (GimbalControl.Colibri.CameraControl.GetType().GetEvent("joystickDisconnected") != null)
                    GimbalControl.Colibri.CameraControl.joystickDisconnected += ColibriJoystickDisconnected;

                BTN_ToggleJoystick.Image = Properties.Resources.camera_active;
                return;
            }
            // When control is already on, enable=true does nothing. Only enable=false, used by the
            // button and the settings path, turns control off and unsubscribes both handlers.
            if (!enable)
            {
                GimbalControl.Colibri.DisableCameraControl();
                GimbalControl.Colibri.CameraControl.gotJoystickUpdate -= ColibriUpdateCamera;
                if (GimbalControl.Colibri.CameraControl.GetType().GetEvent("joystickDisconnected") != null)
                    GimbalControl.Colibri.CameraControl.joystickDisconnected -= ColibriJoystickDisconnected;
                BTN_ToggleJoystick.Image = (MainView.isDayMode) ? Properties.Resources.camera_inactive_light : Properties.Resources.camera_inactive_dark;
            }
        }

        /// <summary>
        /// Disables Gimbal Control if disconnected.
        /// </summary>
        private void ColibriJoystickDisconnected(object sender, EventArgs e)
        {
            // Runs when the controller reports the joystick gone. It unsubscribes both handlers
            // and shows the inactive icon, then disables control.
            GimbalControl.Colibri.CameraControl.gotJoystickUpdate -= ColibriUpdateCamera;
            GimbalControl.Colibri.CameraControl.joystickDisconnected -= ColibriJoystickDisconnected;
            BTN_ToggleJoystick.Image = (MainView.isDayMode) ? Properties.Resources.camera_inactive_light : Properties.Resources.camera_inactive_dark;
            GimbalControl.Colibri.DisableCameraControl();
        }

        /// <summary>
        /// Sends the update if changed.
        /// </summary>
        private void ColibriUpdateCamera(object sender, EventArgs e)
        {
            // Each joystick update passes the current connection to UpdateCamera. Updates that
            // arrive while MavConnection is null are dropped.
            if (MainView.MavConnection != null)
            {
                GimbalControl.Colibri.UpdateCamera(MainView.MavConnection);
            }
        }

        /// <summary>
        /// Assigning the same value again is a no-op. Only a change calls ToggleUI, so the feedback
        /// tick can assign it every 250 ms.
        /// </summary>
        public bool isControlEnabled
        {
            get { return this._isControlEnabled; }
            set
            {
                if (value != this._isControlEnabled)
                {
                    this._isControlEnabled = value;
                    ToggleUI();
                }
            }
        }
        /// <summary>
        /// Enables or disables the camera action grid and the gimbal indicator together, following
        /// _isControlEnabled.
        /// </summary>
        private void ToggleUI()
        {
            if (this._isControlEnabled)
            {
                CameraActions.Enabled = true;
                gimbalMavIndication.Enabled = true;
            }
            else
            {
                CameraActions.Enabled = false;
                gimbalMavIndication.Enabled = false;
            }
        }
        /// <summary>
        /// True only while the dock has a parent control; the feedback tick skips all updates when
        /// it is false.
        /// </summary>
        private bool IsOnDock
        {
            get { return this.Parent != null; }
        }
        /// <summary>
        /// Starts as true so that the constructor's false assignment triggers ToggleUI.
        /// </summary>
        private bool _isControlEnabled = true;

        /// <summary>
        /// Update Grid Layout.
        /// </summary>
        private void updateActionsGrid()
        {
            // Integer division spreads 100 percent over the columns; with 3 columns each gets 33.
            // This replaces the initial mix of percent and absolute column styles with equal
            // percent columns.
            int columnWidth = 100 / CameraActions.ColumnCount;
            for (int i = 0; i < CameraActions.ColumnCount; ++i)
            {
                // Missing styles are appended so that every column index has a style to set.
                if (CameraActions.ColumnStyles.Count <= i)
                    CameraActions.ColumnStyles.Add(new ColumnStyle());
                CameraActions.ColumnStyles[i].SizeType = SizeType.Percent;
                CameraActions.ColumnStyles[i].Width = columnWidth;
            }
            // Every row gets the same 30 percent value, so the rows share the height equally.
            int rowHeight = 30;
            for (int i = 0; i < CameraActions.RowCount; ++i)
            {
                if (CameraActions.RowStyles.Count <= i)
                    CameraActions.RowStyles.Add(new RowStyle());
                CameraActions.RowStyles[i].SizeType = SizeType.Percent;
                CameraActions.RowStyles[i].Height = rowHeight;
            }
            for (int i = 0; i < GND_Crs_Table.ColumnCount; ++i)
            {
                if (GND_Crs_Table.ColumnStyles.Count <= i)
                    GND_Crs_Table.ColumnStyles.Add(new ColumnStyle());
                GND_Crs_Table.ColumnStyles[i].SizeType = SizeType.Percent;
                // Float division gives equal shares: 33.33 percent for each of 3 columns and 50
                // percent for each of 2 rows.
                GND_Crs_Table.ColumnStyles[i].Width = 100.0f / GND_Crs_Table.ColumnCount;
            }
            for (int i = 0; i < GND_Crs_Table.RowCount; ++i)
            {
                if (GND_Crs_Table.RowStyles.Count <= i)
                    GND_Crs_Table.RowStyles.Add(new RowStyle());
                GND_Crs_Table.RowStyles[i].SizeType = SizeType.Percent;
                GND_Crs_Table.RowStyles[i].Height = 100.0f / GND_Crs_Table.RowCount;
            }
            // The fixed height of 48 pixels replaces the initial 35 and is used in the panel
            // height below.
            GND_Crs_Table.Height = 48;

            gimbalMavIndication.Invalidate();
            // The panel height follows its width: half the width for the indicator, plus the
            // table, the info label and 5 pixels. At width 227 that is 113 + 48 + 20 + 5 = 186.
            OSJ_Panel.Height = (int)(OSJ_Panel.Width * 0.5f) + GND_Crs_Table.Height + BTN_CamInfo.Height + 5;

            // The info label is hidden when the panel is narrower than 170 pixels, but its height
            // still counts in the line above.
            BTN_CamInfo.Visible = OSJ_Panel.Width >= 170;
        }

        /// <summary>
        /// Creates ToolTip for NextVision buttons
        /// </summary>
        private void InitializeToolTips()
        {
            // These tooltip texts are fixed. BTN_CamInfo's text is built later by
            // UpdateCameraInfoTooltip, and BTN_JoystickSettings's text by JoyNameToolTip.
            toolTip.SetToolTip(BTN_CamModeStow, "Point the camera forward with 0 tilt angle. No stabilization and no joystick control.");
            toolTip.SetToolTip(BTN_CamModeObserve, "Stabilization compensates for angular movement only. View direction can be changed by joystick.");
            toolTip.SetToolTip(BTN_CamModePilot, "Point the camera forward at an adjustable tilt angle. Stabilization is active but no joystick control.");
            toolTip.SetToolTip(BTN_CamModeDayIR, "Switch camera to IR/Day mode.");
            toolTip.SetToolTip(BTN_CamModeRec, "Start recording and save to TRIP module.");
            toolTip.SetToolTip(BTN_CamModeCalIR, "Calibrate camera IR mode.");
            toolTip.SetToolTip(BTN_Derotation, "Turn camera automatically for stabilization.");
            toolTip.SetToolTip(BTN_Snapshot, "Make a snapshot and save to TRIP module.");
            toolTip.SetToolTip(BTN_AutoTracking, "Sets camera in tracking mode automatically if joystick not moved.");
            toolTip.SetToolTip(BTN_PayloadOn, "Turn payload power on");
            toolTip.SetToolTip(BTN_PayloadOff, "Turn payload power off");
            toolTip.SetToolTip(BTN_VTX_On, "Turn VTX on");
            toolTip.SetToolTip(BTN_VTX_Off, "Turn VTX off");
        }

        /// <summary>
        /// Handles feed back form UAS.
        /// </summary>
        private void nvFeedBackTick(object sender, EventArgs e)
        {
            // The tick is skipped while disconnected, undocked or hidden. Button colours and
            // labels keep their last values until all three conditions hold again.
            if (MainView.GetInstance().IsConnected && IsOnDock && this.Visible)
            {
                if (MainView.MavConnection != null)
                {
                    // NV_Connected drives the enabled state of the action grid and the indicator
                    // through the property setter.
                    isControlEnabled = MainView.MavConnection.CurrentState.NV_Connected;
                    if (isControlEnabled)
                    {
                        // NV Mode is fed back by mavlink in feedback message
                        string vMode = "";
                        // When the state type has a TripMode property, its string is used as the
                        // mode name. Otherwise NV_Mode is mapped: 0x00, 0x08 and 0x04 give STOW,
                        // PILOT and OBS, and any other value gives an empty name that lights no
                        // mode button.
                        var stateType = MainView.MavConnection.CurrentState.GetType();
                        if (stateType.GetProperty("TripMode") != null)
                            vMode = (string)stateType.GetProperty("TripMode").GetValue(MainView.MavConnection.CurrentState);
                        else
                        {
                            switch (MainView.MavConnection.CurrentState.NV_Mode)
                            {
                                case 0x00:
                                    vMode = "STOW";
                                    break;
                                case 0x08:
                                    vMode = "PILOT";
                                    break;
                                case 0x04:
                                    vMode = "OBS";
                                    break;
                                default:
                                    vMode = "";
                                    break;
                            }
                        }

                        // Each tick colours green the mode button whose name matches, and returns
                        // the others to the dark background.
                        BTN_CamModeStow.BackColor = vMode.Equals("STOW") ? System.Drawing.Color.Green : DarkUI.Config.Colors.DarkBackground;
                        // PILOT lights for either "PILOT" or "L.POS".
                        BTN_CamModePilot.BackColor = (vMode.Equals("PILOT") || vMode.Equals("L.POS")) ? System.Drawing.Color.Green : DarkUI.Config.Colors.DarkBackground;
                        BTN_CamModeObserve.BackColor = vMode.Equals("OBS") ? System.Drawing.Color.Green : DarkUI.Config.Colors.DarkBackground;
                        // Recording and IR sensor state come from telemetry and show red when
                        // equal to 1. Derotation and auto-tracking instead reflect local flags in
                        // Colibri and show orange.
                        BTN_CamModeRec.BackColor = (MainView.MavConnection.CurrentState.NV_RecState == 1) ? System.Drawing.Color.Red : DarkUI.Config.Colors.DarkBackground;
                        BTN_CamModeDayIR.BackColor = (MainView.MavConnection.CurrentState.NV_SensorState == 1) ? System.Drawing.Color.Red : DarkUI.Config.Colors.DarkBackground;
                        BTN_Derotation.BackColor = (GimbalControl.Colibri.Camera.SetDerotation) ? System.Drawing.Color.Orange : DarkUI.Config.Colors.DarkBackground;
                        BTN_AutoTracking.BackColor = (GimbalControl.Colibri.CameraControl.DoAutoTracking) ? System.Drawing.Color.Orange : DarkUI.Config.Colors.DarkBackground;
                        // Snapshot and Cal. IR carry no state, so they are reset to the dark
                        // background on every tick.
                        BTN_Snapshot.BackColor = DarkUI.Config.Colors.DarkBackground;
                        BTN_CamModeCalIR.BackColor = DarkUI.Config.Colors.DarkBackground;

                        // Pitch, roll and FOV come from NvSysReport; the indicator draws them on
                        // the Refresh below.
                        gimbalMavIndication.CamPitch = MainView.MavConnection.CurrentState.NvSysReport.pitch;
                        gimbalMavIndication.CamRoll = MainView.MavConnection.CurrentState.NvSysReport.roll;
                        gimbalMavIndication.CamFOV = MainView.MavConnection.CurrentState.NvSysReport.fov;

                        // F5 and 0.0 formatting uses the current culture, so commas are replaced
                        // to show a dot; for example 32,12345 becomes 32.12345. Altitude is
                        // converted to display units and suffixed with the unit name.
                        GND_CRS_Lat_Value.Text = $"{MainView.MavConnection.CurrentState.gndCrsLat:F5}".Replace(',', '.');
                        GND_CRS_Lon_Value.Text = $"{MainView.MavConnection.CurrentState.gndCrsLon:F5}".Replace(',', '.');
                        GND_CRS_Alt_Value.Text = $"{MainView.UnitsConverter.AltitudeToDisplayUnits(MainView.MavConnection.CurrentState.gndCrsAlt):0.0}".Replace(',', '.') + " " + MainView.UnitsConverter.GetAltitudeUnits;

                        UpdateCameraInfoTooltip();
                    }

                    // The indicator is refreshed on every qualifying tick, even when NV_Connected
                    // is false and the values above were not updated.
                    gimbalMavIndication.Refresh();
                }
            }
        }

        private void UpdateCameraInfoTooltip()
        {
            // Rebuilt on every tick, and does nothing when the state type has no NvSysReport
            // property. Camera_type codes not listed in the switch show "Unknown".
            var stateType = MainView.MavConnection.CurrentState.GetType();
            if (stateType.GetProperty("NvSysReport") != null)
            {
                MavLinkNet.UasV2Extension.SysReport sysRep = MainView.MavConnection.CurrentState.NvSysReport;
                System.Text.StringBuilder tip = new System.Text.StringBuilder();
                string cmrType = "Unknown"; // sysRep.camera_type
                switch (sysRep.camera_type)
                {
                    case 0x14: cmrType = "Colibri HD Rev.B"; break;
                    case 0x15: cmrType = "Colibri-2"; break;
                    case 0x17: cmrType = "NightHawk-2"; break;
                    case 0x19: cmrType = "NightHawk-1 HD"; break;
                    case 0x1A: cmrType = "Colibri HD"; break;
                    case 0x1B: cmrType = "Colibri-2 (EXT)"; break;
                    case 0x1E: cmrType = "DragonEye Day/IR"; break;
                    case 0x1F: cmrType = "DragonEye Day x20"; break;
                    case 0x80: cmrType = "Colibri (SD Out) Back Comp"; break;
                    case 0x85: cmrType = "NightHawk-1 SD (EXT)"; break;
                    default: break;
                }
                // The system mode line is added only when a TripMode property exists.
                tip.AppendLine("Camera type: " + cmrType);
                if (stateType.GetProperty("TripMode") != null)
                    tip.AppendLine("System mode: " + MainView.MavConnection.CurrentState.TripMode);
                tip.AppendLine("CAM Temp(C): " + sysRep.cam_temp.ToString("0.0"));
                tip.AppendLine("CPU Temp(C): " + sysRep.cpu_temp.ToString("0.0"));
                // Bit_status codes not listed in the switch leave the text as "Ok".
                string bit = "Ok"; // sysRep.bit_status
                switch (sysRep.bit_status)
                {
                    case 0x00: bit = "Internal communication"; break;
                    case 0x01: bit = "Roll motor"; break;
                    case 0x02: bit = "Pitch motor"; break;
                    case 0x04: bit = "Day sensor"; break;
                    case 0x05: bit = "IR sensor"; break;
                    case 0x07: bit = "Camera overheat"; break;
                    case 0x0F: bit = "Camera communication"; break;
                    default: break;
                }
                tip.AppendLine("BIT Report: " + bit);
                toolTip.SetToolTip(BTN_CamInfo, tip.ToString());
            }
        }

        private void DockJoystick_Resize(object sender, EventArgs e)
        {
            updateActionsGrid();
        }

        /// <summary>
        /// Sends a camera mode five times, each followed by a release of the region of interest.
        /// </summary>
        private void SendCameraModeRepeated(float mode, float pitch)
        {
            // Runs on the caller's thread with a 50 ms sleep per round, so a mode click blocks the
            // UI for about 250 ms.
            for (int retry = 5; retry > 0; retry--)
            {
                MainView.MavConnection.DoCommandFast(1, 0, MavCmd.DO_DIGICAM_CONTROL, 0f, mode, pitch, 0f, 0f, 0f, 0f);
                MainView.MavConnection.DoCommandFast(1, 0, MavCmd.DO_SET_ROI_NONE, 0f, 0f, 0f, 0f, 0f, 0f, 0f);
                Thread.Sleep(50);
            }
        }

        private void BTN_CamModeStow_Click(object sender, EventArgs e)
        {
            if (MainView.MavConnection == null)
                return;
            if (!MainView.GetInstance().IsConnected)
                return;
            try
            {
                // The mode is stored on the shared Colibri camera before sending. Its enum value,
                // cast through int to float, becomes a DO_DIGICAM_CONTROL parameter. Exceptions
                // are logged, not shown to the user.
                GimbalControl.Colibri.Camera.CameraMode = NextVisionControl.ColibriCamera.NvSystemModes.STOW;
                float mode = (int)GimbalControl.Colibri.Camera.CameraMode;
                SendCameraModeRepeated(mode, 0f);
            }
            catch (Exception ex)
            {
                MainView.log.Info("DockJoystick. CamStow_Click", ex);
            }
        }

        private void BTN_CamModeObserve_Click(object sender, EventArgs e)
        {
            if (MainView.MavConnection == null)
                return;
            if (!MainView.GetInstance().IsConnected)
                return;
            try
            {
                // Same sequence as the stow handler, using the OBSERVATION mode.
                GimbalControl.Colibri.Camera.CameraMode = NextVisionControl.ColibriCamera.NvSystemModes.OBSERVATION;
                float mode = (int)GimbalControl.Colibri.Camera.CameraMode;
                SendCameraModeRepeated(mode, 0f);
            }
            catch (Exception ex)
            {
                MainView.log.Info("DockJoystick. CamStow_Click", ex);
            }
        }

        private void BTN_CamModePilot_Click(object sender, EventArgs e)
        {
            if (MainView.MavConnection == null)
                return;
            if (!MainView.GetInstance().IsConnected)
                return;
            try
            {
                // Reflection picks the path. If the controller type has GetPilotAngle,
                // LOCAL_POSITION is sent with the negated pilot angle as pitch; otherwise PILOT is
                // sent with pitch 0. For example, an angle of 30 is sent as -30.
                if (GimbalControl.Colibri.CameraControl.GetType().GetMethod("GetPilotAngle") != null)
                {
                    GimbalControl.Colibri.Camera.CameraMode = NextVisionControl.ColibriCamera.NvSystemModes.LOCAL_POSITION;
                    float mode = (int)GimbalControl.Colibri.Camera.CameraMode;
                    float pitch = -GimbalControl.Colibri.CameraControl.GetPilotAngle();
                    SendCameraModeRepeated(mode, pitch);
                }
                else
                {
                    GimbalControl.Colibri.Camera.CameraMode = NextVisionControl.ColibriCamera.NvSystemModes.PILOT;
                    float mode = (int)GimbalControl.Colibri.Camera.CameraMode;
                    SendCameraModeRepeated(mode, 0f);
                }
            }
            catch (Exception ex)
            {
                MainView.log.Info("DockJoystick. CamPilot_Click", ex);
            }
        }

        private void BTN_CamModeDayIR_Click(object sender, EventArgs e)
        {
            if (MainView.MavConnection == null)
                return;
            if (!MainView.GetInstance().IsConnected)
                return;
            // The local flag is flipped before anything is sent, so it changes even if the vehicle
            // never confirms. The red colour in the feedback tick follows telemetry, not this
            // flag.
            GimbalControl.Colibri.Camera.SetIrDayStatus = !GimbalControl.Colibri.Camera.SetIrDayStatus;
            float sensor = GimbalControl.Colibri.Camera.SetIrDayStatus ? 1f : 0f;
            try
            {
                // Each round sends the thermal colour type and then the sensor choice. The loop
                // stops early once NV_SensorState matches; otherwise it runs up to five rounds
                // with 50 ms pauses on the UI thread.
                for (int retry = 5; retry > 0; retry--)
                {
                    MainView.MavConnection.DoCommandFast(1, 0, MavCmd.DO_DIGICAM_CONTROL, 15f, (float)GimbalControl.Colibri.Camera.ThermalColorType, 0f, 0f, 0f, 0f, 0f);
                    MainView.MavConnection.DoCommandFast(1, 0, MavCmd.DO_DIGICAM_CONTROL, 3f, sensor, 0f, 0f, 0f, 0f, 0f);
                    if (MainView.MavConnection.CurrentState.NV_SensorState == sensor)
                        break;
                    Thread.Sleep(50);
                }
            }
            catch (Exception ex)
            {
                MainView.log.Info("DockJoystick. CamIR_Click", ex);
            }
        }

        private void BTN_CamModeRec_Click(object sender, EventArgs e)
        {
            if (MainView.MavConnection == null)
                return;
            if (!MainView.GetInstance().IsConnected)
                return;
            // Same pattern as the Day IR handler: flip the local flag, then resend up to five
            // times, stopping once NV_RecState matches.
            GimbalControl.Colibri.Camera.SetRecordStatus = !GimbalControl.Colibri.Camera.SetRecordStatus;
            float record = GimbalControl.Colibri.Camera.SetRecordStatus ? 1f : 0f;
            try
            {
                for (int retry = 5; retry > 0; retry--)
                {
                    MainView.MavConnection.DoCommandFast(1, 0, MavCmd.DO_DIGICAM_CONTROL, 2f, record, 0f, 0f, 0f, 0f, 0f);
                    if (MainView.MavConnection.CurrentState.NV_RecState == record)
                        break;
                    Thread.Sleep(50);
                }
            }
            catch (Exception ex)
            {
                MainView.log.Info("DockJoystick. CamRec_Click", ex);
            }
        }

        private void BTN_CamModeCalIR_Click(object sender, EventArgs e)
        {
            if (MainView.MavConnection == null)
                return;
            if (!MainView.GetInstance().IsConnected)
                return;
            try
            {
                // Sends the calibration command five times unconditionally; there is no telemetry
                // value to confirm against.
                for (int retry = 5; retry > 0; retry--)
                {
                    MainView.MavConnection.DoCommandFast(1, 0, MavCmd.DO_DIGICAM_CONTROL, 11f, 0f, 0f, 0f, 0f, 0f, 0f);
                    Thread.Sleep(50);
                }
            }
            catch (Exception ex)
            {
                MainView.log.Info("DockJoystick. CamCalIR_Click", ex);
            }
        }

        private void BTN_Derotation_Click(object sender, EventArgs e)
        {
            if (MainView.MavConnection == null)
                return;
            if (!MainView.GetInstance().IsConnected)
                return;
            try
            {
                // Toggled with a single send and no confirmation. The orange colour in the
                // feedback tick follows this local flag.
                GimbalControl.Colibri.Camera.SetDerotation = !GimbalControl.Colibri.Camera.SetDerotation;
                float derotation = GimbalControl.Colibri.Camera.SetDerotation ? 1f : 0f;
                MainView.MavConnection.DoCommandFast(1, 0, MavCmd.DO_DIGICAM_CONTROL, 18f, derotation, 0f, 0f, 0f, 0f, 0f);
            }
            catch (Exception ex)
            {
                MainView.log.Info("DockJoystick. CamDerotation_Click", ex);
            }
        }

        private void BTN_Snapshot_Click(object sender, EventArgs e)
        {
            if (MainView.MavConnection == null)
                return;
            if (!MainView.GetInstance().IsConnected)
                return;
            try
            {
                // A single send with no local state change.
                MainView.MavConnection.DoCommandFast(1, 0, MavCmd.DO_DIGICAM_CONTROL, 1f, 0f, 0f, 0f, 0f, 0f, 0f);
            }
            catch (Exception ex)
            {
                MainView.log.Info("DockJoystick. CamSnapshot_Click", ex);
            }
        }

        private void BTN_AutoTracking_Click(object sender, EventArgs e)
        {
            // Only flips the controller's local flag. No command is sent here, and there is no
            // connection check.
            GimbalControl.Colibri.CameraControl.DoAutoTracking = !GimbalControl.Colibri.CameraControl.DoAutoTracking;
        }

        private void BTN_PayloadOn_Click(object sender, EventArgs e)
        {
            if (MainView.MavConnection == null)
                return;
            if (!MainView.GetInstance().IsConnected)
                return;
            // Queued on the thread pool so the UI thread is not held while the command is
            // sent. Exceptions from sending are caught and logged inside the work item.
            ThreadPool.QueueUserWorkItem(delegate (object state)
            {
                try
                {
                    MainView.MavConnection.DoCommand(MavCmd.PAYLOAD_POWER, 1f, 0f, 0f, 0f, 0f, 0f, 0f, 3, null, true);
                }
                catch (Exception ex)
                {
                    MainView.log.Info("DockJoystick. PayloadOn_Click", ex);
                }
            });
        }

        private void BTN_PayloadOff_Click(object sender, EventArgs e)
        {
            if (MainView.MavConnection == null)
                return;
            if (!MainView.GetInstance().IsConnected)
                return;
            // Mirrors the power-on handler, with 0 as the first PAYLOAD_POWER parameter.
            ThreadPool.QueueUserWorkItem(delegate (object state)
            {
                try
                {
                    MainView.MavConnection.DoCommand(MavCmd.PAYLOAD_POWER, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 3, null, true);
                }
                catch (Exception ex)
                {
                    MainView.log.Info("DockJoystick. PayloadOff_Click", ex);
                }
            });
        }

        private void BTN_VTX_On_Click(object sender, EventArgs e)
        {
            if (MainView.MavConnection == null)
                return;
            if (!MainView.GetInstance().IsConnected)
                return;
            // VTX on and off differ only in the first VTX_CONTROL parameter. Both send once
            // through DoCommandFast on the thread pool.
            ThreadPool.QueueUserWorkItem(delegate (object state)
            {
                try
                {
                    MainView.MavConnection.DoCommandFast(1, 0, MavCmd.VTX_CONTROL, 982f, 0f, 0f, 0f, 0f, 0f, 0f);
                }
                catch (Exception ex)
                {
                    MainView.log.Info("DockJoystick. VTX_On Click", ex);
                }
            });
        }

        private void BTN_VTX_Off_Click(object sender, EventArgs e)
        {
            if (MainView.MavConnection == null)
                return;
            if (!MainView.GetInstance().IsConnected)
                return;
            ThreadPool.QueueUserWorkItem(delegate (object state)
            {
                try
                {
                    MainView.MavConnection.DoCommandFast(1, 0, MavCmd.VTX_CONTROL, 353f, 0f, 0f, 0f, 0f, 0f, 0f);
                }
                catch (Exception ex)
                {
                    MainView.log.Info("DockJoystick. VTX_Off Click", ex);
                }
            });
        }


        /// <summary>
        /// The controls below are created and laid out in InitializeComponent. CameraActions holds
        /// the nine mode and action buttons in a 3 by 3 grid.
        /// </summary>
        TableLayoutPanel CameraActions;
        DarkButton BTN_VTX_On;
        DarkButton BTN_VTX_Off;
        DarkButton BTN_CamModePilot;
        private DarkButton BTN_CamModeStow;
        private DarkButton BTN_CamModeObserve;
        private DarkButton BTN_CamModeRec;
        private DarkButton BTN_CamModeDayIR;
        private DarkButton BTN_CamModeCalIR;
        public DarkButton BTN_PayloadOn;
        public DarkButton BTN_PayloadOff;
        private DarkButton BTN_Derotation;
        public DarkButton BTN_Snapshot;
        private DarkButton BTN_AutoTracking;
        /// <summary>
        /// Drives nvFeedBackTick. It is started in the constructor, and nothing in this class stops
        /// it.
        /// </summary>
        private System.Windows.Forms.Timer nvFeedBack;
        /// <summary>
        /// Shared tooltip provider for the dock's buttons, including the dynamic camera-info and
        /// joystick-name texts.
        /// </summary>
        public System.Windows.Forms.ToolTip toolTip;
        /// <summary>
        /// Redrawn from telemetry on each tick; its colours are swapped by the theme handler.
        /// </summary>
        internal GimbalMavIndication gimbalMavIndication;
        Panel OSJ_Panel;
        TableLayoutPanel GND_Crs_Table;
        private DarkLabel GND_CRS_Alt_Value;
        private DarkLabel GND_CRS_Lon_Value;
        private DarkLabel GND_CRS_Lat_Value;
        private DarkLabel GND_CRS_Alt_Name;
        private DarkLabel GND_CRS_Lat_Name;
        /// <summary>
        /// Lives on the main window's top tool strip, not in this dock. InitializeComponent inserts
        /// it before the first item named "sHealthIndicator" or "Manual control over mavlink", or
        /// appends it when neither exists.
        /// </summary>
        public ToolStripButton BTN_ToggleJoystick;
        public PictureBox BTN_JoystickSettings;
        private Panel PanelSplitter1;
        private Panel PanelSplitter2;
        private Panel PayLoadControlPanel;
        private DarkLabel GND_CRS_Lon_Name;
        TableLayoutPanel tableLayoutPanel1;
        private DarkLabel BTN_CamInfo;
        public DarkListView GimbalTrackPoints;
        public Panel GimbalTrackPanel;

        /// <summary>
        /// Container passed to the ToolTip constructor, which registers the tooltip with it.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Initialize Components and UI.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.BTN_CamModePilot = new DarkUI.Controls.DarkButton();
            this.CameraActions = new System.Windows.Forms.TableLayoutPanel();
            this.BTN_CamModeCalIR = new DarkUI.Controls.DarkButton();
            this.BTN_CamModeRec = new DarkUI.Controls.DarkButton();
            this.BTN_CamModeDayIR = new DarkUI.Controls.DarkButton();
            this.BTN_CamModeStow = new DarkUI.Controls.DarkButton();
            this.BTN_CamModeObserve = new DarkUI.Controls.DarkButton();
            this.BTN_Derotation = new DarkUI.Controls.DarkButton();
            this.BTN_Snapshot = new DarkUI.Controls.DarkButton();
            this.BTN_AutoTracking = new DarkUI.Controls.DarkButton();
            this.GND_Crs_Table = new System.Windows.Forms.TableLayoutPanel();
            this.GND_CRS_Alt_Value = new DarkUI.Controls.DarkLabel();
            this.GND_CRS_Lon_Value = new DarkUI.Controls.DarkLabel();
            this.GND_CRS_Lat_Value = new DarkUI.Controls.DarkLabel();
            this.GND_CRS_Alt_Name = new DarkUI.Controls.DarkLabel();
            this.GND_CRS_Lat_Name = new DarkUI.Controls.DarkLabel();
            this.GND_CRS_Lon_Name = new DarkUI.Controls.DarkLabel();
            this.OSJ_Panel = new System.Windows.Forms.Panel();
            this.gimbalMavIndication = new GimbalControlPlugin.GimbalMavIndication();
            this.BTN_CamInfo = new DarkUI.Controls.DarkLabel();
            this.PayLoadControlPanel = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.BTN_PayloadOff = new DarkUI.Controls.DarkButton();
            this.BTN_PayloadOn = new DarkUI.Controls.DarkButton();
            this.BTN_ToggleJoystick = new System.Windows.Forms.ToolStripButton();
            this.BTN_JoystickSettings = new System.Windows.Forms.PictureBox();
            this.BTN_VTX_On = new DarkUI.Controls.DarkButton();
            this.BTN_VTX_Off = new DarkUI.Controls.DarkButton();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.PanelSplitter1 = new System.Windows.Forms.Panel();
            this.PanelSplitter2 = new System.Windows.Forms.Panel();
            this.GimbalTrackPoints = new DarkUI.Controls.DarkListView();
            this.GimbalTrackPanel = new System.Windows.Forms.Panel();
            this.CameraActions.SuspendLayout();
            this.GND_Crs_Table.SuspendLayout();
            this.OSJ_Panel.SuspendLayout();
            this.PayLoadControlPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.BTN_JoystickSettings)).BeginInit();
            this.GimbalTrackPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // BTN_CamModePilot
            // 
            this.BTN_CamModePilot.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BTN_CamModePilot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BTN_CamModePilot.HighlightOnMouseOver = false;
            this.BTN_CamModePilot.Location = new System.Drawing.Point(150, 3);
            this.BTN_CamModePilot.Name = "BTN_CamModePilot";
            this.BTN_CamModePilot.Padding = new System.Windows.Forms.Padding(5);
            this.BTN_CamModePilot.Size = new System.Drawing.Size(74, 22);
            this.BTN_CamModePilot.TabIndex = 10;
            this.BTN_CamModePilot.Text = "PILOT";
            this.BTN_CamModePilot.Click += new System.EventHandler(this.BTN_CamModePilot_Click);
            // 
            // CameraActions
            // 
            this.CameraActions.ColumnCount = 3;
            this.CameraActions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 51.95531F));
            this.CameraActions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 48.04469F));
            this.CameraActions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 79F));
            this.CameraActions.Controls.Add(this.BTN_CamModeCalIR, 2, 1);
            this.CameraActions.Controls.Add(this.BTN_CamModeRec, 1, 1);
            this.CameraActions.Controls.Add(this.BTN_CamModeDayIR, 0, 1);
            this.CameraActions.Controls.Add(this.BTN_CamModeStow, 0, 0);
            this.CameraActions.Controls.Add(this.BTN_CamModeObserve, 1, 0);
            this.CameraActions.Controls.Add(this.BTN_CamModePilot, 2, 0);
            this.CameraActions.Controls.Add(this.BTN_Derotation, 0, 2);
            this.CameraActions.Controls.Add(this.BTN_Snapshot, 1, 2);
            this.CameraActions.Controls.Add(this.BTN_AutoTracking, 2, 2);
            this.CameraActions.Dock = System.Windows.Forms.DockStyle.Top;
            this.CameraActions.Location = new System.Drawing.Point(0, 25);
            this.CameraActions.Name = "CameraActions";
            this.CameraActions.RowCount = 3;
            this.CameraActions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33334F));
            this.CameraActions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33334F));
            this.CameraActions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33334F));
            this.CameraActions.Size = new System.Drawing.Size(227, 86);
            this.CameraActions.TabIndex = 15;
            // 
            // BTN_CamModeCalIR
            // 
            this.BTN_CamModeCalIR.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BTN_CamModeCalIR.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BTN_CamModeCalIR.HighlightOnMouseOver = false;
            this.BTN_CamModeCalIR.Location = new System.Drawing.Point(150, 31);
            this.BTN_CamModeCalIR.Name = "BTN_CamModeCalIR";
            this.BTN_CamModeCalIR.Padding = new System.Windows.Forms.Padding(5);
            this.BTN_CamModeCalIR.Size = new System.Drawing.Size(74, 22);
            this.BTN_CamModeCalIR.TabIndex = 16;
            this.BTN_CamModeCalIR.Text = "Cal. IR";
            this.BTN_CamModeCalIR.Click += new System.EventHandler(this.BTN_CamModeCalIR_Click);
            // 
            // BTN_CamModeRec
            // 
            this.BTN_CamModeRec.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BTN_CamModeRec.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BTN_CamModeRec.HighlightOnMouseOver = false;
            this.BTN_CamModeRec.Location = new System.Drawing.Point(79, 31);
            this.BTN_CamModeRec.Name = "BTN_CamModeRec";
            this.BTN_CamModeRec.Padding = new System.Windows.Forms.Padding(5);
            this.BTN_CamModeRec.Size = new System.Drawing.Size(65, 22);
            this.BTN_CamModeRec.TabIndex = 16;
            this.BTN_CamModeRec.Text = "Rec on/off";
            this.BTN_CamModeRec.Click += new System.EventHandler(this.BTN_CamModeRec_Click);
            // 
            // BTN_CamModeDayIR
            // 
            this.BTN_CamModeDayIR.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BTN_CamModeDayIR.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BTN_CamModeDayIR.HighlightOnMouseOver = false;
            this.BTN_CamModeDayIR.Location = new System.Drawing.Point(3, 31);
            this.BTN_CamModeDayIR.Name = "BTN_CamModeDayIR";
            this.BTN_CamModeDayIR.Padding = new System.Windows.Forms.Padding(5);
            this.BTN_CamModeDayIR.Size = new System.Drawing.Size(70, 22);
            this.BTN_CamModeDayIR.TabIndex = 16;
            this.BTN_CamModeDayIR.Text = "Day IR";
            this.BTN_CamModeDayIR.Click += new System.EventHandler(this.BTN_CamModeDayIR_Click);
            // 
            // BTN_CamModeStow
            // 
            this.BTN_CamModeStow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(63)))), ((int)(((byte)(65)))));
            this.BTN_CamModeStow.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BTN_CamModeStow.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BTN_CamModeStow.HighlightOnMouseOver = false;
            this.BTN_CamModeStow.Location = new System.Drawing.Point(3, 3);
            this.BTN_CamModeStow.Name = "BTN_CamModeStow";
            this.BTN_CamModeStow.Padding = new System.Windows.Forms.Padding(5);
            this.BTN_CamModeStow.Size = new System.Drawing.Size(70, 22);
            this.BTN_CamModeStow.TabIndex = 9;
            this.BTN_CamModeStow.Text = "STOW";
            this.BTN_CamModeStow.Click += new System.EventHandler(this.BTN_CamModeStow_Click);
            // 
            // BTN_CamModeObserve
            // 
            this.BTN_CamModeObserve.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BTN_CamModeObserve.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BTN_CamModeObserve.HighlightOnMouseOver = false;
            this.BTN_CamModeObserve.Location = new System.Drawing.Point(79, 3);
            this.BTN_CamModeObserve.Name = "BTN_CamModeObserve";
            this.BTN_CamModeObserve.Padding = new System.Windows.Forms.Padding(5);
            this.BTN_CamModeObserve.Size = new System.Drawing.Size(65, 22);
            this.BTN_CamModeObserve.TabIndex = 10;
            this.BTN_CamModeObserve.Text = "OBSERVE";
            this.BTN_CamModeObserve.Click += new System.EventHandler(this.BTN_CamModeObserve_Click);
            // 
            // BTN_Derotation
            // 
            this.BTN_Derotation.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BTN_Derotation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BTN_Derotation.Location = new System.Drawing.Point(3, 59);
            this.BTN_Derotation.Name = "BTN_Derotation";
            this.BTN_Derotation.Padding = new System.Windows.Forms.Padding(5);
            this.BTN_Derotation.Size = new System.Drawing.Size(70, 24);
            this.BTN_Derotation.TabIndex = 17;
            this.BTN_Derotation.Text = "Derotation";
            this.BTN_Derotation.Click += new System.EventHandler(this.BTN_Derotation_Click);
            // 
            // BTN_Snapshot
            // 
            this.BTN_Snapshot.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BTN_Snapshot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BTN_Snapshot.Location = new System.Drawing.Point(79, 59);
            this.BTN_Snapshot.Name = "BTN_Snapshot";
            this.BTN_Snapshot.Padding = new System.Windows.Forms.Padding(5);
            this.BTN_Snapshot.Size = new System.Drawing.Size(65, 24);
            this.BTN_Snapshot.TabIndex = 18;
            this.BTN_Snapshot.Text = "Snapshot";
            this.BTN_Snapshot.Click += new System.EventHandler(this.BTN_Snapshot_Click);
            // 
            // BTN_AutoTracking
            // 
            this.BTN_AutoTracking.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BTN_AutoTracking.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BTN_AutoTracking.Location = new System.Drawing.Point(150, 59);
            this.BTN_AutoTracking.Name = "BTN_AutoTracking";
            this.BTN_AutoTracking.Padding = new System.Windows.Forms.Padding(5);
            this.BTN_AutoTracking.Size = new System.Drawing.Size(74, 24);
            this.BTN_AutoTracking.TabIndex = 19;
            this.BTN_AutoTracking.Text = "Auto-Tracking";
            this.BTN_AutoTracking.Click += new System.EventHandler(this.BTN_AutoTracking_Click);
            // 
            // GND_Crs_Table
            // 
            this.GND_Crs_Table.ColumnCount = 3;
            this.GND_Crs_Table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.GND_Crs_Table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.GND_Crs_Table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.GND_Crs_Table.Controls.Add(this.GND_CRS_Alt_Value, 2, 1);
            this.GND_Crs_Table.Controls.Add(this.GND_CRS_Lon_Value, 1, 1);
            this.GND_Crs_Table.Controls.Add(this.GND_CRS_Lat_Value, 0, 1);
            this.GND_Crs_Table.Controls.Add(this.GND_CRS_Alt_Name, 2, 0);
            this.GND_Crs_Table.Controls.Add(this.GND_CRS_Lat_Name, 0, 0);
            this.GND_Crs_Table.Controls.Add(this.GND_CRS_Lon_Name, 1, 0);
            this.GND_Crs_Table.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.GND_Crs_Table.Location = new System.Drawing.Point(0, 143);
            this.GND_Crs_Table.Name = "GND_Crs_Table";
            this.GND_Crs_Table.RowCount = 2;
            this.GND_Crs_Table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.GND_Crs_Table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.GND_Crs_Table.Size = new System.Drawing.Size(227, 35);
            this.GND_Crs_Table.TabIndex = 18;
            // 
            // GND_CRS_Alt_Value
            // 
            this.GND_CRS_Alt_Value.AutoSize = true;
            this.GND_CRS_Alt_Value.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GND_CRS_Alt_Value.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.GND_CRS_Alt_Value.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.GND_CRS_Alt_Value.Location = new System.Drawing.Point(153, 17);
            this.GND_CRS_Alt_Value.Name = "GND_CRS_Alt_Value";
            this.GND_CRS_Alt_Value.Size = new System.Drawing.Size(71, 18);
            this.GND_CRS_Alt_Value.TabIndex = 5;
            this.GND_CRS_Alt_Value.Text = "0.00000";
            this.GND_CRS_Alt_Value.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // GND_CRS_Lon_Value
            // 
            this.GND_CRS_Lon_Value.AutoSize = true;
            this.GND_CRS_Lon_Value.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GND_CRS_Lon_Value.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.GND_CRS_Lon_Value.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.GND_CRS_Lon_Value.Location = new System.Drawing.Point(78, 17);
            this.GND_CRS_Lon_Value.Name = "GND_CRS_Lon_Value";
            this.GND_CRS_Lon_Value.Size = new System.Drawing.Size(69, 18);
            this.GND_CRS_Lon_Value.TabIndex = 4;
            this.GND_CRS_Lon_Value.Text = "0.00000";
            this.GND_CRS_Lon_Value.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // GND_CRS_Lat_Value
            // 
            this.GND_CRS_Lat_Value.AutoSize = true;
            this.GND_CRS_Lat_Value.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GND_CRS_Lat_Value.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.GND_CRS_Lat_Value.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.GND_CRS_Lat_Value.Location = new System.Drawing.Point(3, 17);
            this.GND_CRS_Lat_Value.Name = "GND_CRS_Lat_Value";
            this.GND_CRS_Lat_Value.Size = new System.Drawing.Size(69, 18);
            this.GND_CRS_Lat_Value.TabIndex = 3;
            this.GND_CRS_Lat_Value.Text = "0.00000";
            this.GND_CRS_Lat_Value.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // GND_CRS_Alt_Name
            // 
            this.GND_CRS_Alt_Name.AutoSize = true;
            this.GND_CRS_Alt_Name.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GND_CRS_Alt_Name.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.GND_CRS_Alt_Name.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.GND_CRS_Alt_Name.Location = new System.Drawing.Point(153, 0);
            this.GND_CRS_Alt_Name.Name = "GND_CRS_Alt_Name";
            this.GND_CRS_Alt_Name.Size = new System.Drawing.Size(71, 17);
            this.GND_CRS_Alt_Name.TabIndex = 2;
            this.GND_CRS_Alt_Name.Text = "Altitude:";
            this.GND_CRS_Alt_Name.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // GND_CRS_Lat_Name
            // 
            this.GND_CRS_Lat_Name.AutoSize = true;
            this.GND_CRS_Lat_Name.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GND_CRS_Lat_Name.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.GND_CRS_Lat_Name.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.GND_CRS_Lat_Name.Location = new System.Drawing.Point(78, 0);
            this.GND_CRS_Lat_Name.Name = "GND_CRS_Lat_Name";
            this.GND_CRS_Lat_Name.Size = new System.Drawing.Size(69, 17);
            this.GND_CRS_Lat_Name.TabIndex = 1;
            this.GND_CRS_Lat_Name.Text = "Latitude:";
            this.GND_CRS_Lat_Name.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // GND_CRS_Lon_Name
            // 
            this.GND_CRS_Lon_Name.AutoSize = true;
            this.GND_CRS_Lon_Name.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GND_CRS_Lon_Name.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.GND_CRS_Lon_Name.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.GND_CRS_Lon_Name.Location = new System.Drawing.Point(3, 0);
            this.GND_CRS_Lon_Name.Name = "GND_CRS_Lon_Name";
            this.GND_CRS_Lon_Name.Size = new System.Drawing.Size(69, 17);
            this.GND_CRS_Lon_Name.TabIndex = 0;
            this.GND_CRS_Lon_Name.Text = "Longitude:";
            this.GND_CRS_Lon_Name.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // OSJ_Panel
            // 
            this.OSJ_Panel.Controls.Add(this.gimbalMavIndication);
            this.OSJ_Panel.Controls.Add(this.BTN_CamInfo);
            this.OSJ_Panel.Controls.Add(this.GND_Crs_Table);
            this.OSJ_Panel.Dock = System.Windows.Forms.DockStyle.Top;
            this.OSJ_Panel.Location = new System.Drawing.Point(0, 116);
            this.OSJ_Panel.Name = "OSJ_Panel";
            this.OSJ_Panel.Size = new System.Drawing.Size(227, 178);
            this.OSJ_Panel.TabIndex = 16;
            // 
            // gimbalMavIndication
            // 
            this.gimbalMavIndication.CamFOV = 0F;
            this.gimbalMavIndication.CamPitch = 0F;
            this.gimbalMavIndication.CamRoll = 0F;
            this.gimbalMavIndication.Dock = System.Windows.Forms.DockStyle.Top;
            this.gimbalMavIndication.FovConeColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.gimbalMavIndication.Location = new System.Drawing.Point(0, 20);
            this.gimbalMavIndication.Name = "gimbalMavIndication";
            this.gimbalMavIndication.OutlineColor = System.Drawing.Color.White;
            this.gimbalMavIndication.Padding = new System.Windows.Forms.Padding(2);
            this.gimbalMavIndication.RayColor = System.Drawing.Color.White;
            this.gimbalMavIndication.Size = new System.Drawing.Size(227, 116);
            this.gimbalMavIndication.TabIndex = 20;
            // 
            // BTN_CamInfo
            // 
            this.BTN_CamInfo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BTN_CamInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.BTN_CamInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.BTN_CamInfo.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.BTN_CamInfo.Location = new System.Drawing.Point(0, 0);
            this.BTN_CamInfo.Name = "BTN_CamInfo";
            this.BTN_CamInfo.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.BTN_CamInfo.Size = new System.Drawing.Size(227, 20);
            this.BTN_CamInfo.TabIndex = 19;
            this.BTN_CamInfo.Text = "Cam Info";
            // 
            // PayLoadControlPanel
            // 
            this.PayLoadControlPanel.Controls.Add(this.tableLayoutPanel1);
            this.PayLoadControlPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.PayLoadControlPanel.Location = new System.Drawing.Point(0, 299);
            this.PayLoadControlPanel.Name = "PayLoadControlPanel";
            this.PayLoadControlPanel.Size = new System.Drawing.Size(227, 62);
            this.PayLoadControlPanel.TabIndex = 17;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.BTN_PayloadOff, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.BTN_PayloadOn, 2, 0);
            MainView mainView = MainView.GetInstance();
            int mvIndex = -1;
            for (int i = 0; i < mainView.TopMenuToolStrip.Items.Count; i++)
            {
                if (mainView.TopMenuToolStrip.Items[i].Name == "sHealthIndicator" || mainView.TopMenuToolStrip.Items[i].Name == "Manual control over mavlink")
                {
                    mvIndex = i;
                    break;
                }
            }
            if (mvIndex >= 0)
            {
                mainView.TopMenuToolStrip.Items.Insert(mvIndex, this.BTN_ToggleJoystick);
            }
            else
            {
                mainView.TopMenuToolStrip.Items.Add(this.BTN_ToggleJoystick);
            }
            this.BTN_ToggleJoystick.Visible = true;
            this.BTN_ToggleJoystick.AutoSize = true;
            this.tableLayoutPanel1.Controls.Add(this.BTN_JoystickSettings, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.BTN_VTX_On, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.BTN_VTX_Off, 3, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(227, 62);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // BTN_PayloadOff
            // 
            this.BTN_PayloadOff.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BTN_PayloadOff.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BTN_PayloadOff.Location = new System.Drawing.Point(148, 3);
            this.BTN_PayloadOff.Name = "BTN_PayloadOff";
            this.BTN_PayloadOff.Padding = new System.Windows.Forms.Padding(5);
            this.BTN_PayloadOff.Size = new System.Drawing.Size(76, 25);
            this.BTN_PayloadOff.TabIndex = 1;
            this.BTN_PayloadOff.Text = "Power Off";
            this.BTN_PayloadOff.Click += new System.EventHandler(this.BTN_PayloadOff_Click);
            // 
            // BTN_PayloadOn
            // 
            this.BTN_PayloadOn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BTN_PayloadOn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BTN_PayloadOn.Location = new System.Drawing.Point(67, 3);
            this.BTN_PayloadOn.Name = "BTN_PayloadOn";
            this.BTN_PayloadOn.Padding = new System.Windows.Forms.Padding(5);
            this.BTN_PayloadOn.Size = new System.Drawing.Size(75, 25);
            this.BTN_PayloadOn.TabIndex = 0;
            this.BTN_PayloadOn.Text = "Power On";
            this.BTN_PayloadOn.Click += new System.EventHandler(this.BTN_PayloadOn_Click);
            // 
            // BTN_ToggleJoystick
            // 
            this.BTN_ToggleJoystick.Image = global::GimbalControlPlugin.Properties.Resources.camera_inactive_light;
            this.BTN_ToggleJoystick.Name = "Gimbal_ToggleJoystick";
            this.BTN_ToggleJoystick.ToolTipText = "Gimbal Joystick";
            this.BTN_ToggleJoystick.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.BTN_ToggleJoystick.Size = new System.Drawing.Size(26, 25);
            // 
            // BTN_JoystickSettings
            // 
            this.BTN_JoystickSettings.BackgroundImage = global::GimbalControlPlugin.Properties.Resources.setting;
            this.BTN_JoystickSettings.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.BTN_JoystickSettings.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.BTN_JoystickSettings.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BTN_JoystickSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BTN_JoystickSettings.Location = new System.Drawing.Point(3, 3);
            this.BTN_JoystickSettings.Name = "BTN_JoystickSettings";
            this.BTN_JoystickSettings.Size = new System.Drawing.Size(26, 25);
            this.BTN_JoystickSettings.TabIndex = 4;
            this.BTN_JoystickSettings.TabStop = false;
            // 
            // BTN_VTX_On
            // 
            this.BTN_VTX_On.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BTN_VTX_On.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BTN_VTX_On.Location = new System.Drawing.Point(67, 34);
            this.BTN_VTX_On.Name = "BTN_VTX_On";
            this.BTN_VTX_On.Padding = new System.Windows.Forms.Padding(5);
            this.BTN_VTX_On.Size = new System.Drawing.Size(75, 25);
            this.BTN_VTX_On.TabIndex = 5;
            this.BTN_VTX_On.Text = "VTX On";
            this.BTN_VTX_On.Click += new System.EventHandler(this.BTN_VTX_On_Click);
            // 
            // BTN_VTX_Off
            // 
            this.BTN_VTX_Off.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BTN_VTX_Off.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BTN_VTX_Off.Location = new System.Drawing.Point(148, 34);
            this.BTN_VTX_Off.Name = "BTN_VTX_Off";
            this.BTN_VTX_Off.Padding = new System.Windows.Forms.Padding(5);
            this.BTN_VTX_Off.Size = new System.Drawing.Size(76, 25);
            this.BTN_VTX_Off.TabIndex = 6;
            this.BTN_VTX_Off.Text = "VTX Off";
            this.BTN_VTX_Off.Click += new System.EventHandler(this.BTN_VTX_Off_Click);
            // 
            // PanelSplitter1
            // 
            this.PanelSplitter1.Dock = System.Windows.Forms.DockStyle.Top;
            this.PanelSplitter1.Location = new System.Drawing.Point(0, 111);
            this.PanelSplitter1.Name = "PanelSplitter1";
            this.PanelSplitter1.Size = new System.Drawing.Size(227, 5);
            this.PanelSplitter1.TabIndex = 18;
            // 
            // PanelSplitter2
            // 
            this.PanelSplitter2.Dock = System.Windows.Forms.DockStyle.Top;
            this.PanelSplitter2.Location = new System.Drawing.Point(0, 294);
            this.PanelSplitter2.Name = "PanelSplitter2";
            this.PanelSplitter2.Size = new System.Drawing.Size(227, 5);
            this.PanelSplitter2.TabIndex = 19;
            // 
            // GimbalTrackPoints
            // 
            this.GimbalTrackPoints.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(69)))), ((int)(((byte)(73)))), ((int)(((byte)(74)))));
            this.GimbalTrackPoints.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GimbalTrackPoints.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.GimbalTrackPoints.Location = new System.Drawing.Point(3, 3);
            this.GimbalTrackPoints.Name = "GimbalTrackPoints";
            this.GimbalTrackPoints.Size = new System.Drawing.Size(219, 92);
            this.GimbalTrackPoints.TabIndex = 20;
            this.GimbalTrackPoints.Visible = false;
            // 
            // GimbalTrackPanel
            // 
            this.GimbalTrackPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.GimbalTrackPanel.Controls.Add(this.GimbalTrackPoints);
            this.GimbalTrackPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.GimbalTrackPanel.Location = new System.Drawing.Point(0, 361);
            this.GimbalTrackPanel.Name = "GimbalTrackPanel";
            this.GimbalTrackPanel.Padding = new System.Windows.Forms.Padding(3);
            this.GimbalTrackPanel.Size = new System.Drawing.Size(227, 100);
            this.GimbalTrackPanel.TabIndex = 21;
            this.GimbalTrackPanel.Visible = false;
            // 
            // GimbalControlDock
            // 
            this.Controls.Add(this.GimbalTrackPanel);
            this.Controls.Add(this.PayLoadControlPanel);
            this.Controls.Add(this.PanelSplitter2);
            this.Controls.Add(this.OSJ_Panel);
            this.Controls.Add(this.PanelSplitter1);
            this.Controls.Add(this.CameraActions);
            this.DefaultDockArea = DarkUI.Docking.DarkDockArea.Right;
            this.DockText = "Gimbal Control";
            this.Name = "GimbalControlDock";
            this.SerializationKey = "DockJoystick";
            this.Size = new System.Drawing.Size(227, 496);
            this.Resize += new System.EventHandler(this.DockJoystick_Resize);
            this.CameraActions.ResumeLayout(false);
            this.GND_Crs_Table.ResumeLayout(false);
            this.GND_Crs_Table.PerformLayout();
            this.OSJ_Panel.ResumeLayout(false);
            this.PayLoadControlPanel.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.BTN_JoystickSettings)).EndInit();
            this.GimbalTrackPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

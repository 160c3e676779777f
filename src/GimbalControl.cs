/*
 * Gimbal plugin for the ground control station host. Run creates the shared GimbalControlApi and
 * the dock, then wires joystick and toolbar events; it must run before RunOnStart and the
 * connection handlers, which all cast pluginUI to GimbalControlDock. RunOnStart adds gimbaloverlay
 * to the map and subscribes to connect and disconnect. While connected, a 250 ms timer rebuilds
 * the overlay: snapshot markers, ground crossing markers, and either the four-corner line-of-sight
 * footprint or an azimuth wedge. Snapshots go both into the GimbalTrackPoints store and into the
 * dock list, and SelectedSnapshotMarker indexes both. RunOnClose saves whether camera control was
 * on.
 */
using DarkUI.Controls;
using DarkUI.Docking;
using gdGCS;
using GDPlugin;
using GMap.NET;
using GMap.NET.WindowsForms;
using GMap.NET.WindowsForms.Markers;
using GimbalControlPlugin.Properties;
using JoystickControlApi;
using MavLinkNet;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using Timer = System.Timers.Timer;

namespace GimbalControlPlugin
{
    public class GimbalControl : IPlugin
    {
        /// <summary>
        /// Static and shared across instances. Run creates it only while it is still null, so it
        /// keeps the startup arguments of the first Run.
        /// </summary>
        public static GimbalControlApi Colibri;
        public static GimbalControl Instance { get; private set; }
        /// <summary>
        /// A new timer is created on each connect, and the disconnect handler disables it.
        /// </summary>
        public Timer gimbalOverlayTimer;
        /// <summary>
        /// Rebuilt on every timer tick. RunOnStart places it first in the map's overlay list.
        /// </summary>
        public GMapOverlay gimbaloverlay = new GMapOverlay("gimbaloverlay");
        /// <summary>
        /// Static point passed with each snapshot to GimbalTrackPoints.AddPoint. The overlay draws
        /// it in red when the mode check passes.
        /// </summary>
        public static Utilities.PointLatLngAlt ptcPoint = new Utilities.PointLatLngAlt();
        /// <summary>
        /// Index into both the GimbalTrackPoints store and the dock list; -1 means no selection.
        /// The marker at this index is drawn red.
        /// </summary>
        private int SelectedSnapshotMarker = -1;
        private string[] StartupArgs;
        /// <summary>
        /// Four line-of-sight corners last copied after a footprint redraw.
        /// </summary>
        private PointLatLng[] lastRenderedLosPoints = new PointLatLng[4];
        public GimbalControl()     // инициализация виджета, запускается 1 раз при запуске GCS
        {
            Instance = this;
        }
        public DarkToolWindow pluginUI { get; set; }
        /// <summary>
        /// Does nothing when pluginUI is null or is not a GimbalControlDock.
        /// </summary>
        public void UpdateJoystickTooltip() =>
            (this.pluginUI as GimbalControlDock)?.UpdateJoystickTooltipSafe();

        #region IPlugin members

        //  Имя плагина
        public string Name { get { return "Gimbal Control"; } }

        //  вкладка после которой вывести виджет
        public string InsertAfter { get { return ""; } }

        //  меню с которым связан виджет
        public string MenuPath { get { return "View/Gimbal Control"; } }

        // версия плагина
        public string gcsVersion { get { return "1.8.11.0"; } }

        //  виджет или вкладка
        public bool isWidget { get { return true; } }

        //   лицензия?
        public bool isLicenseValidated { get; set; }

        #endregion IPlugin members

        #region IPluginCallbacks

        // запускается после того как VFS была проинициализирована, но само ПО еще не запущено
        public void Run()
        {
            // The arguments are copied first, because the dock reads them when it is created below.
            // StartupArgs is read by reflection, so the host's MainView does not have to expose
            // that property. If it is absent or null, StartupArgs stays unset.
            Type type = gdGCS.MainView.GetInstance().GetType();

            // Both reflection checks must pass. Otherwise StartupArgs stays null, and that null
            // goes to the API and the dock.
            if (type.GetProperty("StartupArgs") != null && type.GetProperty("StartupArgs").GetValue(gdGCS.MainView.GetInstance()) != null)
            {
                string[] gcsArgs = (string[])type.GetProperty("StartupArgs").GetValue(gdGCS.MainView.GetInstance());
                StartupArgs = new string[gcsArgs.Length];
                Array.Copy(gcsArgs, StartupArgs, gcsArgs.Length);
            }

            // Later calls to Run reuse the existing instance and do not pass it new arguments.
            if (Colibri is null)
            {
                Colibri = new GimbalControlApi(StartupArgs, false);
            }

            if (pluginUI is null)
            {
                pluginUI = new GimbalControlDock(StartupArgs);
                pluginUI.SerializationKey = "GimbalControlPlugin";
            }

            // Each press flashes the toggle button for about 200 ms. The Checked changes are sent
            // through BeginInvoke on the button's parent strip, and a button with no parent is
            // skipped.
            Colibri.OnJoystickButtonPressed += (object s, List<int> e) => // глобальный ивент перехвата кнопок
            {
                var button = (pluginUI as GimbalControlDock).BTN_ToggleJoystick;
                button.GetCurrentParent()?.BeginInvoke(new Action(() => { button.Checked = true; }));
                System.Threading.Tasks.Task.Run(() =>
                {
                    System.Threading.Thread.Sleep(200);
                    button.GetCurrentParent()?.BeginInvoke(new Action(() =>
                    {
                        button.Checked = false;
                    }));
                });

                // e holds the pressed button numbers; button 5 takes a snapshot.
                if (e.Contains(5))
                {
                    this.OnSnapshotTrigger();
                }
            };

            (pluginUI as GimbalControlDock).BTN_Snapshot.Click += (s, e) =>
            {
                OnSnapshotTrigger();
            };

            (pluginUI as GimbalControlDock).BTN_ToggleJoystick.MouseDown += (s, e) =>
            {
                // Only a right click is handled here; it makes the host swap its joysticks.
                if (e.Button == MouseButtons.Right)
                {
                    MainView.GetInstance().OnSwapJoysticks(MainView.GetInstance().joysticks);
                }
            };

        }

        //  запускается когда ПО собирается закрыться
        public void RunOnClose()
        {
            // A failure while disabling camera control is logged, and the settings are still saved
            // below. The stored flag is false when no API object exists.
            try
            {
                if (Colibri != null)
                {
                    Settings.Default.JoysickWasActive = Colibri.IsCameraControlEnabled;
                    Colibri.DisableCameraControl();
                }
                else
                {
                    Settings.Default.JoysickWasActive = false;
                }
            }
            catch
            {
                MainView.log.Warning("DisableCameraControl is crashed.");

            }
            Settings.Default.Save();
        }

        //  запускается после входа в интерфейс пользователя ПО
        public void RunOnStart()
        {
            // The Contains check keeps a second RunOnStart from adding the overlay twice.
            if (!MainView._dockMap.GDMap.MapControl.Overlays.Contains(gimbaloverlay))
                MainView._dockMap.GDMap.MapControl.Overlays.Insert(0, gimbaloverlay);

            // The overlay timer and the list handlers only exist between these two events.
            MainView.Connected += MainView_Connected;
            MainView.Disconnected += MainView_Disconnected;
        }

        /// <summary>
        /// Records the current ground crossing point as a snapshot. Nothing happens without a
        /// MAVLink connection.
        /// </summary>
        private void OnSnapshotTrigger()
        {
            Utilities.PointLatLngAlt gndPoint;

            if (MainView.MavConnection != null)
            {
                gndPoint = new Utilities.PointLatLngAlt(MainView.MavConnection.CurrentState.gndCrsLat, MainView.MavConnection.CurrentState.gndCrsLon, MainView.MavConnection.CurrentState.gndCrsAlt);

                // 0 and 400 are both treated as empty values. The point is accepted when either
                // coordinate holds another value, so lat 0 with lng 30.5 is still stored.
                if ((gndPoint.Lat != 0d && gndPoint.Lat != 400d) || (gndPoint.Lng != 0d && gndPoint.Lng != 400d))
                {
                    // The point goes into the store first. The list item is added later through
                    // BeginInvoke, because this method is also reached from the joystick event.
                    GimbalTrackPoints.GetInstance().AddPoint(ptcPoint, gndPoint);

                    (pluginUI as GimbalControlDock).BeginInvoke(new MethodInvoker(() =>
                        {
                            var item = new DarkUI.Controls.DarkListItem($"{gndPoint.Lat.ToString("0.00000")}; {gndPoint.Lng.ToString("0.00000")}; {gndPoint.Alt.ToString("0.0")}");
                            (pluginUI as GimbalControlDock).GimbalTrackPoints.Items.Add(item);
                        }
                    ));
                }
            }
        }

        /// <summary>
        /// Runs only while connected. A multiple selection leaves the previous index unchanged.
        /// </summary>
        private void GimbalTrackPoints_SelectedIndicesChanged(object sender, EventArgs e)
        {
            if ((pluginUI as GimbalControlDock).GimbalTrackPoints.SelectedIndices.Count == 1) // выведет -1 если выбрано несколько
            {
                SelectedSnapshotMarker = (pluginUI as GimbalControlDock).GimbalTrackPoints.SelectedIndices[0]; // фиксация текущего маркера
            }
        }

        /// <summary>
        /// Runs only while connected. The list and its panel are shown when the store, not the
        /// list, has any points.
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var points = GimbalTrackPoints.GetInstance().GetAll();

            (pluginUI as GimbalControlDock).GimbalTrackPoints.Visible = points.Count > 0;
            (pluginUI as GimbalControlDock).GimbalTrackPanel.Visible = points.Count > 0;

            if ((pluginUI as GimbalControlDock).GimbalTrackPoints.Items.Count > 0)
            {
                // Решение обхода "краша" для установки выбранного индекса в 0 (только если есть элементы)
                (pluginUI as GimbalControlDock).GimbalTrackPoints.SelectItem(0);
            }
        }

        /// <summary>
        /// Builds a new context menu on each right click over the list. Each action re-reads the
        /// single selected index and otherwise falls back to the last stored index.
        /// </summary>
        private void GimbalTrackPoints_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;

            var ctx_menu = new DarkContextMenu();
            ctx_menu.Items.Add("Delete selected").Click += (item_s, item_e) =>
            {
                if ((pluginUI as GimbalControlDock).GimbalTrackPoints.SelectedIndices.Count == 1) // выведет -1 если выбрано несколько
                {
                    SelectedSnapshotMarker = (pluginUI as GimbalControlDock).GimbalTrackPoints.SelectedIndices[0];
                }

                // The store entry is removed first. The list item is removed only when the index
                // falls within the list.
                GimbalTrackPoints.GetInstance().RemoveAt(SelectedSnapshotMarker);

                if (SelectedSnapshotMarker >= 0 && SelectedSnapshotMarker < (pluginUI as GimbalControlDock).GimbalTrackPoints.Items.Count)
                {
                    (pluginUI as GimbalControlDock).GimbalTrackPoints.Items.RemoveAt(SelectedSnapshotMarker);
                }

                // Resetting to -1 leaves no track marker drawn red.
                SelectedSnapshotMarker = -1;
            };

            ctx_menu.Items.Add("Copy MGRS to clipboard").Click += (item_s, item_e) =>
            {
                if ((pluginUI as GimbalControlDock).GimbalTrackPoints.SelectedIndices.Count == 1) // выведет -1 если выбрано несколько
                {
                    SelectedSnapshotMarker = (pluginUI as GimbalControlDock).GimbalTrackPoints.SelectedIndices[0];
                }
                // Uses the same index as the list, so the store and the list must stay in the same
                // order.
                var mgrs = GimbalTrackPoints.GetInstance().GetAt(SelectedSnapshotMarker).MGRS();
                var buffer = $"MGRS: {mgrs}\n";

                Clipboard.SetText(buffer);
            };

            ctx_menu.Items.Add("Copy SK42 to clipboard").Click += (item_s, item_e) =>
            {
                if ((pluginUI as GimbalControlDock).GimbalTrackPoints.SelectedIndices.Count == 1) // выведет -1 если выбрано несколько
                {
                    SelectedSnapshotMarker = (pluginUI as GimbalControlDock).GimbalTrackPoints.SelectedIndices[0];
                }
                string sk42 = GimbalTrackPoints.GetInstance().GetAt(SelectedSnapshotMarker).SK42();
                string sk42_xy = GimbalTrackPoints.GetInstance().GetAt(SelectedSnapshotMarker).SK42_Meters();
                string buffer = $"SK42: {sk42}\nSK42(Meters): {sk42_xy}\n";

                Clipboard.SetText(buffer);
            };

            // Converts the mouse position, which is relative to the list, to screen coordinates
            // for the menu.
            Point point = (pluginUI as GimbalControlDock).GimbalTrackPoints.PointToScreen(new Point(e.X, e.Y));

            ctx_menu.Show(point);
        }

        private void MainView_Connected(object sender, EventArgs e)
        {
            // System.Timers.Timer raises Elapsed through the dock on the UI thread, which also
            // paints the map and changes the snapshot list.
            this.gimbalOverlayTimer = new Timer { Enabled = true, Interval = 250, SynchronizingObject = this.pluginUI };
            // Timer events and list handlers are attached here and removed on disconnect, so they
            // are attached once per connection.
            this.gimbalOverlayTimer.Elapsed += this.GimbalOverlayTimer_Tick;
            (pluginUI as GimbalControlDock).GimbalTrackPoints.Items.CollectionChanged += Items_CollectionChanged;
            (pluginUI as GimbalControlDock).GimbalTrackPoints.SelectedIndicesChanged += GimbalTrackPoints_SelectedIndicesChanged;
            (pluginUI as GimbalControlDock).GimbalTrackPoints.MouseDown += GimbalTrackPoints_MouseDown;

            // Removes anything left on the overlay from an earlier session.
            this.cleanCameraOverlay();
        }

        private void MainView_Disconnected(object sender, EventArgs e)
        {
            // Guards a disconnect that arrives before any connect.
            if (gimbalOverlayTimer != null)
            {
                this.gimbalOverlayTimer.Enabled = false;
                this.gimbalOverlayTimer.Elapsed -= this.GimbalOverlayTimer_Tick;
            }

            (pluginUI as GimbalControlDock).GimbalTrackPoints.Items.CollectionChanged -= Items_CollectionChanged;
            (pluginUI as GimbalControlDock).GimbalTrackPoints.SelectedIndicesChanged -= GimbalTrackPoints_SelectedIndicesChanged;
            (pluginUI as GimbalControlDock).GimbalTrackPoints.MouseDown -= GimbalTrackPoints_MouseDown;
        }

        private void GimbalOverlayTimer_Tick(object sender, EventArgs e)
        {
            this.updateCameraOverlay();
        }

        /// <summary>
        /// Called on every tick. A hidden dock clears the overlay and stops here.
        /// </summary>
        private void updateCameraOverlay()
        {
            if (!this.pluginUI.Visible)
            {
                this.cleanCameraOverlay();
                return;
            }


            if (MainView.MavConnection != null)
            {
                // Sets the map's HoldInvalidation flag before markers and polygons are replaced.
                MainView._dockMap.GDMap.MapControl.HoldInvalidation = true;
                // Markers are rebuilt from scratch each tick. Polygons are cleared separately in
                // each branch below.
                this.gimbaloverlay.Markers.Clear();

                #region Track Marker
                List<GimbalTrackPoint> points = GimbalTrackPoints.GetInstance().GetAll();
                if (points.Count > 0)
                {
                    for (int i = 0; i < points.Count; i++)
                    {
                        // Example: with SelectedSnapshotMarker 2, the third point is red and the
                        // rest are white.
                        var selected = (i == SelectedSnapshotMarker);
                        this.gimbaloverlay.Markers.Add(new GMapMarkerTrackPoint(points[i].gndPoint, selected ? Color.Red : Color.White));
                    }
                }
                #endregion

                Utilities.PointLatLngAlt point_gnd = new Utilities.PointLatLngAlt();

                #region Ground Los Marker
                // The altitude is taken from NvGndCrsReport, not from CurrentState.gndCrsAlt, so
                // all three values come from the report.
                if (
                    !float.IsNaN(MainView.MavConnection.CurrentState.gndCrsLat) &&
                    !float.IsNaN(MainView.MavConnection.CurrentState.gndCrsLon) &&
                    !float.IsNaN(MainView.MavConnection.CurrentState.NvGndCrsReport.gndCrsAlt))
                {
                    try
                    {
                        point_gnd.Lat = MainView.MavConnection.CurrentState.gndCrsLat;
                        point_gnd.Lng = MainView.MavConnection.CurrentState.gndCrsLon;
                        point_gnd.Alt = MainView.MavConnection.CurrentState.NvGndCrsReport.gndCrsAlt;

                        // Copies the report's altitude into the state, where OnSnapshotTrigger
                        // reads it.
                        MainView.MavConnection.CurrentState.gndCrsAlt = MainView.MavConnection.CurrentState.NvGndCrsReport.gndCrsAlt;
                    }
                    catch { }

                    if (MainView.MavConnection.CurrentState.NV_Connected)
                    {
                        // The red marker appears only when NV_Mode equals 7 and ptcPoint is set.
                        if (MainView.MavConnection.CurrentState.NV_Mode == 7 && !ptcPoint.isEmpty())
                        {
                            this.addCameraPTCMarker(ptcPoint.Lng, ptcPoint.Lat, Color.Red);
                        }
                        // Same empty-value rule as in OnSnapshotTrigger. A valid crossing gets a
                        // lime marker and an SRTM ground height lookup.
                        if ((point_gnd.Lat != 0 && point_gnd.Lat != 400) || (point_gnd.Lng != 0 && point_gnd.Lng != 400))
                        {
                            this.addCameraPTCMarker(point_gnd.Lng, point_gnd.Lat, Color.Lime);
                            // получить альтитуту поверхности земли в точки при помощи SRTM *.hgt файлов
                            var altresult = Utilities.srtm.getAltitude(point_gnd.Lat, point_gnd.Lng, 16);

                            if (altresult.currenttype == Utilities.srtm.tiletype.valid)
                            {
                                // Only a valid SRTM tile result is sent as a command and
                                // overwrites gndCrsAlt in the state.
                                MainView.MavConnection.DoCommandFast(MavCmd.DoDigicamControl, 17, (float)altresult.alt, 0, 0, 0, 0, 0); // записать в аплинк

                                MainView.MavConnection.CurrentState.gndCrsAlt = (float)altresult.alt; // записать в Ground Alt
                            }
                        }
                    }
                }
                #endregion Ground Los Marker

                #region LOS/Vehicle
                // With exactly four line-of-sight points, this draws the footprint and a cone.
                // Otherwise it draws the ground line and the azimuth wedge. With no NV link,
                // polygons are cleared.
                if (MainView.MavConnection.CurrentState.NV_Connected)
                {
                    // если есть данные la от CT
                    if (MainView.MavConnection.CurrentState.gimbal_los_points.Count == 4)
                    {
                        // The list itself is the lock object. The copy and the polygons are built
                        // while it is held.
                        lock (MainView.MavConnection.CurrentState.gimbal_los_points)
                        {
                            var copy = MainView.MavConnection.CurrentState.gimbal_los_points.ToArray();

                            //  перерисовка фигуры
                            if (!this.lastRenderedLosPoints.Equals(copy))
                            {
                                this.gimbaloverlay.Polygons.Clear(); // очистка

                                // создание фигуры
                                GMapPolygon poly = new GMapPolygon(MainView.MavConnection.CurrentState.gimbal_los_points, "Los");
                                poly.Fill = new SolidBrush(Color.FromArgb(100, Color.Green));
                                poly.Stroke = new Pen(Color.Black, 2);

                                // Semi-transparent green footprint with a black outline, built
                                // from the live list.
                                this.gimbaloverlay.Polygons.Add(poly);

                                // обновление списка
                                Array.Copy(copy, this.lastRenderedLosPoints, 4);
                            }

                            // The cone runs from the vehicle to corners 0 and 1 and back, then to
                            // corners 2 and 3 and back. This draws two thin triangles from the
                            // vehicle to the footprint.
                            try
                            {
                                // маркер машинки
                                GMapPolygon poly2 = new GMapPolygon(new List<PointLatLng>()
                                {
                                    MainView.MavConnection.CurrentState.VehiclePosition,
                                    MainView.MavConnection.CurrentState.gimbal_los_points[0],
                                    MainView.MavConnection.CurrentState.gimbal_los_points[1],
                                    MainView.MavConnection.CurrentState.VehiclePosition,
                                    MainView.MavConnection.CurrentState.gimbal_los_points[2],
                                    MainView.MavConnection.CurrentState.gimbal_los_points[3],
                                    MainView.MavConnection.CurrentState.VehiclePosition
                                }, "Cone");
                                poly2.Fill = new SolidBrush(Color.Transparent);
                                poly2.Stroke = new Pen(Color.Black, 1);

                                this.gimbaloverlay.Polygons.Add(poly2);
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        try
                        {
                            // Polygons are cleared on every tick in this branch.
                            this.gimbaloverlay.Polygons.Clear();

                            // если есть данные gndCrs от CT
                            if ((point_gnd.Lat != 0 && point_gnd.Lat != 400) || (point_gnd.Lng != 0 && point_gnd.Lng != 400) && !double.IsNaN(point_gnd.Lat) && !double.IsNaN(point_gnd.Lng))
                            {
                                // A closed path out and back makes a dashed lime line from the
                                // vehicle to the ground crossing.
                                GMapPolygon poly = new GMapPolygon(new List<PointLatLng>()
                                        {
                                            new Utilities.PointLatLngAlt(MainView.MavConnection.CurrentState.VehiclePosition),
                                            new Utilities.PointLatLngAlt(point_gnd),
                                            new Utilities.PointLatLngAlt(MainView.MavConnection.CurrentState.VehiclePosition),
                                        }, "GND");
                                poly.Fill = new SolidBrush(Color.Transparent);
                                poly.Stroke = new Pen(Color.Lime, 2) { DashPattern = new float[] { 2, 2 } };

                                this.gimbaloverlay.Polygons.Add(poly);
                            }
                            //   Линия
                            double _azimuth = double.NaN;
                            // 70 is the default field of view when the report gives no positive
                            // value.
                            double _fov = 70;
                            if (MainView.MavConnection.CurrentState.NvSysReport.fov > 0 && !double.IsNaN(MainView.MavConnection.CurrentState.NvSysReport.fov))
                            {
                                _fov = MainView.MavConnection.CurrentState.NvSysReport.fov;
                            }

                            // Azimuth sources, tried in order: the line-of-sight report, when
                            // azimuth or elevation is nonzero and azimuth is a number; then the
                            // mount's absolute yaw, when valid, nonzero and not NaN; then vehicle
                            // yaw converted to degrees plus NV_Roll. The last two are used only
                            // when attitude is valid. Example: yaw pi/2 and NV_Roll 15 give 105.
                            // With no source, the azimuth stays NaN and no wedge is drawn.
                            if ((MainView.MavConnection.CurrentState.NvLosReport.losAzimuth != 0 || MainView.MavConnection.CurrentState.NvLosReport.losElevation != 0)
                                && !double.IsNaN(MainView.MavConnection.CurrentState.NvLosReport.losAzimuth))
                            {
                                _azimuth = MainView.MavConnection.CurrentState.NvLosReport.losAzimuth;
                            }
                            else
                            {
                                if (MainView.MavConnection.CurrentState.Attitude.IsValid)
                                {
                                    if (MainView.MavConnection.CurrentState.MountOrientation.IsValid && !float.IsNaN(MainView.MavConnection.CurrentState.MountOrientation.YawAbsolute) && MainView.MavConnection.CurrentState.MountOrientation.YawAbsolute != 0)
                                    {
                                        _azimuth = MainView.MavConnection.CurrentState.MountOrientation.YawAbsolute;
                                    }
                                    else
                                    {
                                        _azimuth = (( MainView.MavConnection.CurrentState.Attitude.Yaw * 180d / Math.PI) + MainView.MavConnection.CurrentState.NV_Roll);
                                    }
                                }
                            }

                            if (!double.IsNaN(_azimuth))
                            {
                                // The slant range is clamped to 200..2000. A NaN range passes
                                // through Math.Max and Math.Min unchanged, so it is caught and set
                                // to 200.
                                double _len = Math.Min(2000, Math.Max(200, MainView.MavConnection.CurrentState.NvGndCrsReport.gndCrsSlantRange));
                                if (double.IsNaN(_len))
                                {
                                    _len = 200;
                                }

                                // The field of view is clamped to 1..90 degrees so the cosine
                                // below stays above zero.
                                double _clampedFov = Math.Min(90, Math.Max(1, _fov));

                                // Lengthens the edges so the wedge's far side lies at _len along
                                // the centre bearing. Example: fov 70 gives half-angle 35 and cos
                                // 0.819, so 1000 becomes about 1221.
                                _len = _len * (1 / Math.Cos((_clampedFov * Math.PI / 180) * 0.5));

                                // Triangle from the vehicle along bearings azimuth plus and minus
                                // half the field of view, closed back at the vehicle.
                                GMapPolygon poly = new GMapPolygon(new List<PointLatLng>()
                                        {
                                            new Utilities.PointLatLngAlt(MainView.MavConnection.CurrentState.VehiclePosition),
                                            new Utilities.PointLatLngAlt(MainView.MavConnection.CurrentState.VehiclePosition).newpos(_azimuth + _clampedFov * 0.5, _len),
                                            new Utilities.PointLatLngAlt(MainView.MavConnection.CurrentState.VehiclePosition).newpos(_azimuth - _clampedFov * 0.5, _len),
                                            new Utilities.PointLatLngAlt(MainView.MavConnection.CurrentState.VehiclePosition),
                                        }, "azimuth");
                                poly.Fill = new SolidBrush(Color.FromArgb(40, Color.Green));
                                poly.Stroke = new Pen(Color.Lime, 2) { DashPattern = new float[] { 1, 1 } };

                                this.gimbaloverlay.Polygons.Add(poly);
                            }
                        }
                        catch { }
                    }
                }
                else
                {
                    // Without an NV link only polygons are cleared. The track markers added above
                    // stay for this tick.
                    this.gimbaloverlay.Polygons.Clear();
                    return;
                }
            }
            #endregion LOS
        }

        /// <summary>
        /// Takes longitude before latitude and swaps them into PointLatLng(lat, lng). Any exception
        /// from creating or adding the marker is ignored.
        /// </summary>
        public void addCameraPTCMarker(double lng, double lat, System.Drawing.Color color)
        {
            try
            {
                //  точка прицела
                GMapMarkerPTC ptcMarker = new GMapMarkerPTC(new PointLatLng(lat, lng), color);
                ptcMarker.ToolTipMode = GMap.NET.WindowsForms.MarkerTooltipMode.Never;

                this.gimbaloverlay.Markers.Add(ptcMarker);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Removes every polygon and marker from the overlay. It runs on connect and whenever the
        /// dock is hidden.
        /// </summary>
        private void cleanCameraOverlay()
        {
            if (this.gimbaloverlay.Polygons.Count > 0)
            {
                this.gimbaloverlay.Polygons.Clear();
            }
            if (this.gimbaloverlay.Markers.Count > 0)
            {
                this.gimbaloverlay.Markers.Clear();
            }
        }
        #endregion IPluginCallbacks
    }
}

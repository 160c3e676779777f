// Stand-in for the ground control station host (gdGCS) that loads the plug-in: the main window with
// its toolbar and dock map, the message pane, the flight mode table, unit conversion, the log and the
// plug-in interface. It shows what the plug-in does and writes the message and log panes to standard
// output as "LOG <text>" lines. It neither sets nor checks IPlugin.isLicenseValidated.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GMap.NET;
using GMap.NET.WindowsForms;
using GimbalControlPlugin;

namespace GDPlugin
{
    public interface IPlugin
    {
        string Name { get; }
        string InsertAfter { get; }
        string MenuPath { get; }
        string gcsVersion { get; }
        bool isWidget { get; }
        bool isLicenseValidated { get; set; }
        void Run();
        void RunOnStart();
        void RunOnClose();
    }
}

namespace gdGCS
{
    public class MainView : Form
    {
        private static MainView instance;
        public static MAVConnection MavConnection;
        public static event EventHandler Connected;
        public static event EventHandler Disconnected;
        public static event EventHandler ColorModeSwitched;
        public static bool isDayMode = true;
        public static readonly HostLog log = new HostLog();
        public static readonly UnitsConverter UnitsConverter = new UnitsConverter();
        public static DockMap _dockMap;

        public ToolStrip TopMenuToolStrip = new ToolStrip { Dock = DockStyle.Top };
        public List<JoystickDevice> joysticks = new List<JoystickDevice> { JoystickDevice.Current };
        public string[] StartupArgs { get; set; }
        public bool IsConnected { get; private set; }

        public static MainView GetInstance() => instance;

        public MainView()
        {
            instance = this;
            Text = "Ground Control Station";
            Size = new Size(1100, 720);
            KeyPreview = true;
            _dockMap = new DockMap();
            Controls.Add(_dockMap.MainMap);
            Controls.Add(TopMenuToolStrip);
            TopMenuToolStrip.Items.Add(new ToolStripButton("Day/Night", null, (s, e) => SwitchColorMode(!isDayMode)) { Name = "sColorMode" });
            TopMenuToolStrip.Items.Add(new ToolStripLabel("Health") { Name = "sHealthIndicator", Alignment = ToolStripItemAlignment.Right });
        }

        public void OnConnected()
        {
            IsConnected = true;
            Connected?.Invoke(this, EventArgs.Empty);
        }

        public void OnDisconnected()
        {
            IsConnected = false;
            Disconnected?.Invoke(this, EventArgs.Empty);
        }

        public static void SwitchColorMode(bool day)
        {
            isDayMode = day;
            ColorModeSwitched?.Invoke(instance, EventArgs.Empty);
        }

        /// <summary>
        /// Swaps the order of the host's joysticks (vehicle control takes the first).
        /// </summary>
        public void OnSwapJoysticks(List<JoystickDevice> devices)
        {
            devices.Reverse();
            MessageColorManager.AddMessage("Joysticks swapped: " + string.Join(", ", devices.Select(d => d.Name)), "GCS", "", "DockMessages", false);
        }

        /// <summary>
        /// Shows a document in a window of its own; closing the window destroys it.
        /// </summary>
        public void CreateActivateDocument(Control document, string key)
        {
            var form = new Form { Text = key, Name = key, ClientSize = document.Size, Owner = this };
            document.Dock = DockStyle.Fill;
            form.Controls.Add(document);
            form.FormClosed += (s, e) => form.Dispose();
            form.Show();
        }
    }

    /// <summary>
    /// The host's map dock: the map control, its right-click menus and the actions they lead to.
    /// </summary>
    public class DockMap
    {
        public GDMap GDMap = new GDMap();
        public GMapControl MainMap { get { return GDMap.MapControl; } }
        public ContextMenuStrip MapActionsMenu = new DarkUI.Controls.DarkContextMenu();
        public ContextMenuStrip MapPlanningToolsMenu = new DarkUI.Controls.DarkContextMenu();

        public DockMap()
        {
            // The map centres on the vehicle once its position is first known.
            var centre = new Timer { Interval = 500, Enabled = true };
            centre.Tick += (s, e) =>
            {
                var position = MainView.MavConnection?.CurrentState.VehiclePosition ?? PointLatLng.Empty;
                if (!position.IsEmpty)
                {
                    MainMap.Position = position;
                    centre.Dispose();
                }
            };

            // Subscribed first, so MouseDownStart is set before the plug-in's handlers run. A
            // right-click opens the actions menu, Ctrl+right-click the planning tools menu.
            MainMap.MouseDown += (s, e) =>
            {
                GDMap.MouseDownStart = MainMap.FromLocalToLatLng(e.X, e.Y);
                if (e.Button == MouseButtons.Right)
                    (Control.ModifierKeys == Keys.Control ? MapPlanningToolsMenu : MapActionsMenu).Show(MainMap, e.Location);
            };
        }

        public void SendRefinePosition(double lat, double lng, double alt, float yaw)
        {
            MessageColorManager.AddMessage(FormattableString.Invariant($"Refined position {lat:F6} {lng:F6}"), "GCS", "", "DockMessages", false);
        }

        public void GoToLocationAction(PointLatLng point, bool askRadius, float altitude, float yaw, float radius)
        {
            MainView.MavConnection?.GoToLocationAction(point, askRadius, altitude, yaw, radius);
        }
    }

    public class GDMap
    {
        public GMapControl MapControl = new GMapControl { Dock = DockStyle.Fill };
        public PointLatLng MouseDownStart;
    }

    public static class MessageColorManager
    {
        public static void AddMessage(string text, string source, string color, string pane, bool bold)
        {
            Console.WriteLine($"LOG [{source}] {text}");
        }
    }

    public class HostLog
    {
        public void Info(string text, Exception ex = null) { Console.WriteLine($"LOG {text} {ex?.Message}"); }
        public void Warning(string text) { Console.WriteLine($"LOG {text}"); }
    }

    public class UnitsConverter
    {
        public string GetAltitudeUnits { get { return "m"; } }
        public double AltitudeToDisplayUnits(float metres) { return metres; }
    }

    /// <summary>
    /// The vehicle's flight modes: base mode 1 (custom mode in use) and the custom mode number.
    /// </summary>
    public static class Common
    {
        private static readonly Dictionary<string, uint> modes = new Dictionary<string, uint>
        {
            { "MANUAL", 0 }, { "CIRCLE", 1 }, { "STABILIZE", 2 }, { "FBWA", 5 }, { "FBWB", 6 }, { "CRUISE", 7 },
            { "AUTO", 10 }, { "RTL", 11 }, { "LOITER", 12 }, { "TAKEOFF", 13 }, { "GUIDED", 15 },
            { "QSTABILIZE", 17 }, { "QHOVER", 18 }, { "QLOITER", 19 }, { "QLAND", 20 }, { "QRTL", 21 }
        };

        public static void GetModeByName(string name, out uint base_mode, out uint custom_mode)
        {
            base_mode = modes.TryGetValue(name, out custom_mode) ? 1u : 0u;
        }

        public static string GetNameByMode(byte base_mode, uint custom_mode)
        {
            return (base_mode & 1) != 0 ? modes.FirstOrDefault(m => m.Value == custom_mode).Key ?? "" : "";
        }
    }
}

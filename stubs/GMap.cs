// Stand-in for the GMap.NET map control library: only the members this project calls. The map is
// a plain background with overlays drawn on a flat projection around the centre; no tiles.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace GMap.NET
{
    /// <summary>
    /// Imitates GMap.NET's points, markers, polygons and overlays, and a map control without tiles.
    /// The control projects each overlay flat around its centre, places markers at the projected
    /// point plus their offset, and repaints on a 250 ms timer.
    /// </summary>
    public struct PointLatLng : IEquatable<PointLatLng>
    {
        public static readonly PointLatLng Empty = new PointLatLng();

        public PointLatLng(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }

        public double Lat { get; set; }

        public double Lng { get; set; }

        public bool IsEmpty
        {
            // A point at 0,0 counts as empty here even when built by the constructor, unlike
            // GMap.NET, where only a point never given coordinates is empty.
            get { return Lat == 0 && Lng == 0; }
        }

        public bool Equals(PointLatLng other)
        {
            return Lat.Equals(other.Lat) && Lng.Equals(other.Lng);
        }

        public override bool Equals(object obj)
        {
            return obj is PointLatLng other && Equals(other);
        }

        public override int GetHashCode()
        {
            return (Lat.GetHashCode() * 397) ^ Lng.GetHashCode();
        }

        public static bool operator ==(PointLatLng a, PointLatLng b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(PointLatLng a, PointLatLng b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{{Lat={0}, Lng={1}}}", Lat, Lng);
        }
    }
}

namespace GMap.NET.WindowsForms
{
    public enum MarkerTooltipMode
    {
        OnMouseOver,
        Never,
        Always
    }

    /// <summary>
    /// A point on the map. Before OnRender the control sets LocalPosition to the marker's screen
    /// point plus Offset; subclasses draw around it.
    /// </summary>
    public class GMapMarker
    {
        public GMapMarker(PointLatLng pos)
        {
            Position = pos;
        }

        public PointLatLng Position { get; set; }

        /// <summary>
        /// This stub never draws tooltips, whatever the mode, unlike GMap.NET, which shows them
        /// according to this setting.
        /// </summary>
        public MarkerTooltipMode ToolTipMode { get; set; } = MarkerTooltipMode.OnMouseOver;

        public Size Size { get; set; }

        public Point Offset { get; set; }

        public Point LocalPosition { get; set; }

        public virtual void OnRender(Graphics g)
        {
        }
    }

    public class GMapPolygon
    {
        /// <summary>The points are copied, so later changes to the caller's list do not show.</summary>
        public GMapPolygon(List<PointLatLng> points, string name)
        {
            Points = points != null ? new List<PointLatLng>(points) : new List<PointLatLng>();
            Name = name;
        }

        public List<PointLatLng> Points { get; }

        public string Name { get; set; }

        public Brush Fill { get; set; } = new SolidBrush(Color.FromArgb(50, Color.Blue));

        public Pen Stroke { get; set; } = new Pen(Color.FromArgb(155, Color.MidnightBlue), 1);
    }

    public class GMapOverlay
    {
        public GMapOverlay(string id)
        {
            Id = id;
        }

        public string Id { get; set; }

        public ObservableCollection<GMapMarker> Markers { get; } = new ObservableCollection<GMapMarker>();

        public ObservableCollection<GMapPolygon> Polygons { get; } = new ObservableCollection<GMapPolygon>();
    }

    /// <summary>
    /// The map view. Overlays are painted in list order (index 0 lowest) every 250 ms; markers
    /// and polygons may be changed from other threads, since painting works on snapshots.
    /// </summary>
    public class GMapControl : UserControl
    {
        private const double MetersPerDegree = 111319.49;
        private const int MaxLocal = 1000000;
        private readonly Timer repaintTimer;
        private PointLatLng position;
        private double metersPerPixel = 5.0;
        private Point dragLast;

        public GMapControl()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            BackColor = Color.FromArgb(150, 165, 140);
            repaintTimer = new Timer { Interval = 250 };
            repaintTimer.Tick += RepaintTimer_Tick;
            repaintTimer.Start();
        }

        public ObservableCollection<GMapOverlay> Overlays { get; } = new ObservableCollection<GMapOverlay>();

        /// <summary>Set by callers while they rebuild overlays; the repaint tick goes on regardless,
        /// as the host repaints its map whatever the overlays do.</summary>
        public bool HoldInvalidation { get; set; }

        public PointLatLng Position
        {
            get { return position; }
            set
            {
                position = value;
                Invalidate();
            }
        }

        public double MetersPerPixel
        {
            get { return metersPerPixel; }
            set
            {
                metersPerPixel = Math.Max(0.01, Math.Min(100000, value));
                Invalidate();
            }
        }

        private double CosLat
        {
            get { return Math.Max(1e-6, Math.Cos(position.Lat * Math.PI / 180)); }
        }

        public PointLatLng FromLocalToLatLng(int x, int y)
        {
            double east = (x - Width / 2.0) * metersPerPixel;
            double north = (Height / 2.0 - y) * metersPerPixel;
            return new PointLatLng(position.Lat + north / MetersPerDegree, position.Lng + east / (MetersPerDegree * CosLat));
        }

        /// <summary>Screen point of p; coordinates are clamped to +-1,000,000 px.</summary>
        public Point FromLatLngToLocal(PointLatLng p)
        {
            // GMap.NET returns a GPoint with long coordinates from this method, while this stub
            // returns a System.Drawing.Point clamped to the range.
            double x = Width / 2.0 + (p.Lng - position.Lng) * CosLat * MetersPerDegree / metersPerPixel;
            double y = Height / 2.0 - (p.Lat - position.Lat) * MetersPerDegree / metersPerPixel;
            return new Point(Clamp(x), Clamp(y));
        }

        private static int Clamp(double v)
        {
            if (double.IsNaN(v))
            {
                return 0;
            }
            return (int)Math.Round(Math.Max(-MaxLocal, Math.Min(MaxLocal, v)));
        }

        private void RepaintTimer_Tick(object sender, EventArgs e)
        {
            Invalidate();
        }

        /// <summary>Copies a collection that another thread may be changing; empty if it keeps failing.</summary>
        private static T[] Snapshot<T>(ICollection<T> items)
        {
            for (int attempt = 0; attempt < 3; attempt++)
            {
                try
                {
                    return items.Where(item => item != null).ToArray();
                }
                catch (InvalidOperationException)
                {
                }
                catch (ArgumentException)
                {
                }
            }
            return new T[0];
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                var g = e.Graphics;
                g.Clear(BackColor);
                foreach (var overlay in Snapshot(Overlays))
                {
                    foreach (var polygon in Snapshot(overlay.Polygons))
                    {
                        DrawPolygon(g, polygon);
                    }
                    foreach (var marker in Snapshot(overlay.Markers))
                    {
                        var local = FromLatLngToLocal(marker.Position);
                        marker.LocalPosition = new Point(local.X + marker.Offset.X, local.Y + marker.Offset.Y);
                        marker.OnRender(g);
                    }
                }
            }
            catch (Exception)
            {
                // A failed frame is dropped; the next tick paints again.
            }
        }

        private void DrawPolygon(Graphics g, GMapPolygon polygon)
        {
            var points = Snapshot(polygon.Points).Select(FromLatLngToLocal).ToArray();
            if (points.Length == 2 && polygon.Stroke != null)
            {
                g.DrawLine(polygon.Stroke, points[0], points[1]);
            }
            else if (points.Length > 2)
            {
                if (polygon.Fill != null)
                {
                    g.FillPolygon(polygon.Fill, points);
                }
                if (polygon.Stroke != null)
                {
                    g.DrawPolygon(polygon.Stroke, points);
                }
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // GMap.NET steps its Zoom level on the wheel, while this stub scales metres per pixel
            // by 1.25 each notch.
            MetersPerPixel = e.Delta > 0 ? metersPerPixel / 1.25 : metersPerPixel * 1.25;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            dragLast = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Panning here follows the left button, while GMap.NET drags with the right button by
            // default.
            if (e.Button == MouseButtons.Left)
            {
                Position = FromLocalToLatLng(Width / 2 - (e.X - dragLast.X), Height / 2 - (e.Y - dragLast.Y));
                dragLast = e.Location;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                repaintTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

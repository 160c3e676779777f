using System.Drawing;

namespace GMap.NET.WindowsForms.Markers
{
    /// <summary>
    /// A sighting cross in a circle, drawn in its colour at its position.
    /// </summary>
    public class GMapMarkerPTC : GMapMarker
    {
        private readonly Color color;

        public GMapMarkerPTC(PointLatLng p, Color color) : base(p)
        {
            this.color = color;
            Size = new Size(20, 20);
        }

        public override void OnRender(Graphics g)
        {
            using (var pen = new Pen(color, 2))
            {
                g.DrawEllipse(pen, LocalPosition.X - 7, LocalPosition.Y - 7, 14, 14);
                g.DrawLine(pen, LocalPosition.X - 10, LocalPosition.Y, LocalPosition.X + 10, LocalPosition.Y);
                g.DrawLine(pen, LocalPosition.X, LocalPosition.Y - 10, LocalPosition.X, LocalPosition.Y + 10);
            }
        }
    }

    /// <summary>
    /// A snapshot's point, filled in its colour (yellow when none is given).
    /// </summary>
    public class GMapMarkerTrackPoint : GMapMarker
    {
        public Color Color { get; }

        public GMapMarkerTrackPoint(PointLatLng p, Color? color = null) : base(p)
        {
            Color = color ?? Color.Yellow;
            Size = new Size(10, 10);
        }

        public override void OnRender(Graphics g)
        {
            using (var brush = new SolidBrush(Color))
                g.FillEllipse(brush, LocalPosition.X - 5, LocalPosition.Y - 5, 10, 10);
            g.DrawEllipse(Pens.Black, LocalPosition.X - 5, LocalPosition.Y - 5, 10, 10);
        }
    }
}

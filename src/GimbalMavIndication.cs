using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GimbalControlPlugin
{
    /// <summary>
    /// Shows where the camera looks: on the left the pitch seen from the side, on the right the roll
    /// (pan) seen from above, each as a ray inside its field-of-view cone. Angles are in degrees; a
    /// pitch of 0 looks ahead and -90 straight down, a roll of 0 looks ahead and 90 to the right.
    /// </summary>
    public class GimbalMavIndication : UserControl
    {
        public float CamPitch { get; set; }
        public float CamRoll { get; set; }
        public float CamFOV { get; set; }
        public Color OutlineColor { get; set; }
        public Color FovConeColor { get; set; }
        public Color RayColor { get; set; }

        public GimbalMavIndication()
        {
            this.DoubleBuffered = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            int radius = Math.Max(1, Math.Min(this.Width / 4, this.Height / 2) - this.Padding.All - 8);
            this.RenderDial(g, new Point(this.Width / 4, this.Height / 2), radius, -this.CamPitch, "Pitch", this.CamPitch);
            this.RenderDial(g, new Point(this.Width * 3 / 4, this.Height / 2), radius, this.CamRoll - 90, "Roll", this.CamRoll);
        }

        /// <summary>
        /// Draws one dial: the outline circle, the cone of the field of view around the direction
        /// (screen degrees, 0 to the right, clockwise) and the ray along it, with the angle as text.
        /// </summary>
        private void RenderDial(Graphics g, Point centre, int radius, float direction, string name, float value)
        {
            var bounds = new Rectangle(centre.X - radius, centre.Y - radius, 2 * radius, 2 * radius);
            Color outline = this.Enabled ? this.OutlineColor : Color.Gray;
            using (var pen = new Pen(outline, 1))
            using (var cone = new SolidBrush(this.FovConeColor))
            using (var ray = new Pen(this.Enabled ? this.RayColor : Color.Gray, 2))
            using (var text = new SolidBrush(outline))
            using (var font = new Font(FontFamily.GenericSansSerif, 7))
            {
                g.DrawEllipse(pen, bounds);
                float fov = Math.Max(1, Math.Min(180, this.CamFOV));
                g.FillPie(cone, bounds, direction - fov / 2, fov);
                double angle = direction * Math.PI / 180;
                g.DrawLine(ray, centre, new PointF(centre.X + (float)(radius * Math.Cos(angle)), centre.Y + (float)(radius * Math.Sin(angle))));
                g.DrawString($"{name} {value:0.0}", font, text, centre.X - radius, centre.Y + radius - 2);
            }
        }
    }
}

/*
 * Draws a grid of numbered circles, one per entry in ButtonStatus, in rows of eight. An entry
 * equal to 1 is filled red, and any other value is drawn as an outline only. OnPaint calls
 * RenderDots, which places each circle and has DrawTextInRectMiddle write its label. Callers
 * change ButtonStatus or OutlineColor and then repaint the control.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GimbalControlPlugin
{
    #region JoystickButtonGridControl
    public class ButtonsGridControl : UserControl
    {
        public Color OutlineColor { get; set; }
        /// <summary>
        /// Holds one value per circle. The constructor sizes it to 32, which gives four rows of
        /// eight; an array of another length changes the number of circles drawn.
        /// </summary>
        public int[] ButtonStatus { get; set; }

        public ButtonsGridControl()
        {
            this.InitializeComponent();
            this.DoubleBuffered = true;

            this.OutlineColor = Color.White;
            this.ButtonStatus = new int[32];

            for (int i = 0; i > this.ButtonStatus.Length; i++)
            {
                this.ButtonStatus[i] = 0;
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ButtonsGridControl
            // 
            this.Name = "ButtonsGridControl";
            this.Size = new System.Drawing.Size(203, 76);
            this.ResumeLayout(false);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            var width = this.Width - 1;
            var height = this.Height - 1;

            this.RenderDots(g, 0, 0, width, height);
        }

        private void RenderDots(Graphics g, int locX, int locY, int width, int height)
        {
            Pen outline = new Pen(this.OutlineColor, 1);
            SolidBrush labelBrush = new SolidBrush(this.OutlineColor);

            int Y = 0;
            int X = 0;

            for (int _i = 0; _i < this.ButtonStatus.Length; _i++)
            {
                // Every eighth index starts a new row and resets X, so X runs from 1 to 8 and Y
                // from 1 to 4 for 32 entries.
                if (_i % 8 == 0)
                {
                    Y++;
                    X = 0;
                }
                X++;

                const int diameter = 20;

                // Cells are 26 px wide and 24 px tall. Index 9 (X=2, Y=2) lands at (52-20, 48-20)
                // = (32, 28).
                int _x = X * 26 - diameter;
                int _y = Y * 24 - diameter;

                if (this.ButtonStatus[_i] == 1)
                {
                    g.FillEllipse(Brushes.Red, _x, _y, diameter, diameter);
                    g.DrawEllipse(outline, _x, _y, diameter, diameter);
                }
                else
                {
                    g.DrawEllipse(outline, _x, _y, diameter, diameter);
                }

                // The label is the one-based index padded to two digits, so index 0 reads 01 and
                // index 31 reads 32.
                this.DrawTextInRectMiddle(g, new Rectangle(_x + 2, _y, diameter, diameter), (_i + 1).ToString("00"), 8, "Consolas", FontStyle.Regular, labelBrush);
            }

            outline.Dispose();
            labelBrush.Dispose();
        }

        /// <summary>
        /// Rysuje tekst wewnątrz prostokąta w taki sposób że wyrównuje go do środka pionowo.
        /// </summary>
        private void DrawTextInRectMiddle(Graphics g, Rectangle bounds, string text, int fontSize, string fontFamily, FontStyle fontStyle, Brush textColor)
        {
            // A font is created and disposed on every call, once per circle on each paint. Only
            // the vertical position is centred; the text starts at the left edge of bounds.
            Font font = new Font(fontFamily, fontSize, fontStyle);
            Size textSize = TextRenderer.MeasureText(text, font);

            float y = bounds.Y + (bounds.Height - textSize.Height) * 0.5f;

            g.DrawString(text, font, textColor, bounds.X, y);
            font.Dispose();
        }
    }
    #endregion

}

// Stand-in for the DarkUI control library (dark-themed WinForms controls): only the members this
// project calls, as plain working WinForms controls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;

namespace DarkUI.Config
{
    public static class Colors
    {
        public static Color LightBackground { get; } = Color.FromArgb(69, 73, 74);
        public static Color DarkBackground { get; } = Color.FromArgb(43, 43, 43);
        public static Color GreyBackground { get; } = Color.FromArgb(60, 63, 65);
        public static Color LightText { get; } = Color.FromArgb(220, 220, 220);
    }
}

namespace DarkUI.Docking
{
    using DarkUI.Config;

    public enum DarkDockArea
    {
        None,
        Document,
        Left,
        Right,
        Bottom
    }

    /// <summary>
    /// A dockable tool window: a user control with a caption strip showing DockText at the top.
    /// The strip lies in the top padding, so docked children stay below it.
    /// </summary>
    public class DarkToolWindow : UserControl
    {
        private const int CaptionHeight = 20;
        private string dockText = string.Empty;

        public DarkToolWindow()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Colors.GreyBackground;
            ForeColor = Colors.LightText;
            Padding = new Padding(0, CaptionHeight, 0, 0);
        }

        public string DockText
        {
            get { return dockText; }
            set
            {
                dockText = value ?? string.Empty;
                Invalidate();
            }
        }

        /// <summary>
        /// DefaultDockArea and SerializationKey are only stored in this stub and nothing docks or
        /// saves a layout by them, unlike DarkUI, where a dock panel places tool windows and
        /// restores them by these values.
        /// </summary>
        public DarkDockArea DefaultDockArea { get; set; } = DarkDockArea.Document;

        public string SerializationKey { get; set; } = string.Empty;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var caption = new Rectangle(0, 0, ClientSize.Width, CaptionHeight);
            using (var back = new SolidBrush(Colors.LightBackground))
            {
                e.Graphics.FillRectangle(back, caption);
            }
            TextRenderer.DrawText(e.Graphics, dockText, Font, new Rectangle(4, 0, ClientSize.Width - 8, CaptionHeight),
                Colors.LightText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }
    }
}

namespace DarkUI.Controls
{
    using DarkUI.Config;

    /// <summary>
    /// A flat dark button. BackColor set by the caller is kept; HighlightOnMouseOver decides
    /// whether hovering lightens it.
    /// </summary>
    public class DarkButton : Button
    {
        public DarkButton()
        {
            BackColor = Colors.LightBackground;
            ForeColor = Colors.LightText;
        }

        /// <summary>
        /// Lightens the button under the mouse when set.
        /// </summary>
        public bool HighlightOnMouseOver { get; set; } = true;

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            Invalidate();
        }

        /// <summary>
        /// Paints the face in BackColor and the text centred over the whole button, padding aside.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            bool hover = HighlightOnMouseOver && ClientRectangle.Contains(PointToClient(MousePosition));
            e.Graphics.Clear(hover ? ControlPaint.Light(BackColor) : BackColor);
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Colors.GreyBackground, ButtonBorderStyle.Solid);
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, Enabled ? ForeColor : Color.Gray,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }
    }

    public class DarkLabel : Label
    {
        public DarkLabel()
        {
            ForeColor = Colors.LightText;
        }
    }

    /// <summary>
    /// DarkUI's list item also carries a text colour, font style and icon, but this stub keeps only
    /// the text.
    /// </summary>
    public class DarkListItem
    {
        public DarkListItem(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
    }

    public class DarkContextMenu : ContextMenuStrip
    {
        public DarkContextMenu()
        {
            BackColor = Colors.GreyBackground;
            ForeColor = Colors.LightText;
            ShowImageMargin = false;
            Renderer = new DarkMenuRenderer();
        }

        /// <summary>
        /// The menu opened last, so a test can pick its entries as a user would.
        /// </summary>
        public static DarkContextMenu LastOpened { get; private set; }

        /// <summary>
        /// LastOpened exists only in this stub; DarkUI's context menu has no such member.
        /// </summary>
        protected override void OnOpened(EventArgs e)
        {
            LastOpened = this;
            base.OnOpened(e);
        }

        private class DarkMenuRenderer : ToolStripRenderer
        {
            protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
            {
                using (var back = new SolidBrush(Colors.GreyBackground))
                {
                    e.Graphics.FillRectangle(back, e.AffectedBounds);
                }
            }

            protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
            {
                if (e.Item.Selected && e.Item.Enabled)
                {
                    using (var back = new SolidBrush(Colors.LightBackground))
                    {
                        e.Graphics.FillRectangle(back, new Rectangle(Point.Empty, e.Item.Size));
                    }
                }
            }

            protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
            {
                e.TextColor = Colors.LightText;
                base.OnRenderItemText(e);
            }
        }
    }

    /// <summary>
    /// A single-column list of text rows with single selection. Items must only be changed on
    /// the UI thread. The mouse wheel scrolls when there are more rows than fit.
    /// </summary>
    public class DarkListView : Control
    {
        private const int ItemHeight = 20;
        private readonly List<int> selectedIndices = new List<int>();
        private int scrollRow;

        public DarkListView()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = Colors.GreyBackground;
            ForeColor = Colors.LightText;
            Items = new ObservableCollection<DarkListItem>();
            Items.CollectionChanged += OnItemsChanged;
        }

        public event EventHandler SelectedIndicesChanged;

        public ObservableCollection<DarkListItem> Items { get; }

        /// <summary>The selected row indices (at most one). Read it; do not change it.</summary>
        public List<int> SelectedIndices
        {
            get { return selectedIndices; }
        }

        /// <summary>
        /// In this stub a selection always replaces the previous one, whereas DarkUI's list view
        /// can also select several rows through its MultiSelect property.
        /// </summary>
        public void SelectItem(int index)
        {
            if (index < 0 || index >= Items.Count)
            {
                return;
            }
            selectedIndices.Clear();
            selectedIndices.Add(index);
            EnsureVisible(index);
            SelectedIndicesChanged?.Invoke(this, EventArgs.Empty);
            Invalidate();
        }

        private int VisibleRows
        {
            get { return Math.Max(1, ClientSize.Height / ItemHeight); }
        }

        private void EnsureVisible(int index)
        {
            if (index < scrollRow)
            {
                scrollRow = index;
            }
            else if (index >= scrollRow + VisibleRows)
            {
                scrollRow = index - VisibleRows + 1;
            }
        }

        private void ClampScroll()
        {
            scrollRow = Math.Max(0, Math.Min(scrollRow, Items.Count - VisibleRows));
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (selectedIndices.RemoveAll(i => i >= Items.Count) > 0)
            {
                SelectedIndicesChanged?.Invoke(this, EventArgs.Empty);
            }
            ClampScroll();
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            if (e.Button == MouseButtons.Left)
            {
                int index = scrollRow + e.Y / ItemHeight;
                if (index < Items.Count)
                {
                    SelectItem(index);
                }
            }
        }

        /// <summary>
        /// The wheel moves three rows with no scroll bar drawn, whereas DarkUI's list view scrolls
        /// with its own dark scroll bars.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            scrollRow -= Math.Sign(e.Delta) * 3;
            ClampScroll();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            using (var back = new SolidBrush(BackColor))
            using (var selectedBack = new SolidBrush(Color.FromArgb(75, 110, 175)))
            {
                g.FillRectangle(back, ClientRectangle);
                for (int i = scrollRow; i < Items.Count; i++)
                {
                    var row = new Rectangle(0, (i - scrollRow) * ItemHeight, ClientSize.Width, ItemHeight);
                    if (row.Top >= ClientSize.Height)
                    {
                        break;
                    }
                    if (selectedIndices.Contains(i))
                    {
                        g.FillRectangle(selectedBack, row);
                    }
                    row.Inflate(-4, 0);
                    TextRenderer.DrawText(g, Items[i]?.Text ?? string.Empty, Font, row, ForeColor,
                        TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
                }
            }
        }
    }
}

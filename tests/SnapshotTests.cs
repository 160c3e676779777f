/*
 * Tests the snapshot flow end to end. Each test feeds script messages through the shared host
 * fixture and clicks the dock's button or a list menu entry on the UI thread. It then checks the
 * track-point store, the list rows, the map overlay markers or the clipboard. The constructor
 * waits until the snapshot button is enabled, so every test starts with it usable. Counts are read
 * at the start of a test and asserted relative to that start value.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DarkUI.Controls;
using GMap.NET.WindowsForms.Markers;
using Xunit;

namespace GimbalControlPlugin.Tests
{
    /// <summary>
    /// Snapshots through the dock's button and the list's right-click menu in the stand-in host.
    /// </summary>
    [Collection("Host")]
    public class SnapshotTests
    {
        private readonly HostFixture f;
        private DarkListView List => f.Dock.GimbalTrackPoints;

        public SnapshotTests(HostFixture fixture)
        {
            f = fixture;
            // A MessageType=0 extension message comes first, and the wait below polls until the
            // button turns on.
            f.Feed("V2_EXTENSION MessageType=0");
            Assert.True(HostFixture.WaitFor(() => f.Ui(() => f.Dock.BTN_Snapshot.Enabled)));
        }

        private void Snapshot(double lat, double lon)
        {
            // The count taken before the click lets the wait below look for exactly one new row.
            int rows = f.Ui(() => List.Items.Count);
            // Invariant formatting keeps a dot as the decimal separator in any culture, so 50.3
            // never becomes "50,3".
            f.Feed(FormattableString.Invariant($"V2_EXTENSION MessageType=2 gndCrsReport.gndCrsLat={lat} gndCrsReport.gndCrsLon={lon} gndCrsReport.gndCrsAlt=150"));
            f.Ui(() => f.Dock.BTN_Snapshot.PerformClick());
            // The row may appear after the click returns, so this polls rather than checking once.
            Assert.True(HostFixture.WaitFor(() => f.Ui(() => List.Items.Count) == rows + 1));
        }

        /// <summary>
        /// Selects a row and picks an entry of the menu a right-click on the list opens.
        /// </summary>
        private void Menu(int row, string entry)
        {
            f.Ui(() =>
            {
                // Selecting, opening the menu and clicking all happen inside one UI-thread call.
                List.SelectItem(row);
                var menu = RightClick();
                Assert.NotNull(menu);
                menu.Items.Cast<ToolStripItem>().First(i => i.Text == entry).PerformClick();
                menu.Close();
            });
        }

        /// <summary>
        /// Right-clicks the list; the menu it opens, or null.
        /// </summary>
        private DarkContextMenu RightClick()
        {
            var before = DarkContextMenu.LastOpened;
            // OnMouseDown is protected, so reflection raises a right-button press at (5, 5) on the
            // list.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(List, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0) });
            // If LastOpened is unchanged, no menu opened and this returns null.
            return DarkContextMenu.LastOpened != before ? DarkContextMenu.LastOpened : null;
        }

        [Fact]
        public void AfterDisconnectAndConnectDeleteRemovesOneRow()
        {
            Snapshot(50.3, 30.3);
            Snapshot(50.4, 30.4);
            int rows = f.Ui(() => List.Items.Count);

            f.Feed("DISCONNECT");
            // While disconnected, a right-click opens no menu.
            Assert.Null(f.Ui(() => RightClick()));
            f.Feed("CONNECT");
            Menu(rows - 1, "Delete selected");

            Assert.Equal(rows - 1, f.Ui(() => List.Items.Count));
            Assert.Equal(rows - 1, GimbalTrackPoints.GetInstance().GetAll().Count);
        }

        [Fact]
        public void SnapshotAddsAStoreEntryAndARow()
        {
            int count = GimbalTrackPoints.GetInstance().GetAll().Count;
            Snapshot(50.46, 30.53);

            Assert.Equal(count + 1, GimbalTrackPoints.GetInstance().GetAll().Count);
            // The row shows latitude and longitude with five decimals and altitude with one, so
            // 150 becomes "150.0".
            Assert.Equal("50.46000; 30.53000; 150.0", f.Ui(() => List.Items.Last().Text));
            Assert.True(f.Ui(() => List.Visible && f.Dock.GimbalTrackPanel.Visible));
            Assert.Equal(new[] { 0 }, f.Ui(() => List.SelectedIndices.ToArray()));
        }

        [Fact]
        public void SnapshotWithoutAGroundPointAddsNothing()
        {
            int count = GimbalTrackPoints.GetInstance().GetAll().Count;
            // Coordinates of 400 give no usable ground point.
            f.Feed("V2_EXTENSION MessageType=2 gndCrsReport.gndCrsLat=400 gndCrsReport.gndCrsLon=400");
            f.Ui(() => f.Dock.BTN_Snapshot.PerformClick());
            // Nothing changes that could be polled, so a fixed pause gives the click time to act.
            System.Threading.Thread.Sleep(300);

            Assert.Equal(count, GimbalTrackPoints.GetInstance().GetAll().Count);
        }

        [Fact]
        public void DeleteSelectedRemovesTheRowAndItsMarker()
        {
            Snapshot(50.1, 30.1);
            Snapshot(50.2, 30.2);
            int last = f.Ui(() => List.Items.Count) - 1;
            f.Ui(() => List.SelectItem(last));
            // The selected point's marker turns red, and it is matched to 50.2 within 1e-5.
            Assert.True(HostFixture.WaitFor(() => f.Plugin.gimbaloverlay.Markers.ToArray().OfType<GMapMarkerTrackPoint>().Any(m => m.Color == Color.Red && Math.Abs(m.Position.Lat - 50.2) < 1e-5)));

            Menu(last, "Delete selected");

            Assert.Equal(last, GimbalTrackPoints.GetInstance().GetAll().Count);
            // After the delete, the last remaining entry is the 50.1 snapshot, compared to five
            // decimal places.
            Assert.Equal(50.1, GimbalTrackPoints.GetInstance().GetAt(last - 1).gndPoint.Lat, 5);
            Assert.Equal(last, f.Ui(() => List.Items.Count));
            Assert.True(HostFixture.WaitFor(() => !f.Plugin.gimbaloverlay.Markers.ToArray().OfType<GMapMarkerTrackPoint>().Any(m => Math.Abs(m.Position.Lat - 50.2) < 1e-5)));
        }

        [Fact]
        public void CopiesPutMgrsAndSk42OnTheClipboard()
        {
            Snapshot(50.4501, 30.5234);
            int last = f.Ui(() => List.Items.Count) - 1;

            Menu(last, "Copy MGRS to clipboard");
            Assert.Equal("MGRS: 36U UA 24182 91607\n", f.Ui(() => Clipboard.GetText()));
            Menu(last, "Copy SK42 to clipboard");
            var point = GimbalTrackPoints.GetInstance().GetAt(last);
            // The expected text comes from the point's own SK42 methods, so only the layout and
            // newlines are checked.
            Assert.Equal($"SK42: {point.SK42()}\nSK42(Meters): {point.SK42_Meters()}\n", f.Ui(() => Clipboard.GetText()));
        }
    }
}

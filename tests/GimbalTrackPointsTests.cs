using System;
using System.Globalization;
using System.Linq;
using Xunit;

namespace GimbalControlPlugin.Tests
{
    /// <summary>
    /// Expected values come from an independent Python implementation (Krueger-series transverse
    /// Mercator, MGRS lettering, exact 7-parameter Helmert inverse); the SK-42 ones also agree
    /// with PROJ 9.1 cs2cs (+ellps=krass +towgs84=...) to the millimetre.
    /// </summary>
    public class GimbalTrackPointsTests
    {
        private static GimbalTrackPoint At(double lat, double lon)
        {
            return new GimbalTrackPoint { gndPoint = new Utilities.PointLatLngAlt(lat, lon, 0) };
        }

        private static double[] Numbers(string text, params string[] drop)
        {
            foreach (var d in drop)
            {
                text = text.Replace(d, " ");
            }
            return text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        }

        [Theory]
        [InlineData(50.4501, 30.5234, "36U UA 24182 91607")]   // Kyiv, zone 36 north: Python reference (= cs2cs UTM 324182.209 5591607.607)
        [InlineData(-33.8568, 151.2153, "56H LH 34900 52288")] // Sydney, zone 56 south: Python reference (= cs2cs 334900.570 6252288.753)
        [InlineData(48.5, 35.99, "36U YU 20864 76193")]        // west of the 36 deg edge: Python reference (= cs2cs 720864.701 5376193.621)
        [InlineData(48.5, 36.01, "37U BP 79135 76193")]        // east of the 36 deg edge: Python reference (= cs2cs 279135.299 5376193.621)
        [InlineData(60.0, 5.0, "32V KM 76979 58157")]          // Norway exception, zone 32: Python reference
        public void MgrsMatchesReference(double lat, double lon, string expected)
        {
            string[] actual = At(lat, lon).MGRS().Split(' ');
            string[] wanted = expected.Split(' ');

            Assert.Equal(4, actual.Length);
            Assert.Equal(wanted[0], actual[0]);
            Assert.Equal(wanted[1], actual[1]);
            Assert.Equal(5, actual[2].Length);
            Assert.Equal(5, actual[3].Length);
            Assert.InRange(int.Parse(actual[2]) - int.Parse(wanted[2]), -1, 1);
            Assert.InRange(int.Parse(actual[3]) - int.Parse(wanted[3]), -1, 1);
        }

        [Theory]
        [InlineData(50.4501, 30.5234, 50.4502610, 30.5251180, 5593957.313, 6324231.523, 6)] // Kyiv: Python reference = cs2cs
        [InlineData(55.7539, 37.6208, 55.7538573, 37.6226743, 6182125.169, 7413521.073, 7)] // Moscow: Python reference = cs2cs
        public void Sk42MatchesReference(double lat, double lon, double skLat, double skLon, double x, double y, int zone)
        {
            var point = At(lat, lon);

            double[] geo = Numbers(point.SK42());
            Assert.Equal(2, geo.Length);
            Assert.InRange(geo[0], skLat - 1e-5, skLat + 1e-5);
            Assert.InRange(geo[1], skLon - 1e-5, skLon + 1e-5);

            string meters = point.SK42_Meters();
            Assert.EndsWith($"(zone {zone})", meters);
            double[] xy = Numbers(meters.Substring(0, meters.IndexOf('(')), "X:", "Y:");
            Assert.Equal(2, xy.Length);
            Assert.InRange(xy[0], x - 1.5, x + 1.5);
            Assert.InRange(xy[1], y - 1.5, y + 1.5);
        }

        [Fact]
        public void RemoveAtOutOfRangeRemovesNothing()
        {
            var store = GimbalTrackPoints.GetInstance();
            int before = store.GetAll().Count;
            store.AddPoint(new Utilities.PointLatLngAlt(1, 2, 3), new Utilities.PointLatLngAlt(4, 5, 6));
            try
            {
                store.RemoveAt(-1);
                store.RemoveAt(before + 1);
                Assert.Equal(before + 1, store.GetAll().Count);
                Assert.Equal(4, store.GetAt(before).gndPoint.Lat);
            }
            finally
            {
                store.RemoveAt(before);
            }
            Assert.Equal(before, store.GetAll().Count);
        }
    }
}

using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GimbalControlPlugin
{
    /// <summary>
    /// The program's one store of snapshots. AddPoint runs on a thread-pool thread, the rest on
    /// the UI thread, so every member takes the lock.
    /// </summary>
    public class GimbalTrackPoints
    {
        private static readonly object instanceLock = new object();
        private static GimbalTrackPoints instance;

        private readonly object pointsLock = new object();
        private readonly List<GimbalTrackPoint> points = new List<GimbalTrackPoint>();

        public static GimbalTrackPoints GetInstance()
        {
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new GimbalTrackPoints();
                }
                return instance;
            }
        }

        /// <summary>
        /// Stores copies of both points, since the caller's ptcPoint is shared and changes later.
        /// </summary>
        public void AddPoint(Utilities.PointLatLngAlt ptcPoint, Utilities.PointLatLngAlt gndPoint)
        {
            var point = new GimbalTrackPoint
            {
                ptcPoint = ptcPoint == null ? null : new Utilities.PointLatLngAlt(ptcPoint),
                gndPoint = gndPoint == null ? null : new Utilities.PointLatLngAlt(gndPoint)
            };

            lock (pointsLock)
            {
                points.Add(point);
            }
        }

        /// <summary>
        /// A copy of the list, safe to read while points are added.
        /// </summary>
        public List<GimbalTrackPoint> GetAll()
        {
            lock (pointsLock)
            {
                return new List<GimbalTrackPoint>(points);
            }
        }

        /// <summary>
        /// The point at index, or null when the index is out of range.
        /// </summary>
        public GimbalTrackPoint GetAt(int index)
        {
            lock (pointsLock)
            {
                return index >= 0 && index < points.Count ? points[index] : null;
            }
        }

        /// <summary>
        /// Removes the point at index; an index out of range removes nothing.
        /// </summary>
        public void RemoveAt(int index)
        {
            lock (pointsLock)
            {
                if (index >= 0 && index < points.Count)
                {
                    points.RemoveAt(index);
                }
            }
        }
    }

    /// <summary>
    /// One snapshot: the point the camera was told to look at and the ground-crossing point.
    /// </summary>
    public class GimbalTrackPoint
    {
        private const string Sk42Wkt = "GEOGCS[\"Pulkovo 1942\",DATUM[\"Pulkovo_1942\",SPHEROID[\"Krassowsky 1940\",6378245,298.3],"
            + "TOWGS84[23.57,-140.95,-79.8,0,0.35,0.79,-0.22]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]";

        private static readonly object transformLock = new object();
        private static readonly Dictionary<int, ICoordinateTransformation> transforms = new Dictionary<int, ICoordinateTransformation>();

        public Utilities.PointLatLngAlt ptcPoint;
        public Utilities.PointLatLngAlt gndPoint;

        /// <summary>
        /// MGRS reference of gndPoint to 1 m, e.g. "36U UA 24182 91607": zone and latitude band,
        /// 100 km square, 5-digit easting, 5-digit northing.
        /// </summary>
        public string MGRS()
        {
            double lat = gndPoint.Lat, lon = gndPoint.Lng;
            int zone = Math.Min(60, (int)Math.Floor((lon + 180) / 6) + 1);
            if (lat >= 56 && lat < 64 && lon >= 3 && lon < 12)
            {
                zone = 32;
            }
            if (lat >= 72 && lat < 84 && lon >= 0 && lon < 42)
            {
                zone = lon < 9 ? 31 : lon < 21 ? 33 : lon < 33 ? 35 : 37;
            }

            // Keys 1..60 are UTM north, -1..-60 UTM south.
            double[] en = Transform(lat >= 0 ? zone : -zone, lon, lat);
            int e = (int)Math.Floor(en[0]), n = (int)Math.Floor(en[1]);

            char band = "CDEFGHJKLMNPQRSTUVWX"[Math.Max(0, Math.Min(19, (int)Math.Floor((lat + 80) / 8)))];
            char column = new[] { "STUVWXYZ", "ABCDEFGH", "JKLMNPQR" }[zone % 3][Math.Max(0, Math.Min(7, e / 100000 - 1))];
            char row = "ABCDEFGHJKLMNPQRSTUV"[(n / 100000 + (zone % 2 == 0 ? 5 : 0)) % 20];

            return string.Format(CultureInfo.InvariantCulture, "{0}{1} {2}{3} {4:00000} {5:00000}",
                zone, band, column, row, e % 100000, n % 100000);
        }

        /// <summary>
        /// SK-42 latitude and longitude of gndPoint in degrees, in that order: "50.452345, 30.523456".
        /// </summary>
        public string SK42()
        {
            double[] p = Transform(0, gndPoint.Lng, gndPoint.Lat);
            return string.Format(CultureInfo.InvariantCulture, "{0:0.000000}, {1:0.000000}", p[1], p[0]);
        }

        /// <summary>
        /// SK-42 Gauss-Krueger X (northing) and Y (easting, zone number prefixed) in whole metres,
        /// and the zone: "X: 5593957 Y: 6324231 (zone 6)".
        /// </summary>
        public string SK42_Meters()
        {
            int zone = (int)Math.Floor(((gndPoint.Lng % 360) + 360) % 360 / 6) + 1;
            double[] p = Transform(100 + zone, gndPoint.Lng, gndPoint.Lat);
            return string.Format(CultureInfo.InvariantCulture, "X: {0} Y: {1} (zone {2})",
                Math.Floor(p[1]), Math.Floor(p[0]), zone);
        }

        /// <summary>
        /// Transforms WGS-84 (lon, lat) with a cached transformation: key 0 to SK-42 geographic,
        /// ±1..60 to UTM north/south, 100 + n to Gauss-Krueger zone n.
        /// </summary>
        private static double[] Transform(int key, double lon, double lat)
        {
            lock (transformLock)
            {
                if (!transforms.TryGetValue(key, out ICoordinateTransformation transform))
                {
                    CoordinateSystem target;
                    if (key == 0)
                    {
                        target = new CoordinateSystemFactory().CreateFromWkt(Sk42Wkt);
                    }
                    else if (key < 100)
                    {
                        target = ProjectedCoordinateSystem.WGS84_UTM(Math.Abs(key), key > 0);
                    }
                    else
                    {
                        int n = key - 100, cm = 6 * n - 3 > 180 ? 6 * n - 363 : 6 * n - 3;
                        target = new CoordinateSystemFactory().CreateFromWkt(string.Format(CultureInfo.InvariantCulture,
                            "PROJCS[\"Pulkovo 1942 / Gauss-Kruger zone {0}\",{1},PROJECTION[\"Transverse_Mercator\"],"
                            + "PARAMETER[\"latitude_of_origin\",0],PARAMETER[\"central_meridian\",{2}],PARAMETER[\"scale_factor\",1],"
                            + "PARAMETER[\"false_easting\",{3}],PARAMETER[\"false_northing\",0],UNIT[\"metre\",1]]",
                            n, Sk42Wkt, cm, n * 1000000 + 500000));
                    }

                    transform = new CoordinateTransformationFactory().CreateFromCoordinateSystems(GeographicCoordinateSystem.WGS84, target);
                    transforms[key] = transform;
                }

                return transform.MathTransform.Transform(new[] { lon, lat });
            }
        }
    }
}

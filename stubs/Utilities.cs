// Stand-in for the host application's Utilities library (geo point maths, SRTM terrain heights and
// the waypoint record): only the members this project calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Utilities
{
    /// <summary>A latitude/longitude in degrees with an altitude in metres.</summary>
    public class PointLatLngAlt
    {
        private const double EarthRadius = 6371000.0;

        public PointLatLngAlt()
        {
        }

        public PointLatLngAlt(double lat, double lng)
            : this(lat, lng, 0)
        {
        }

        public PointLatLngAlt(double lat, double lng, double alt)
        {
            Lat = lat;
            Lng = lng;
            Alt = alt;
        }

        public PointLatLngAlt(GMap.NET.PointLatLng p)
            : this(p.Lat, p.Lng, 0)
        {
        }

        public PointLatLngAlt(PointLatLngAlt copy)
            : this(copy.Lat, copy.Lng, copy.Alt)
        {
        }

        public double Lat { get; set; }

        public double Lng { get; set; }

        public double Alt { get; set; }

        public static implicit operator GMap.NET.PointLatLng(PointLatLngAlt p)
        {
            return p == null ? GMap.NET.PointLatLng.Empty : new GMap.NET.PointLatLng(p.Lat, p.Lng);
        }

        private static double Rad(double deg)
        {
            return deg * Math.PI / 180.0;
        }

        private static double Deg(double rad)
        {
            return rad * 180.0 / Math.PI;
        }

        /// <summary>Great-circle distance in metres (haversine).</summary>
        public double GetDistance(PointLatLngAlt other)
        {
            double dLat = Rad(other.Lat - Lat);
            double dLng = Rad(other.Lng - Lng);
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Cos(Rad(Lat)) * Math.Cos(Rad(other.Lat)) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return 2 * EarthRadius * Math.Atan2(Math.Sqrt(a), Math.Sqrt(Math.Max(0, 1 - a)));
        }

        /// <summary>Initial great-circle bearing to other, degrees 0..360 clockwise from north.</summary>
        public double GetBearing(PointLatLngAlt other)
        {
            double lat1 = Rad(Lat);
            double lat2 = Rad(other.Lat);
            double dLng = Rad(other.Lng - Lng);
            double y = Math.Sin(dLng) * Math.Cos(lat2);
            double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLng);
            return (Deg(Math.Atan2(y, x)) + 360.0) % 360.0;
        }

        /// <summary>The point reached going distance metres along a great circle at bearing degrees; Alt is kept.</summary>
        public PointLatLngAlt newpos(double bearing, double distance)
        {
            double lat1 = Rad(Lat);
            double lng1 = Rad(Lng);
            double brg = Rad(bearing);
            double d = distance / EarthRadius;
            double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(d) + Math.Cos(lat1) * Math.Sin(d) * Math.Cos(brg));
            double lng2 = lng1 + Math.Atan2(Math.Sin(brg) * Math.Sin(d) * Math.Cos(lat1), Math.Cos(d) - Math.Sin(lat1) * Math.Sin(lat2));
            double lng = (Deg(lng2) + 540.0) % 360.0 - 180.0;
            return new PointLatLngAlt(Deg(lat2), lng, Alt);
        }

        public bool isValid()
        {
            return !double.IsNaN(Lat) && !double.IsNaN(Lng) && Math.Abs(Lat) <= 90 && Math.Abs(Lng) <= 180 && !isEmpty();
        }

        public bool isEmpty()
        {
            return Lat == 0 && Lng == 0;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", Lat, Lng, Alt);
        }
    }

    /// <summary>
    /// Terrain heights from SRTM .hgt tiles (big-endian int16, 1201 or 3601 samples square, north
    /// row first), bilinearly interpolated. Tiles are cached after the first read; thread safe.
    /// </summary>
    public class srtm
    {
        private const short Void = -32768;
        private static readonly object tileLock = new object();
        private static readonly Dictionary<string, short[]> tiles = new Dictionary<string, short[]>();

        public enum tiletype
        {
            valid,
            invalid
        }

        public class altresponse
        {
            public double alt;
            public tiletype currenttype;
        }

        /// <summary>Folder of the .hgt tiles: $SRTM_DIR, else "srtm" beside the executable.</summary>
        public static string datadirectory = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SRTM_DIR"))
            ? Environment.GetEnvironmentVariable("SRTM_DIR")
            : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "srtm");

        /// <summary>Tile file name for the cell whose south-west corner is (lat, lng), e.g. N50E030.hgt.</summary>
        private static string TileName(int lat, int lng)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}{1:00}{2}{3:000}.hgt",
                lat >= 0 ? "N" : "S", Math.Abs(lat), lng >= 0 ? "E" : "W", Math.Abs(lng));
        }

        /// <summary>
        /// The samples of a tile, or null when there is no usable file. A missing file is looked for
        /// again on the next call; a file of the wrong size is remembered as unusable. Call under tileLock.
        /// </summary>
        private static short[] LoadTile(string name)
        {
            string folder = datadirectory ?? string.Empty;
            string key = Path.Combine(folder, name);
            if (tiles.TryGetValue(key, out short[] cached))
            {
                return cached;
            }
            if (!File.Exists(key))
            {
                return null;
            }
            byte[] bytes = File.ReadAllBytes(key);
            int side = (int)Math.Round(Math.Sqrt(bytes.Length / 2));
            if (side < 2 || side * side * 2 != bytes.Length)
            {
                tiles[key] = null;
                return null;
            }
            var data = new short[side * side];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = (short)((bytes[2 * i] << 8) | bytes[2 * i + 1]);
            }
            tiles[key] = data;
            return data;
        }

        public static altresponse getAltitude(double lat, double lng, double zoom = 16)
        {
            var invalid = new altresponse { alt = 0, currenttype = tiletype.invalid };
            if (double.IsNaN(lat) || double.IsNaN(lng) || Math.Abs(lat) > 90 || Math.Abs(lng) > 180)
            {
                return invalid;
            }
            int latCell = (int)Math.Floor(lat);
            int lngCell = (int)Math.Floor(lng);
            short[] data;
            try
            {
                lock (tileLock)
                {
                    data = LoadTile(TileName(latCell, lngCell));
                }
            }
            catch (IOException)
            {
                return invalid;
            }
            catch (UnauthorizedAccessException)
            {
                return invalid;
            }
            if (data == null)
            {
                return invalid;
            }

            int side = (int)Math.Round(Math.Sqrt(data.Length));
            double y = (latCell + 1 - lat) * (side - 1);
            double x = (lng - lngCell) * (side - 1);
            int row = Math.Min((int)Math.Floor(y), side - 2);
            int col = Math.Min((int)Math.Floor(x), side - 2);
            double fy = y - row;
            double fx = x - col;
            short h00 = data[row * side + col];
            short h01 = data[row * side + col + 1];
            short h10 = data[(row + 1) * side + col];
            short h11 = data[(row + 1) * side + col + 1];
            if (h00 == Void || h01 == Void || h10 == Void || h11 == Void)
            {
                return invalid;
            }
            double top = h00 + (h01 - h00) * fx;
            double bottom = h10 + (h11 - h10) * fx;
            return new altresponse { alt = top + (bottom - top) * fy, currenttype = tiletype.valid };
        }
    }

    /// <summary>A waypoint: position in degrees, altitude in metres, and the command's fourth parameter.</summary>
    public class Locationwp
    {
        public double lat;
        public double lng;
        public float alt;
        public float p4;
    }
}

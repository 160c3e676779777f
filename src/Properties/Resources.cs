/*
 * Gives the dock's icons as bitmaps decoded from embedded PNG resources. Each property read
 * decodes a fresh Bitmap, so repeated reads never share one object.
 */
using System.Drawing;

namespace GimbalControlPlugin.Properties
{
    /// <summary>
    /// The dock's icons, read from the PNG files embedded beside this class.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap setting { get { return Load("setting"); } }
        internal static Bitmap setting_b { get { return Load("setting_b"); } }
        internal static Bitmap camera_active { get { return Load("camera_active"); } }
        internal static Bitmap camera_inactive_light { get { return Load("camera_inactive_light"); } }
        internal static Bitmap camera_inactive_dark { get { return Load("camera_inactive_dark"); } }

        private static Bitmap Load(string name)
        {
            // The resource is looked up by the bare name plus ".png", with no namespace prefix.
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream(name + ".png"))
                return new Bitmap(stream);
        }
    }
}

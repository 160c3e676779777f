/*
 * Keeps the plug-in's user-scoped settings through ApplicationSettingsBase, where values are read
 * and written by string key and Save persists them.
 */
using System.Configuration;

namespace GimbalControlPlugin.Properties
{
    /// <summary>
    /// The plug-in's user settings: whether joystick control was on at close, and the saved joystick
    /// configuration.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the one instance, so the joystick window and the camera API share it
        /// across threads.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool JoysickWasActive
        {
            // The key must match the property name exactly, spelling included, because the indexer
            // finds settings by property name.
            get { return (bool)this["JoysickWasActive"]; }
            set { this["JoysickWasActive"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string JoystickName
        {
            get { return (string)this["JoystickName"]; }
            set { this["JoystickName"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("30")]
        public float PilotAngle
        {
            // The default "30" is parsed to a float. The joystick window clamps the value to 0..90
            // only for display.
            get { return (float)this["PilotAngle"]; }
            set { this["PilotAngle"] = value; }
        }
    }
}

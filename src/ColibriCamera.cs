namespace NextVisionControl
{
    /// <summary>
    /// What the plug-in last asked of the camera. The properties are plain state: setting one sends
    /// nothing, the dock sends the matching command itself.
    /// </summary>
    public class ColibriCamera
    {
        /// <summary>
        /// The camera's system mode codes, as sent in DO_DIGICAM_CONTROL (Param1 0, Param2 mode).
        /// </summary>
        public enum NvSystemModes
        {
            STOW = 0,
            PILOT = 1,
            HOLD_COORDINATE = 2,
            OBSERVATION = 3,
            LOCAL_POSITION = 4,
            GLOBAL_POSITION = 5,
            GRR = 6,
            TRACKING = 7,
            EPR = 8,
            NADIR = 9,
            NADIR_SCAN = 10,
            SCAN_2D = 11,
            /// <summary>Point to coordinate.</summary>
            NASA = 12,
            UNSTABILIZED = 13
        }

        public NvSystemModes CameraMode { get; set; } = NvSystemModes.STOW;

        /// <summary>True when the IR sensor was asked for, false for the day sensor.</summary>
        public bool SetIrDayStatus { get; set; }

        public bool SetRecordStatus { get; set; }

        public bool SetDerotation { get; set; }

        /// <summary>The thermal colour code sent with DO_DIGICAM_CONTROL Param1 15.</summary>
        public int ThermalColorType { get; set; }
    }
}

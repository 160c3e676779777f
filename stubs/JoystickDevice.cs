// Stand-in for a joystick device: the host would read a real one; here JOYSTICK lines of the text
// link (stubs/TextLink.cs) or a test set it.
using System;

namespace gdGCS
{
    public class JoystickDevice
    {
        public static JoystickDevice Current { get; } = new JoystickDevice();

        public string Name { get; private set; } = "Joystick";
        public bool Connected { get; private set; }
        /// <summary>
        /// Axis positions from -1 to 1.
        /// </summary>
        public float[] Axes { get; private set; } = new float[0];
        /// <summary>
        /// The pressed buttons, numbered from 1.
        /// </summary>
        public int[] Buttons { get; private set; } = new int[0];
        public event EventHandler Changed;

        public void Set(string name, bool connected, float[] axes, int[] buttons)
        {
            Name = name ?? Name;
            Connected = connected;
            Axes = axes ?? Axes;
            Buttons = buttons ?? Buttons;
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}

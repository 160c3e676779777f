using System;
using System.Threading;
using System.Windows.Forms;
using gdGCS;
using Xunit;

namespace GimbalControlPlugin.Tests
{
    /// <summary>
    /// Starts the stand-in host with the plug-in on a UI thread of its own, as the host does: Run,
    /// the window with the dock, RunOnStart, Connected. The link is a TestTransport.
    /// </summary>
    public class HostFixture : IDisposable
    {
        public MainView View;
        public GimbalControl Plugin;
        public TestTransport Link;
        public bool EnabledOnConnect;
        internal GimbalControlDock Dock { get { return (GimbalControlDock)Plugin.pluginUI; } }

        public HostFixture()
        {
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                View = new MainView { StartupArgs = new[] { "--gim_enable", "1" } };
                Link = new TestTransport();
                MainView.MavConnection = new MAVConnection(Link);
                var state = MainView.MavConnection.CurrentState;
                Plugin = new GimbalControl();
                Plugin.Run();
                Plugin.pluginUI.Dock = DockStyle.Right;
                View.Controls.Add(Plugin.pluginUI);
                View.Shown += (s, e) =>
                {
                    Plugin.RunOnStart();
                    View.OnConnected();
                    // --gim_enable turned joystick control on; the tests start with it off.
                    EnabledOnConnect = GimbalControl.Colibri.IsCameraControlEnabled;
                    Dock.BTN_ToggleJoystick.PerformClick();
                    ready.Set();
                };
                Application.Run(View);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne(30000);
        }

        public void Ui(Action action)
        {
            View.Invoke(action);
        }

        public T Ui<T>(Func<T> func)
        {
            return (T)View.Invoke(func);
        }

        public void Feed(params string[] lines)
        {
            foreach (var line in lines)
                Link.ReadLine(line);
        }

        public void Click(string buttonName)
        {
            Ui(() => ((Button)Dock.Controls.Find(buttonName, true)[0]).PerformClick());
        }

        /// <summary>
        /// Waits up to 3 s for the condition, letting the UI thread and timers run.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 150 && !condition(); i++)
                Thread.Sleep(20);
            return condition();
        }

        public void Dispose()
        {
            View.BeginInvoke(new Action(View.Close));
        }
    }

    [CollectionDefinition("Host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}

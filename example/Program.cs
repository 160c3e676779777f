// The host's start, as the ground control station would do it: creates the main window and the
// vehicle link (the text link over standard input and output), loads the plug-in and calls it.
using System;
using System.Linq;
using System.Windows.Forms;
using gdGCS;
using GDPlugin;
using GimbalControlPlugin;
using MavLinkNet;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        var mainView = new MainView { StartupArgs = args };
        var link = new MavLinkTextTransport(Console.In, Console.Out);
        MainView.MavConnection = new MAVConnection(link);
        var state = MainView.MavConnection.CurrentState;

        var pluginType = typeof(MAVConnection).Assembly.GetTypes().First(t => typeof(IPlugin).IsAssignableFrom(t) && !t.IsInterface);
        var plugin = (IPlugin)Activator.CreateInstance(pluginType);
        plugin.Run();

        var pluginUI = (Control)pluginType.GetProperty("pluginUI").GetValue(plugin);
        pluginUI.Dock = DockStyle.Right;
        mainView.Controls.Add(pluginUI);
        mainView.Shown += (s, e) =>
        {
            plugin.RunOnStart();
            mainView.OnConnected();
            link.Start();
        };
        mainView.FormClosing += (s, e) => plugin.RunOnClose();
        Application.Run(mainView);
    }
}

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
        if (plugin.isWidget)
        {
            // The window's entry stands under the plug-in's menu path; a click shows or hides it.
            var menu = new MenuStrip();
            var path = plugin.MenuPath.Split('/');
            var items = menu.Items;
            foreach (var name in path.Take(path.Length - 1))
            {
                var parent = new ToolStripMenuItem(name);
                items.Add(parent);
                items = parent.DropDownItems;
            }
            var entry = new ToolStripMenuItem(path.Last()) { Checked = true, CheckOnClick = true };
            entry.CheckedChanged += (s, e) => pluginUI.Visible = entry.Checked;
            items.Add(entry);
            mainView.Controls.Add(menu);
            mainView.MainMenuStrip = menu;
        }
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

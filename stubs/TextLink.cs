// Stand-in for the vehicle's MAVLink link: reads messages as text lines (see README, "The script")
// and writes every message sent as "SEND <MESSAGE_NAME> <Field>=<value> ..." to the output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using gdGCS;

namespace MavLinkNet
{
    public class MavLinkTextTransport : MavLinkGenericTransport
    {
        private readonly TextReader input;
        private readonly TextWriter output;

        public MavLinkTextTransport(TextReader input, TextWriter output)
        {
            this.input = input;
            this.output = output;
        }

        /// <summary>
        /// Reads the input on a background thread until it ends.
        /// </summary>
        public void Start()
        {
            new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    try
                    {
                        ReadLine(line);
                    }
                    catch (Exception ex)
                    {
                        output.WriteLine($"LOG script line not read: {line} ({ex.Message})");
                    }
                }
            }) { IsBackground = true, Name = "TextLink" }.Start();
        }

        public void ReadLine(string line)
        {
            var words = Regex.Matches(line.Trim(), "(?:\"[^\"]*\"|[^\\s\"])+").Cast<Match>().Select(m => m.Value).ToList();
            if (words.Count == 0 || words[0].StartsWith("#"))
                return;
            var fields = words.Skip(1).Select(w => w.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1].Trim('"') : "");
            if (words[0] == "wait")
            {
                Thread.Sleep(int.Parse(words[1]));
                return;
            }
            if (words[0] == "JOYSTICK")
            {
                string value;
                JoystickDevice.Current.Set(fields.TryGetValue("name", out value) ? value : null,
                    !fields.TryGetValue("connected", out value) || bool.Parse(value),
                    fields.TryGetValue("axes", out value) ? value.Split(',').Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray() : null,
                    fields.TryGetValue("buttons", out value) ? value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray() : null);
                return;
            }
            if (words[0] == "DISCONNECT" || words[0] == "CONNECT")
            {
                // The host raises these on its UI thread when its user disconnects or connects the link.
                var view = MainView.GetInstance();
                view.Invoke(words[0] == "CONNECT" ? new Action(view.OnConnected) : view.OnDisconnected);
                return;
            }
            string typeName = "MavLinkNet.Uas" + string.Concat(words[0].Split('_').Select(p => p.Substring(0, 1) + p.Substring(1).ToLowerInvariant()));
            var message = (UasMessage)Activator.CreateInstance(Type.GetType(typeName, true));
            // Every packet read from a line claims system 1, component 1 unless the line gives
            // sys= or comp=. This differs from a real link, which takes the sender's ids from the
            // packet header.
            var packet = new MavLinkPacketBase { Message = message, SystemId = 1, ComponentId = 1 };
            foreach (var field in fields)
            {
                if (field.Key == "sys")
                    packet.SystemId = byte.Parse(field.Value);
                else if (field.Key == "comp")
                    packet.ComponentId = byte.Parse(field.Value);
                else
                    SetMember(message, field.Key.Split('.'), field.Value);
            }
            HandlePacketReceived(packet);
        }

        private static void SetMember(object target, string[] path, string text)
        {
            for (int i = 0; i < path.Length - 1; i++)
                target = GetMember(target, path[i], out _);
            Type type;
            GetMember(target, path[path.Length - 1], out type);
            object value;
            if (type.IsEnum)
                value = Enum.Parse(type, text, true);
            else if (type == typeof(char[]))
                value = text.ToCharArray();
            else if (type == typeof(byte[]))
                value = text.Split(',').Select(byte.Parse).ToArray();
            else
                value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            var property = target.GetType().GetProperty(path[path.Length - 1]);
            if (property != null)
                property.SetValue(target, value);
            else
                target.GetType().GetField(path[path.Length - 1]).SetValue(target, value);
        }

        private static object GetMember(object target, string name, out Type type)
        {
            var property = target.GetType().GetProperty(name);
            if (property != null)
            {
                type = property.PropertyType;
                return property.GetValue(target);
            }
            var field = target.GetType().GetField(name) ?? throw new ArgumentException("no field " + name);
            type = field.FieldType;
            return field.GetValue(target);
        }

        /// <summary>
        /// Nested report objects have no formatting of their own here, so a UasV2Extension prints
        /// each report as its class's default ToString.
        /// </summary>
        public override void SendMessage(UasMessage msg)
        {
            var fields = msg.GetType().GetProperties().Where(p => p.DeclaringType != typeof(UasMessage))
                .Select(p => p.Name + "=" + Format(p.GetValue(msg)));
            output.WriteLine("SEND " + msg.MessageName + " " + string.Join(" ", fields));
        }

        private static string Format(object value)
        {
            if (value is char[] chars)
            {
                string text = new string(chars).Split('\0')[0];
                return text.Contains(' ') ? "\"" + text + "\"" : text;
            }
            if (value is byte[] bytes)
                return string.Join(",", bytes);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using MavLinkNet;

namespace GimbalControlPlugin.Tests
{
    /// <summary>
    /// A link for tests: takes messages as script lines and keeps what the program sends.
    /// </summary>
    public class TestTransport : MavLinkTextTransport
    {
        public readonly List<UasMessage> Sent = new List<UasMessage>();
        /// <summary>
        /// While set, sending throws as a lost link does.
        /// </summary>
        public bool LinkLost;

        public TestTransport() : base(TextReader.Null, TextWriter.Null)
        {
        }

        public override void SendMessage(UasMessage msg)
        {
            if (LinkLost)
                throw new IOException("link lost");
            lock (Sent)
                Sent.Add(msg);
        }

        public List<UasCommandLong> Commands(MavCmd command)
        {
            lock (Sent)
                return Sent.OfType<UasCommandLong>().Where(c => c.Command == command).ToList();
        }
    }
}

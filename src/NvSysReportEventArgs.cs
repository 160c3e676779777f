/*
 * Event data carrying one system report object to NvSysReportUpdated subscribers.
 */
using System;

namespace GimbalControlPlugin
{
    public sealed class NvSysReportEventArgs : EventArgs
    {
        public NvSysReportEventArgs(object report)
        {
            Report = report;
        }

        public object Report { get; }
    }
}

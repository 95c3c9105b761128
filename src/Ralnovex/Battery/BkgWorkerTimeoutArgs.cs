/*
 * Event data pairing a task flag with a description, stamped with the local time when it is
 * constructed.
 */
using System;
namespace Ralnovex.Battery
{
    public class BkgWorkerTimeoutArgs : EventArgs
    {
        public TaskFlag MsgFlag;
        public string strDescrib;
        public DateTime dt;

        public BkgWorkerTimeoutArgs(TaskFlag MsgFlag, String strDescrib)
        {
            this.MsgFlag = MsgFlag;
            this.strDescrib = strDescrib;
            // The timestamp records creation time, so it is fixed before any handler sees the
            // args.
            dt = DateTime.Now;
        }
    }
}

using System;
using System.ComponentModel;

namespace Ralnovex.Battery
{
    /// <summary>
    /// 后台任务处理：串口与消息队列
    /// </summary>
    public class MsgBackgroundWorker
    {
        public delegate void DebugOutput(string text);

        private DebugOutput m_debugOut;

        public event EventHandler<BkgWorkerTimeoutArgs> RaisebkgWorkerTimeoutEvent;

        public MsgBackgroundWorker(DebugOutput debugOut)
        {
            m_debugOut = debugOut;
        }

        public void InitialSerialPort(string portName)
        {
        }

        public void RunBackgroundWorkerAsync()
        {
        }

        public void SendMessage(TaskMessage msg, bool urgent)
        {
        }
    }
}

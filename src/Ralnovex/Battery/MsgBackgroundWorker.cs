/*
 * Runs every console job for one serial port on a single background thread. Callers queue
 * TaskMessage objects, DoWork takes them one at a time in arrival order, and ProcessMessage
 * dispatches them by TaskFlag. A text command goes out as one line ending in a carriage return,
 * and its reply is read until the completion line or an error phrase; firmware goes out as XModem
 * frames, and each frame waits for an ACK. Results are written into the BatManageSystem passed as
 * the message argument and reported through the message's callbacks. InitialSerialPort must run
 * before the first Connect message.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using BmsUpdate;

namespace Ralnovex.Battery
{
    /// <summary>
    /// 后台任务处理：拥有串口，逐条处理消息队列中的TaskMessage
    /// The console takes one command line ending in a carriage return; a reply ends with
    /// "Command completed successfully" or holds one of the unit's error phrases.
    /// </summary>
    public class MsgBackgroundWorker
    {
        #region 控制台命令
        const string CmdInfo = "info";
        const string CmdScan = "scan";
        const string CmdRs485 = "rs485";
        const string CmdUpgrade = "upgrade";
        const string CmdDataClr = "data clear";
        const string CmdEeprClr = "eeprom clear";
        const string CmdBarcode = "barcode";
        const string CmdReset = "reset";
        const string strCompleted = "Command completed successfully";
        #endregion

        #region XModem
        const byte EOT = 0x04;
        const byte ACK = 0x06;
        const byte NAK = 0x15;
        const byte CAN = 0x18;
        const int MaxRetry = 5;         //每帧最多发送次数
        /// <summary>
        /// This is the wait for the answer to each send of a frame, so together with MaxRetry one
        /// frame can hold the transfer for about five seconds before it is abandoned.
        /// </summary>
        const int AckTimeout = 1000;
        #endregion

        const int ReplyTimeout = 3000;  //命令回复超时
        const int ResetTimeout = 10000; //复位后等待设备重新应答

        public delegate void DebugOutput(string text);

        private DebugOutput m_debugOut;
        private SerialPort m_port;
        private BackgroundWorker m_bkgWorker = new BackgroundWorker();
        /// <summary>
        /// A thread-safe FIFO; when it is empty the worker thread blocks on it instead of polling.
        /// </summary>
        private BlockingCollection<TaskMessage> m_msgQueue = new BlockingCollection<TaskMessage>();

        /// <summary>
        /// Raised only when the unit does not answer info at connect; that Connect message then
        /// gets no completion callback.
        /// </summary>
        public event EventHandler<BkgWorkerTimeoutArgs> RaisebkgWorkerTimeoutEvent;

        public MsgBackgroundWorker(DebugOutput debugOut)
        {
            m_debugOut = debugOut;
            m_bkgWorker.DoWork += DoWork;
        }

        public void InitialSerialPort(string portName)
        {
            // An already open port is closed before it is replaced, so switching port names does
            // not keep the old port held; the new port stays closed until a Connect message opens
            // it.
            if (m_port != null && m_port.IsOpen)
                m_port.Close();
            m_port = new SerialPort(portName);
        }

        /// <summary>
        /// Starts the loop once; while it runs, a second call does nothing.
        /// </summary>
        public void RunBackgroundWorkerAsync()
        {
            if (!m_bkgWorker.IsBusy)
                m_bkgWorker.RunWorkerAsync();
        }

        public void SendMessage(TaskMessage msg, bool urgent)
        {
            m_msgQueue.Add(msg);
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            // GetConsumingEnumerable blocks while the queue is empty, so this loop waits for work
            // instead of ending, and messages run strictly one after another.
            foreach (TaskMessage msg in m_msgQueue.GetConsumingEnumerable())
            {
                try
                {
                    // An exception from one message is logged with its description and the loop
                    // goes on to the next message; that message's DoMsgProcessComplete is not
                    // called.
                    ProcessMessage(msg);
                }
                catch (Exception ex)
                {
                    m_debugOut?.Invoke(msg.strMsgDsc + ": " + ex.Message);
                }
            }
        }

        private void ProcessMessage(TaskMessage msg)
        {
            // Every flag expects a BatManageSystem as the argument; any other argument makes the
            // cast throw, and DoWork logs the failure.
            BatManageSystem bms = (BatManageSystem) msg.MsgArg;
            string reply;
            switch (msg.MsgFlag)
            {
                case TaskFlag.Connect:
                    // False means the timeout was already reported through the event, so the
                    // completion callback is skipped.
                    if (!Connect(msg, bms))
                        return;
                    break;
                case TaskFlag.Disconnect:
                    ClosePort(bms);
                    break;
                case TaskFlag.ConfigRS485Rate:
                    reply = Command(msg, bms, CmdRs485 + " " + bms.Rs485Rate, ReplyTimeout);
                    // Rs485SetPass is false both on a timeout, which gives a null reply, and on an
                    // error phrase.
                    bms.Rs485SetPass = IsAccepted(bms, reply);
                    break;
                case TaskFlag.ScanModule:
                    reply = Command(msg, bms, CmdScan, ReplyTimeout);
                    // The reply is parsed into the unit being scanned only when it finished
                    // without an error phrase.
                    if (IsAccepted(bms, reply))
                        bms.CurrScaningBmu.RegoutScanResult_Default(reply);
                    break;
                case TaskFlag.UpdateVersion:
                case TaskFlag.ReUpdateVersion:
                    UpdateVersion(msg, bms);
                    break;
            }
            // Runs after every handled flag, including Disconnect and a port that failed to open;
            // for a flag not listed above nothing else is done, but this callback still runs.
            msg.DoMsgProcessComplete?.Invoke(msg);
        }

        /// <summary>
        /// 打开串口并读取设备信息；无应答时关闭串口并发出超时事件（返回false）
        /// </summary>
        private bool Connect(TaskMessage msg, BatManageSystem bms)
        {
            // The state is reset first, so every failure path below leaves it disconnected.
            bms.ConnectState = ConnectState.ConsoleDisconnected;
            try
            {
                m_port.BaudRate = bms.CommRate;
                m_port.Open();
            }
            catch (Exception ex)
            {
                m_debugOut?.Invoke(ex.Message);
                // A port that will not open is logged and still counts as handled, so the
                // completion callback runs with the state disconnected.
                return true;
            }

            string reply = Command(msg, bms, CmdInfo, ReplyTimeout);
            if (reply == null)
            {
                m_port.Close();
                RaisebkgWorkerTimeoutEvent?.Invoke(this, new BkgWorkerTimeoutArgs(TaskFlag.Connect, "Connect timeout."));
                return false;
            }
            if (!IsAccepted(bms, reply))
            {
                // An error reply closes the port without raising the timeout event; the caller
                // sees ConsoleDisconnected in the completion callback.
                m_port.Close();
                return true;
            }
            // The info reply fills the device information, including the barcode that
            // UpdateVersion reuses later.
            bms.CurrScaningBmu.RegoutDeviceInfo(reply);
            bms.ConnectState = ConnectState.ConsoleConnected;
            return true;
        }

        private void ClosePort(BatManageSystem bms)
        {
            if (m_port.IsOpen)
                m_port.Close();
            bms.ConnectState = ConnectState.ConsoleDisconnected;
        }

        /// <summary>
        /// 固件升级：XModem（累加和校验）传输，然后清数据、清EEPROM、写条码、复位
        /// </summary>
        private void UpdateVersion(TaskMessage msg, BatManageSystem bms)
        {
            XModemData xmodem = new XModemData();
            try
            {
                // The whole image is framed before anything is sent, so an unreadable file ends
                // the run with BacktoSystem and the unit is never told to upgrade.
                xmodem.Fill(bms.updataFilePath);
            }
            catch (Exception ex)
            {
                m_debugOut?.Invoke(ex.Message);
                Step(msg, UpdateStep.BacktoSystem);
                return;
            }
            XmodemFrame[] frames = xmodem.Xmodem;
            // pktNum and totalcount both hold the frame count; count advances after each
            // acknowledged frame.
            bms.UpdateInfo = new UpdateInfo { pktNum = frames.Length, count = 0, totalcount = frames.Length };

            // The unit is told to take a new image; its receiver then asks for the first frame with NAK.
            if (!IsAccepted(bms, Command(msg, bms, CmdUpgrade, ReplyTimeout)) || ReadControl(ReplyTimeout * 2) != NAK)
            {
                Step(msg, UpdateStep.BacktoSystem);
                return;
            }
            Step(msg, UpdateStep.Start);
            msg.DoReportProgress?.Invoke(msg, 0);

            // progress holds the last whole percent reported, so each percent is sent once. With
            // 250 frames, frames 1 and 2 give 0 and send nothing, frame 3 gives 300/250 = 1 and
            // sends it, and frame 250 gives 100.
            int progress = 0;
            // The loop runs one step past the last frame to send the lone EOT byte, which must
            // also be acknowledged before the transfer counts as done.
            for (int i = 0; i <= frames.Length; i++)
            {
                byte[] packet = i < frames.Length ? frames[i].Frame : new byte[] { EOT };
                if (!SendPacket(packet))
                {
                    // Three CAN bytes tell the receiver to give up. The unit is left in
                    // LastUpdataError and the run stops without the clear, barcode and reset
                    // steps.
                    m_port.Write(new byte[] { CAN, CAN, CAN }, 0, 3);
                    bms.ConnectState = ConnectState.LastUpdataError;
                    Step(msg, UpdateStep.ErrorRetry);
                    return;
                }
                if (i < frames.Length)
                {
                    bms.UpdateInfo.count = i + 1;
                    if (progress != (i + 1) * 100 / frames.Length)
                    {
                        progress = (i + 1) * 100 / frames.Length;
                        msg.DoReportProgress?.Invoke(msg, progress);
                    }
                }
            }
            bms.ConnectState = ConnectState.ConsoleConnected;

            // The replies to the two clear commands are not checked; each step is reported once
            // its command returns or times out.
            Command(msg, bms, CmdDataClr, ReplyTimeout);
            Step(msg, UpdateStep.DataClr);
            Command(msg, bms, CmdEeprClr, ReplyTimeout);
            Step(msg, UpdateStep.EEPRClr);

            // The barcode comes from the info read at connect, and the user is asked only when it
            // is empty; a cancelled or blank answer skips the barcode command.
            string barcode = bms.CurrScaningBmu.DeviceInfo.strBarcode;
            if (string.IsNullOrEmpty(barcode))
                barcode = AskBarcode();
            if (string.IsNullOrEmpty(barcode))
            {
                Step(msg, UpdateStep.WriteNoBarCode);
            }
            else
            {
                Command(msg, bms, CmdBarcode + " " + barcode, ReplyTimeout);
                Step(msg, UpdateStep.WriteBarCode);
            }

            Command(msg, bms, CmdReset, ReplyTimeout);
            Step(msg, UpdateStep.Reset);
            // The unit restarts, then answers its console again.
            string info = null;
            // Each try resends info with a one-second limit until one answers or ten seconds have
            // passed; a try started just before the deadline can run up to a second past it.
            DateTime end = DateTime.Now.AddMilliseconds(ResetTimeout);
            while (info == null && DateTime.Now < end)
                info = Command(msg, bms, CmdInfo, 1000);
            if (info == null)
            {
                ClosePort(bms);
                Step(msg, UpdateStep.ConnectOvertime);
                return;
            }
            // The info answered after the restart replaces the device information before the port
            // is closed.
            bms.CurrScaningBmu.RegoutDeviceInfo(info);
            Step(msg, UpdateStep.Complete);
            ClosePort(bms);
            Step(msg, UpdateStep.Disconnect);
        }

        /// <summary>
        /// 发送一帧，NAK或无应答时重发，最多MaxRetry次
        /// </summary>
        private bool SendPacket(byte[] packet)
        {
            for (int retry = 0; retry < MaxRetry; retry++)
            {
                // Stale bytes are dropped before each send, so an earlier NAK or echoed text
                // cannot be read as the answer to this frame.
                m_port.DiscardInBuffer();
                m_port.Write(packet, 0, packet.Length);
                int answer = ReadControl(AckTimeout);
                if (answer == ACK)
                    return true;
                // A CAN from the unit aborts at once, without further retries.
                if (answer == CAN)
                    return false;
                m_debugOut?.Invoke("XModem: " + (answer == NAK ? "NAK" : "no answer") + ", packet sent again.");
            }
            // Five sends without an ACK return false, and the caller then cancels the transfer.
            return false;
        }

        /// <summary>
        /// 读取ACK/NAK/CAN；超时返回-1
        /// </summary>
        private int ReadControl(int timeout)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeout);
            while (DateTime.Now < end)
            {
                // Polls every millisecond instead of blocking on ReadByte, so the deadline is kept
                // even when nothing arrives.
                if (m_port.BytesToRead == 0)
                {
                    Thread.Sleep(1);
                    continue;
                }
                int b = m_port.ReadByte();
                // Any other byte, such as console text, is skipped and the wait goes on until the
                // deadline.
                if (b == ACK || b == NAK || b == CAN)
                    return b;
            }
            return -1;
        }

        /// <summary>
        /// 发送一行命令，读取回复直到完成标志或错误短语；超时返回null
        /// </summary>
        private string Command(TaskMessage msg, BatManageSystem bms, string cmd, int timeout)
        {
            // Leftover text from an earlier command is dropped so that it cannot satisfy this
            // reply.
            m_port.DiscardInBuffer();
            m_port.Write(cmd + "\r");
            m_debugOut?.Invoke(cmd);
            string reply = string.Empty;
            DateTime end = DateTime.Now.AddMilliseconds(timeout);
            while (DateTime.Now < end)
            {
                if (m_port.BytesToRead == 0)
                {
                    Thread.Sleep(20);
                    continue;
                }
                // The end check runs on the accumulated reply, so a marker split across two reads
                // still matches; each chunk also goes to the message buffer as it arrives.
                string text = m_port.ReadExisting();
                reply += text;
                msg.WriteBuffer(text);
                if (reply.Contains(strCompleted) || bms.CurrScaningBmu.IsReceiveInvalidStr(reply))
                    return reply;
            }
            // Partial text received before the deadline is thrown away, and callers treat null as
            // a timeout.
            return null;
        }

        private bool IsAccepted(BatManageSystem bms, string reply)
        {
            // A timeout (null) and a reply holding an error phrase both count as refused.
            return reply != null && !bms.CurrScaningBmu.IsReceiveInvalidStr(reply);
        }

        private void Step(TaskMessage msg, UpdateStep step)
        {
            // Every update step goes out through DoProcessOvertime with its step value; with no
            // handler attached, the step is dropped.
            msg.DoProcessOvertime?.Invoke(step, msg);
        }

        /// <summary>
        /// 设备没有条码时，在界面线程上用snDlg询问；取消返回空串
        /// </summary>
        private string AskBarcode()
        {
            string barcode = string.Empty;
            // The first open form serves as the dialog owner and as the way onto the UI thread.
            Form owner = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            MethodInvoker ask = () =>
            {
                using (snDlg dlg = new snDlg())
                {
                    dlg.Note = "The device reports no barcode.";
                    if (dlg.ShowDialog(owner) == DialogResult.OK)
                        barcode = dlg.SerialNumber.Trim();
                }
            };
            // Invoke blocks this worker until the dialog closes, so barcode is set before it is
            // returned; with no open form, the dialog runs on the worker thread without an owner.
            if (owner != null && owner.InvokeRequired)
                owner.Invoke(ask);
            else
                ask();
            return barcode;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Ralnovex.Battery;

namespace BmsUpdate.Tests
{
    /// <summary>
    /// A socat pty pair with the unit's stand-in on one end; the program's end is ProgramPort.
    /// </summary>
    public sealed class UnitOnPty : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "bmsunit-" + Guid.NewGuid().ToString("N"));
        readonly Process _socat, _unit;

        public string ProgramPort { get { return Path.Combine(_dir, "program"); } }
        public string KeptImage { get { return Path.Combine(_dir, "kept.bin"); } }
        public string Dir { get { return _dir; } }

        /// <param name="unitArgs">the stand-in's options; null leaves the pty's other end silent</param>
        public UnitOnPty(string unitArgs = "")
        {
            Directory.CreateDirectory(_dir);
            string unitPort = Path.Combine(_dir, "unit");
            _socat = Start("socat", "pty,raw,echo=0,link=" + ProgramPort + " pty,raw,echo=0,link=" + unitPort);
            for (int i = 0; i < 100 && !(File.Exists(ProgramPort) && File.Exists(unitPort)); i++)
                Thread.Sleep(50);
            if (unitArgs == null)
                return;
            string exe = Path.Combine(Path.GetDirectoryName(new Uri(typeof(UnitOnPty).Assembly.CodeBase).LocalPath), "BmsUnit.exe");
            _unit = Start("mono", "\"" + exe + "\" --port " + unitPort + " --image " + KeptImage + " " + unitArgs);
            // "BMS stand-in on ..." once its port is open
            if (_unit.StandardOutput.ReadLine() == null)
                throw new InvalidOperationException("stand-in did not start: " + _unit.StandardError.ReadToEnd());
        }

        static Process Start(string file, string args)
        {
            return Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
        }

        public void Dispose()
        {
            foreach (Process p in new[] { _unit, _socat })
            {
                if (p == null)
                    continue;
                try { p.Kill(); p.WaitForExit(2000); } catch (InvalidOperationException) { }
            }
            Directory.Delete(_dir, true);
        }
    }

    /// <summary>
    /// Sends TaskMessages to the real MsgBackgroundWorker the way Update_Window builds them.
    /// </summary>
    public sealed class WorkerDriver
    {
        public readonly MsgBackgroundWorker Worker;
        public readonly BatManageSystem Bms = new BatManageSystem();
        public readonly List<string> Debug = new List<string>();
        public bool TimedOut;
        public TaskMessage Last;

        public WorkerDriver(string port)
        {
            Worker = new MsgBackgroundWorker(t => { lock (Debug) Debug.Add(t); });
            Worker.RaisebkgWorkerTimeoutEvent += (s, e) => TimedOut = e.MsgFlag == TaskFlag.Connect;
            Bms.CommPortName = port;
            Bms.CommRate = 115200;
            Worker.InitialSerialPort(port);
            // xunit's context would wait for the worker's endless loop to complete
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            Worker.RunBackgroundWorkerAsync();
            SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>Sends one message and waits until the worker completes it (false on no completion).</summary>
        public bool Send(TaskFlag flag, TaskMessage.ReportProgress progress = null, TaskMessage.MsgProcessOvertime step = null, int timeout = 20000)
        {
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                Last = new TaskMessage(flag, Bms, flag.ToString(), m => done.Set(), (m, t) => { }, progress, step);
                Worker.SendMessage(Last, false);
                return done.WaitOne(timeout);
            }
        }
    }
}

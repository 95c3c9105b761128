using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralnovex.Battery;
using Xunit;

namespace BmsUpdate.Tests
{
    /// <summary>
    /// Tests in one xunit collection do not run in parallel with each other.
    /// </summary>
    [Collection("serial")]
    public class WorkerTests
    {
        /// <summary>A driver whose worker has connected to the stand-in.</summary>
        static WorkerDriver Connected(UnitOnPty unit)
        {
            WorkerDriver d = new WorkerDriver(unit.ProgramPort);
            // A false here means the worker never completed the job, which is a different failure
            // from a completed job leaving the wrong state.
            Assert.True(d.Send(TaskFlag.Connect));
            Assert.Equal(ConnectState.ConsoleConnected, d.Bms.ConnectState);
            return d;
        }

        [Fact]
        public void ConnectReadsDeviceInfoDisconnectAndConnectAgain()
        {
            using (UnitOnPty unit = new UnitOnPty("--name BMU4S --barcode SN0042 --soft V2.1.3 --volts 3300,3310,3290"))
            {
                WorkerDriver d = Connected(unit);
                DeviceInfo info = d.Bms.CurrScaningBmu.DeviceInfo;
                Assert.Equal(new[] { "BMU4S", "SN0042", "V2.1.3" }, new[] { info.strDeviceName, info.strBarcode, info.strSoftVersion });
                Assert.Equal(3, info.nCellNumber);
                Assert.Contains("Device name         : BMU4S", d.Last.GetBuffer());

                Assert.True(d.Send(TaskFlag.Disconnect));
                Assert.Equal(ConnectState.ConsoleDisconnected, d.Bms.ConnectState);

                // Connect after Disconnect is only asserted once the port is set up again and the
                // worker restarted, in the same order the driver's constructor uses.
                d.Worker.InitialSerialPort(unit.ProgramPort);
                d.Worker.RunBackgroundWorkerAsync();
                Assert.True(d.Send(TaskFlag.Connect));
                Assert.Equal(ConnectState.ConsoleConnected, d.Bms.ConnectState);
            }
        }

        [Fact]
        public void Rs485RateIsKeptOrRefused()
        {
            using (UnitOnPty unit = new UnitOnPty("--rates 9600,115200"))
            {
                WorkerDriver d = Connected(unit);
                d.Bms.Rs485Rate = "115200";
                Assert.True(d.Send(TaskFlag.ConfigRS485Rate));
                Assert.True(d.Bms.Rs485SetPass);
                d.Bms.Rs485Rate = "500000";
                Assert.True(d.Send(TaskFlag.ConfigRS485Rate));
                Assert.False(d.Bms.Rs485SetPass);
            }
        }

        [Fact]
        public void ScanFillsPackAndCellData()
        {
            using (UnitOnPty unit = new UnitOnPty("--volts 3300,3310,3290 --temps 25000,26000,24000"))
            {
                WorkerDriver d = Connected(unit);
                Assert.True(d.Send(TaskFlag.ScanModule));
                BatManageUnit bmu = d.Bms.CurrScaningBmu;
                // The module voltage is the sum of the cells: 3300 + 3310 + 3290 = 9900.
                Assert.Equal(9900, bmu.moduleData.Voltage);
                // Row 1 is the second cell: voltage 3310, temperature 26000, then two status
                // columns, each compared as an object.
                Assert.Equal(new object[] { "3310", "26000", "Normal", "Normal" }, Enumerable.Range(0, 4).Select(j => bmu.cellData[1, j]));
            }
        }

        [Fact]
        public void ConnectWithoutAnswerTimesOut()
        {
            using (UnitOnPty unit = new UnitOnPty(null))
            {
                WorkerDriver d = new WorkerDriver(unit.ProgramPort);
                Assert.False(d.Send(TaskFlag.Connect, timeout: 6000));
                // TimedOut is set only by a timeout event for a Connect message.
                Assert.True(d.TimedOut);
                Assert.Equal(ConnectState.ConsoleDisconnected, d.Bms.ConnectState);
            }
        }

        static string Firmware(string dir, int length)
        {
            string path = Path.Combine(dir, "fw.bin");
            // Bytes vary with position, so a frame kept out of place changes the kept image.
            File.WriteAllBytes(path, Enumerable.Range(0, length).Select(i => (byte) (i * 7 % 251)).ToArray());
            return path;
        }

        static List<UpdateStep> Update(WorkerDriver d, TaskFlag flag, List<int> progress)
        {
            List<UpdateStep> steps = new List<UpdateStep>();
            // Steps arrive as objects and are cast, so any other type there fails the test.
            Assert.True(d.Send(flag, (m, p) => progress.Add(p), (o, m) => steps.Add((UpdateStep) o), 60000));
            return steps;
        }

        [Fact]
        public void UpdateSendsTheImageAndWalksEveryStep()
        {
            using (UnitOnPty unit = new UnitOnPty("--barcode SN0042 --nak-frame 3"))
            {
                WorkerDriver d = Connected(unit);
                d.Bms.updataFilePath = Firmware(unit.Dir, 1000);
                List<int> progress = new List<int>();
                List<UpdateStep> steps = Update(d, TaskFlag.UpdateVersion, progress);

                Assert.Equal(new[] { UpdateStep.Start, UpdateStep.DataClr, UpdateStep.EEPRClr, UpdateStep.WriteBarCode,
                                     UpdateStep.Reset, UpdateStep.Complete, UpdateStep.Disconnect }, steps.ToArray());
                Assert.Equal(File.ReadAllBytes(d.Bms.updataFilePath), File.ReadAllBytes(unit.KeptImage));
                // 1000 bytes in 128-byte frames: 7 full frames and 104 bytes in an eighth.
                Assert.Equal(8, d.Bms.UpdateInfo.pktNum);
                Assert.Equal(0, progress.First());
                Assert.Equal(100, progress.Last());
                // Progress must never go backwards.
                Assert.Equal(progress.OrderBy(p => p), progress);
                // the stand-in refused frame 3 once: it was sent again
                Assert.Contains(d.Debug, t => t.Contains("NAK"));
                // the barcode was written back after the EEPROM was cleared
                Assert.Equal("SN0042", d.Bms.CurrScaningBmu.DeviceInfo.strBarcode);
                Assert.Equal(ConnectState.ConsoleDisconnected, d.Bms.ConnectState);
            }
        }

        [Fact]
        public void BrokenTransferOffersRetryWhichCompletes()
        {
            using (UnitOnPty unit = new UnitOnPty("--barcode SN0042 --break-frame 2"))
            {
                WorkerDriver d = Connected(unit);
                // 300 bytes make three frames, so the break at frame 2 comes mid-transfer.
                d.Bms.updataFilePath = Firmware(unit.Dir, 300);
                List<int> progress = new List<int>();
                Assert.Equal(new[] { UpdateStep.Start, UpdateStep.ErrorRetry }, Update(d, TaskFlag.UpdateVersion, progress).ToArray());
                Assert.Equal(ConnectState.LastUpdataError, d.Bms.ConnectState);
                // No kept image means the broken transfer left nothing written.
                Assert.False(File.Exists(unit.KeptImage));

                // The retry reuses the same driver and starts from the LastUpdataError state.
                Assert.Equal(UpdateStep.Disconnect, Update(d, TaskFlag.ReUpdateVersion, progress).Last());
                Assert.Equal(File.ReadAllBytes(d.Bms.updataFilePath), File.ReadAllBytes(unit.KeptImage));
            }
        }

        [Fact]
        public void RefusedTransferGoesBackToSystem()
        {
            using (UnitOnPty unit = new UnitOnPty("--refuse-update yes"))
            {
                WorkerDriver d = Connected(unit);
                d.Bms.updataFilePath = Firmware(unit.Dir, 10);
                Assert.Equal(new[] { UpdateStep.BacktoSystem }, Update(d, TaskFlag.UpdateVersion, new List<int>()).ToArray());
                // A refused transfer leaves the connection as it was.
                Assert.Equal(ConnectState.ConsoleConnected, d.Bms.ConnectState);
            }
        }
    }
}

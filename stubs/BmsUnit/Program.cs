// Stand-in for the battery management unit, a device that is not rebuilt here. It sits on one end
// of a pty pair and answers the serial console from a state set on its command line: device
// information, scan data, the RS485 rate, and a firmware upload received with XModem (checksum)
// whose image, padding (0x1A) stripped, is kept in the file given with --image.
// Options (--name value): port, image, address, maker, name, board, main, soft, boot, comm, date,
// barcode, spec, volts (cell voltages in mV, comma separated), temps (cell temperatures in m°C),
// current, capacity, rs485, rates (the RS485 rates it supports), boot-ms (restart time after reset).
// Test options: nak-frame N (first copy of frame N is taken as a bad checksum), break-frame N
// (the first transfer stops answering at frame N until the sender cancels), refuse-update.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;

namespace BmsUnit
{
    /// <summary>
    /// Main folds each "--name value" pair into the state dictionary, then reads the port one byte
    /// at a time, gathering printable characters until CR or LF and passing the space-split words
    /// to Answer, which replies from that dictionary; an upgrade command runs Receive on the same
    /// thread, so no console line is read until the transfer ends, is cancelled or meets more than
    /// ten one-second read timeouts in a row.
    /// </summary>
    static class Program
    {
        const string Completed = "Command completed successfully\r\n";
        const string NotPresent = "not present\r\n";
        const string Busy = "Target device is Busy\r\n";
        const byte SOH = 0x01, EOT = 0x04, ACK = 0x06, NAK = 0x15, CAN = 0x18;

        static Dictionary<string, string> state = new Dictionary<string, string>
        {
            { "address", "1" }, { "maker", "Ralnovex" }, { "name", "BMU16S" }, { "board", "BMB100D01" },
            { "main", "V1.2.0" }, { "soft", "V1.2.0" }, { "boot", "V1.0" }, { "comm", "V2.0" },
            { "date", "26-12-01" }, { "barcode", "" }, { "spec", "48V/50AH" },
            { "volts", "3300,3310,3290,3305" }, { "temps", "" }, { "current", "0" }, { "capacity", "50000" },
            { "rs485", "9600" }, { "rates", "9600,19200,115200" }, { "records", "0" }, { "boot-ms", "1000" },
            { "nak-frame", "0" }, { "break-frame", "0" }, { "refuse-update", "no" }
        };
        static SerialPort port;

        static void Main(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i += 2)
                state[args[i].TrimStart('-')] = args[i + 1];
            port = new SerialPort(state["port"], 115200);
            port.ReadTimeout = 1000;
            port.Open();
            Console.WriteLine("BMS stand-in on " + state["port"]);
            string line = string.Empty;
            while (true)
            {
                int b = Read();
                if (b == '\r' || b == '\n')
                {
                    if (line.Trim().Length > 0)
                        Answer(line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                    line = string.Empty;
                }
                else if (b >= 0x20)
                    line += (char) b;
            }
        }

        static void Answer(string[] w)
        {
            string arg = w.Length > 1 ? w[1] : string.Empty;
            switch (w[0])
            {
                case "info":
                    Send(Info() + Completed);
                    break;
                case "scan":
                    Send(Scan() + Completed);
                    break;
                case "rs485":
                    if (!state["rates"].Split(',').Contains(arg))
                    {
                        Send(NotPresent);
                        break;
                    }
                    state["rs485"] = arg;
                    Send("RS485 baudrate : " + arg + "\r\n" + Completed);
                    break;
                case "upgrade":
                    if (state["refuse-update"] == "yes")
                    {
                        Send(Busy);
                        break;
                    }
                    Send(Completed);
                    Receive();
                    break;
                case "data":
                    state["records"] = "0";
                    Send(Completed);
                    break;
                case "eeprom":
                    state["barcode"] = string.Empty;
                    Send(Completed);
                    break;
                case "barcode":
                    state["barcode"] = arg;
                    Send(Completed);
                    break;
                case "reset":
                    Send(Completed);
                    Thread.Sleep(int.Parse(state["boot-ms"]));
                    port.DiscardInBuffer();
                    break;
                default:
                    Send(NotPresent);
                    break;
            }
        }

        static string Item(string name, string value)
        {
            return name.PadRight(20) + ": " + value + "\r\n";
        }

        static string Info()
        {
            return Item("Device address", state["address"]) + Item("Manufacturer", state["maker"])
                 + Item("Device name", state["name"]) + Item("Board version", state["board"])
                 + Item("Main Soft version", state["main"]) + Item("Soft  version", state["soft"])
                 + Item("Boot  version", state["boot"]) + Item("Comm  version", state["comm"])
                 + Item("Release Date", state["date"]) + Item("Barcode", state["barcode"])
                 + Item("Specification", state["spec"]) + Item("Cell Number", Volts().Length.ToString())
                 + Item("Data Records", state["records"]) + Item("RS485 baudrate", state["rs485"]);
        }

        static int[] Volts()
        {
            return state["volts"].Split(',').Select(int.Parse).ToArray();
        }

        static int[] Temps()
        {
            string temps = state["temps"];
            return temps.Length > 0 ? temps.Split(',').Select(int.Parse).ToArray()
                                    : Enumerable.Repeat(25000, Volts().Length).ToArray();
        }

        // Scan data: 8 pack fields, 4 per cell, then sensor state and cycle count, each value followed by '#'.
        static string Scan()
        {
            int[] volts = Volts(), temps = Temps();
            int current = int.Parse(state["current"]);
            StringBuilder sb = new StringBuilder();
            sb.Append(Item("Volt", volts.Sum() + "#")).Append(Item("Curr", current + "#"));
            sb.Append(Item("Tempr", temps.Max() + "#")).Append(Item("Coulomb", state["capacity"] + "#"));
            sb.Append(Item("Basic Status", (current > 0 ? "Charge" : current < 0 ? "Dischg" : "Idle") + "#"));
            sb.Append(Item("Volt Status", "Normal#")).Append(Item("Curr Status", "Normal#")).Append(Item("Tempr Status", "Normal#"));
            for (int i = 0; i < volts.Length; i++)
                sb.Append(Item("Cell " + i, volts[i] + "# " + temps[i] + "# Normal# Normal#"));
            sb.Append(Item("Sensor", "0#")).Append(Item("Cycle", "0#"));
            return sb.ToString();
        }

        // XModem receiver: NAK to start, then each frame checked for number, complement and checksum.
        static void Receive()
        {
            int nakFrame = int.Parse(state["nak-frame"]), breakFrame = int.Parse(state["break-frame"]);
            List<byte> image = new List<byte>();
            int expected = 1, idle = 0;
            bool silent = false;
            Write(NAK);
            while (true)
            {
                int b = Read();
                if (b < 0)
                {
                    if (++idle > 10)
                        return;
                    if (expected == 1)
                        Write(NAK);
                    continue;
                }
                idle = 0;
                if (b == CAN)
                    return;
                if (b == EOT && !silent)
                {
                    Write(ACK);
                    int n = image.Count;
                    while (n > 0 && image[n - 1] == 0x1A)
                        n--;
                    File.WriteAllBytes(state["image"], image.Take(n).ToArray());
                    return;
                }
                if (b != SOH)
                    continue;
                byte[] f = new byte[131];
                for (int i = 0; i < f.Length; i++)
                {
                    int c = Read();
                    if (c < 0)
                        break;
                    f[i] = (byte) c;
                }
                if (expected == breakFrame)
                {
                    silent = true;
                    state["break-frame"] = "0";
                }
                if (silent)
                    continue;
                int sum = 0;
                for (int i = 2; i < 130; i++)
                    sum += f[i];
                bool good = f[1] == 255 - f[0] && (sum & 0xFF) == f[130];
                if (good && f[0] == (byte) (expected - 1))
                {
                    Write(ACK);     // the same frame again: its ACK was lost
                    continue;
                }
                if (expected == nakFrame)
                {
                    good = false;
                    nakFrame = 0;
                    state["nak-frame"] = "0";
                }
                if (!good || f[0] != (byte) expected)
                {
                    Write(NAK);
                    continue;
                }
                image.AddRange(f.Skip(2).Take(128));
                expected++;
                Write(ACK);
            }
        }

        static int Read()
        {
            try
            {
                return port.ReadByte();
            }
            catch (TimeoutException)
            {
                return -1;
            }
        }

        static void Write(byte b)
        {
            port.Write(new[] { b }, 0, 1);
        }

        static void Send(string text)
        {
            port.Write(text);
        }
    }
}

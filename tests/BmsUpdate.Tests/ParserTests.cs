/*
 * Feeds made-up console replies to the BatManageUnit and BatManageSystem parsers and checks the
 * fields, events, report rows and status flags they fill. It then checks the command strings and
 * notes built by BMUParameters, BMUControls and BatManageSystem, and the name, level and source
 * lookups of BatDictionary and MultiLanguage. The helpers Items, Scan and Parameters build the
 * replies. Each fact starts from new objects, except for the static history counter, which is
 * compared with its value before the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ralnovex.Battery;
using Xunit;

namespace BmsUpdate.Tests
{
    /// <summary>
    /// Console replies made up here in the shape the parsers read.
    /// </summary>
    public class ParserTests
    {
        /// <summary>
        /// Builds lines of the name padded to 20 characters, a colon, the value and the given
        /// ending; for example, Cell Number and 16 give Cell Number plus nine spaces, then ": 16"
        /// and the ending. pairs must have an even length.
        /// </summary>
        static string Items(string end, params string[] pairs)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < pairs.Length; i += 2)
                sb.Append(pairs[i].PadRight(20)).Append(": ").Append(pairs[i + 1]).Append(end);
            return sb.ToString();
        }

        /// <summary>
        /// Name and value pairs for an info reply; 16 is the only value equal to "16", which
        /// DeviceInfoErrors relies on when it swaps it for text.
        /// </summary>
        static readonly string[] Info =
        {
            "Device address", "2", "Manufacturer", "Ralnovex", "Device name", "BMU16S", "Board version", "BMB100D01",
            "Main Soft version", "V1.2.0", "Soft  version", "V1.2.1", "Barcode", "SN0042", "Cell Number", "16",
            "Max Dischg Curr", "-100000mA"
        };

        [Fact]
        public void DeviceInfoIsReadByTheUnitAndTheSystemParser()
        {
            // The unit parser reads items ending in a single CRLF and leaves an item missing from
            // the reply, here the bootloader version, as an empty string.
            DeviceInfo unit = new BatManageUnit().RegoutDeviceInfo(Items("\r\n", Info)).DeviceInfo;
            Assert.Equal(new object[] { 2, "Ralnovex", "BMU16S", "BMB100D01", "V1.2.0", "V1.2.1", "SN0042", 16, "-100000mA" },
                         new object[] { unit.ModuleAddress, unit.strModuleProducer, unit.strDeviceName, unit.strBoardVersion,
                                        unit.strMainSoftVersion, unit.strSoftVersion, unit.strBarcode, unit.nCellNumber, unit.MaxDischgCurrent });
            Assert.Equal("", unit.strBootloaderVersion);

            // The system parser expects a blank line after each item and writes a message, not an
            // empty string, for a missing item.
            DeviceInfo system = new BatManageSystem().RegoutDeviceInfo(Items("\r\n\r\n", Info)).DeviceInfo;
            Assert.Equal(new object[] { 2, "Ralnovex", "BMU16S", "V1.2.1", "SN0042", 16 },
                         new object[] { system.ModuleAddress, system.strModuleProducer, system.strDeviceName, system.strSoftVersion,
                                        system.strBarcode, system.nCellNumber });
            Assert.Equal("Device information doesn't contain the item: Boot  version.", system.strBootloaderVersion);
        }

        [Fact]
        public void DeviceInfoErrors()
        {
            string[] badCells = Info.Select(v => v == "16" ? "many" : v).ToArray();
            // A cell number that is not an integer becomes -1 in both parsers instead of throwing.
            Assert.Equal(-1, new BatManageUnit().RegoutDeviceInfo(Items("\r\n", badCells)).DeviceInfo.nCellNumber);
            Assert.Equal(-1, new BatManageSystem().RegoutDeviceInfo(Items("\r\n\r\n", badCells)).DeviceInfo.nCellNumber);
            // the system parser needs the address
            Assert.Throws<FormatException>(() => new BatManageSystem().RegoutDeviceInfo(Items("\r\n\r\n", Info.Skip(2).ToArray())));
        }

        /// <summary>
        /// Builds a finished scan reply with module values, four module states, two cells of four
        /// fields each, a sensor and a cycle count, every value ending in '#'; basic, cellState and
        /// cycle are the parts the facts vary.
        /// </summary>
        static string Scan(string basic, string cellState, int cycle)
        {
            return Items("\r\n", "Volt", "6600#", "Curr", "1500#", "Tempr", "25000#", "Coulomb", "50000#", "Basic Status", basic + "#",
                         "Volt Status", "Normal#", "Curr Status", "Normal#", "Tempr Status", "Normal#",
                         "Cell 0", "3290# 25000# " + cellState + "# Normal#", "Cell 1", "3310# 26000# Normal# Normal#",
                         "Sensor", "0#", "Cycle", cycle + "#") + "Command completed successfully\r\n";
        }

        [Fact]
        public void ScanRepliesFillModuleAndCellsRaiseEventsAndReportRows()
        {
            BatManageUnit bmu = new BatManageUnit();
            List<BatteryEventArgs> events = new List<BatteryEventArgs>();
            bmu.RaiseBatteryEvent += (s, e) => events.Add(e);

            // Cell 1 at 3310 mV is the highest and cell 0 at 3290 mV the lowest, so the high index
            // string is "1 " with a trailing space, and the High state of cell 0 sets the HV flag.
            bmu.RegoutScanResult_Default(Scan("Charge", "High", 3));
            Assert.Equal(new[] { 6600, 1500, 25000, 50000 }, new[] { bmu.moduleData.Voltage, bmu.moduleData.Current, bmu.moduleData.Temperature, bmu.moduleData.Capacity });
            Assert.Equal(new object[] { "3310", "26000", "Normal", "Normal" }, Enumerable.Range(0, 4).Select(j => bmu.cellData[1, j]));
            Assert.Equal(new[] { 3310, 3290 }, new[] { bmu.nHighCellVolt, bmu.nLowCellVolt });
            Assert.Equal("1 ", bmu.HighCellVoltIndexs);
            Assert.True(bmu.dictCellVoltStatus["HV"]);
            Assert.False(bmu.dictCellVoltStatus["Normal"]);
            // first scan: 4 module states, 2 per cell and sensor; it opens the first report period
            Assert.Equal(9, events.Count);
            Assert.Contains(events, e => e.EventSource == EventSource.CellVoltage && e.Level == 1);
            Assert.Equal(0, bmu.ReportDataTable.Rows.Count);

            // only the changed basic state and the cycle raise events; the state closes a report row
            events.Clear();
            // Only Basic Status (Charge to Idle) and the cycle count (3 to 4) differ from the
            // first scan, so exactly two events are raised, in that order.
            bmu.RegoutScanResult_Default(Scan("Idle", "High", 4));
            Assert.Equal(new[] { "电池组Idle", "循环" }, events.Select(e => e.strEventName));
            Assert.Equal("Charge", bmu.ReportDataTable.Rows[0]["状态"]);
            Assert.NotEqual(DateTime.MinValue.ToString(), bmu.ReportDataTable.Rows[0]["起始时间"]);
            // AddLastDuration closes the Idle period that is still open as a second row.
            bmu.AddLastDuration();
            Assert.Equal("Idle", bmu.ReportDataTable.Rows[1]["状态"]);

            // the B43 layout names the high state HV
            BatManageUnit b43 = new BatManageUnit().RegoutScanResult_B43(Scan("Charge", "HV", 3));
            Assert.True(b43.dictCellVoltStatus["HV"]);
            // The B43 parser makes one cellData row for each cell line, here two.
            Assert.Equal(2, b43.cellData.GetLength(0));
            // In the B43 layout "High" is not the high state, so HV stays false.
            Assert.False(new BatManageUnit().RegoutScanResult_B43(Scan("Charge", "High", 3)).dictCellVoltStatus["HV"]);
        }

        [Fact]
        public void ScanErrors()
        {
            BatManageUnit bmu = new BatManageUnit();
            // A reply without scan fields leaves moduleData null instead of throwing.
            bmu.RegoutScanResult_Default("not present\r\n");
            Assert.Null(bmu.moduleData);
            // A field without '#' values, followed by the completion line, makes the default
            // parser throw with its parse message.
            Exception e = Assert.Throws<Exception>(() => bmu.RegoutScanResult_Default("Volt : 6600\r\nCommand completed successfully\r\n"));
            Assert.Equal("获取扫描数据时，解析错误", e.Message);
            // The B43 parser also throws when the completion line is missing.
            Assert.Throws<Exception>(() => bmu.RegoutScanResult_B43("no completion marker 1# 2#"));
        }

        /// <summary>
        /// One parallel status line for unit 1: numbers, state words, a percent, a time and more
        /// states, in the order the system parser reads them.
        /// </summary>
        const string PwrsLine = "1 49000 -2000 25000 24000 26000 3280 3300 Dischg Normal Normal Normal 80% Normal 2026-12-14 10:00:00 Normal Normal Normal\r\n";

        [Fact]
        public void ParallelStatusRaisesOnlineStateAndOfflineEvents()
        {
            // MaxUnit gives two slots, so the slot for unit 2 stays null while only unit 1
            // reports.
            BatManageSystem bms = new BatManageSystem { MaxUnit = 2 };
            List<BatteryEventArgs> events = new List<BatteryEventArgs>();
            bms.RaiseBatteryEvent += (s, e) => events.Add(e);

            bms.RegoutPwrsStatus(PwrsLine);
            // A unit seen for the first time raises OnLine before its state events, and its index
            // is the 1-based number taken from the line.
            Assert.Equal(EventSource.OnLine, events[0].EventSource);
            Assert.Equal("1", events[0].ModuleIndex);
            Assert.True(bms.Bmus[0].IsOnline);
            Assert.Equal(8, events.Count);
            Assert.Contains(events, e => e.EventSource == EventSource.ModuleBasic && e.strEventName == "电池组Dischg");
            Assert.Equal("2026-12-14 10:00:00", bms.arrPwrsData[0].Time);
            Assert.Null(bms.arrPwrsData[1]);

            events.Clear();
            // The same line again changes no state, so it raises no events.
            bms.RegoutPwrsStatus(PwrsLine);
            Assert.Empty(events);

            // An empty reply takes the known unit offline with a single OffLine event.
            bms.RegoutPwrsStatus("");
            Assert.Equal(EventSource.OffLine, Assert.Single(events).EventSource);
            Assert.False(bms.Bmus[0].IsOnline);
        }

        const string HistoryLine = "0 2026-12-14 10:00:00 49000 -2000 25000 24000 26000 3280 3300 Dischg Normal Normal Normal 80% OV UV\r\n";

        [Fact]
        public void HistoryNumberListAndItem()
        {
            BatManageUnit bmu = new BatManageUnit();
            // The item index is zero-based, so index 99 gives 100 records.
            Assert.Equal(100, bmu.RegoutHistoyDataNumber("Rec Item Index : 99\r\n").nHistoryData);
            Assert.True(bmu.GetHistorySuccess);
            // Without the index line the count resets to 0 and success is false.
            bmu.RegoutHistoyDataNumber("Item Index missing");
            Assert.Equal(new object[] { 0, false }, new object[] { bmu.nHistoryData, bmu.GetHistorySuccess });
            // An error phrase fails the read even though an index is present.
            bmu.RegoutHistoyDataNumber("Rec Item Index : 5 not present");
            Assert.False(bmu.GetHistorySuccess);

            // nCurrHistoryDataNumber is static and shared by all units, so only its increase of 2
            // is checked.
            int before = BatManageUnit.nCurrHistoryDataNumber;
            bmu.RegoutHistoryData(HistoryLine + HistoryLine.Replace("0 2026", "1 2026").Replace(" OV UV", "") + "Command completed successfully");
            Assert.Equal(2, bmu.templistHistoryData.Count);
            HistoryData h = bmu.templistHistoryData[0];
            // The event words after the percent are each followed by a space, giving "OV UV "; a
            // line without them gives an empty string, and VolLow is unsigned.
            Assert.Equal(new object[] { 0, "2026-12-14 10:00:00", 49000, -2000, 3280u, "Dischg", "80%", "OV UV " },
                         new object[] { h.nIndex, h.strTime, h.Voltage, h.Current, h.VolLow, h.BaseStatus, h.Percent, h.strEvent });
            Assert.Equal("", bmu.templistHistoryData[1].strEvent);
            Assert.Equal(before + 2, BatManageUnit.nCurrHistoryDataNumber);

            // A single record: padded item lines, then one line per cell with an index, voltage,
            // temperature, two states and a percent.
            string item = Items("\r\n", "Time", "2026-12-14 10:00:00", "Index", "5", "Volt", "49000", "Curr", "-2000", "Tempr", "25000",
                                "Tlow", "24000", "Thigh", "26000", "Coulomb", "80", "Basic Status", "Dischg", "Volt Status", "Normal",
                                "Curr Status", "DOC", "Tempr Status", "Normal", "Cycle", "3", "Event1", "OV", "Event2", "UV")
                        + "0 3290 mV 25000 mC Normal V Normal 80%\r\n1 3310 mV 26000 mC High V Normal 81%\r\n";
            bmu.RegoutHistoryDataItem(item);
            // Event1 and Event2 are joined with CRLF, and each keeps the space left after its
            // colon.
            Assert.Equal(new object[] { "2026-12-14 10:00:00", 49000, -2000, 25000, "Dischg", "DOC", " OV\r\n UV" },
                         new object[] { bmu.historyData.strTime, bmu.historyData.Voltage, bmu.historyData.Current, bmu.historyData.Temperature,
                                        bmu.historyData.BaseStatus, bmu.historyData.CurrStatus, bmu.historyData.strEvent });
            CellData cell = bmu.tempHistoryDataItemContent[1];
            Assert.Equal(new object[] { 3310, 26000, "High", "Normal", "81%" },
                         new object[] { cell.Voltage, cell.Temperature, cell.strVoltageState, cell.strTemperatureState, cell.Capacity });
            Assert.True(bmu.GetHistorySuccess);

            bmu.RegoutHistoryDataItem("not present");
            Assert.False(bmu.GetHistorySuccess);
            // A reply with neither the time item nor an error phrase throws with the time parse
            // message.
            Assert.Equal("获取历史数据时间时，解析错误", Assert.Throws<Exception>(() => bmu.RegoutHistoryDataItem("no time here")).Message);

            BatManageSystem bms = new BatManageSystem();
            bms.GetHistoryDataNumberCmd("event");
            // With default settings the history kind is appended as given.
            Assert.Equal("data event", bms.strCommand);
            bms.VersionID = VersionID.PreB49;
            bms.GetHistoryDataNumberCmd("history");
            // PreB49 turns this request into "data 1".
            Assert.Equal("data 1", bms.strCommand);
            bms.MaxUnit = 2;
            bms.Parallel = true;
            bms.DeviceIndex = 1;
            bms.GetHistoryDataNumberCmd("event");
            // In parallel mode the 1-based device number, DeviceIndex plus one, goes between data
            // and the kind.
            Assert.Equal("data 2 event", bms.strCommand);
        }

        /// <summary>
        /// Builds a listing of 32 Value lines, where line i carries 2i and 2i+1, then a shut time,
        /// optionally the data save, buzzer, sleep and low-SOC blocks, and finally the completion
        /// line.
        /// </summary>
        static string Parameters(bool withSaveAndSleep)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 32; i++)
                sb.Append("Value : " + (2 * i) + " " + (2 * i + 1) + " mV\r\n");
            sb.Append("Shut time : 12.5\r\n");
            if (withSaveAndSleep)
                sb.Append("Data Save every day\r\nStart : 08:00\r\nEnd : 18:00\r\nSave Interval : 60\r\n")
                  .Append("Buzzer : OFF\r\n[Sleep ctrl]\r\nSw : ON\r\nSleep every week\r\nFrom : Mon 22:00\r\nTo : Tue 06:00\r\n")
                  .Append("Low Coulomb Percent : 20 %\r\n");
            return sb.Append("Command completed successfully\r\n").ToString();
        }

        [Fact]
        public void ParametersAreParsedIntoTheListAndCommandsBuilt()
        {
            BatManageUnit bmu = new BatManageUnit();
            // The expected strings below fix which Value line feeds each item and how its numbers
            // are scaled and shown.
            bmu.RegoutParamters(Parameters(true));
            Dictionary<ParamType, ParameterItem> items = bmu.BmuParams.DictParamItems;
            Assert.Equal("1", items[ParamType.电池组过压保护].Itemvalue);
            Assert.Equal("0", items[ParamType.电芯过压保护].Itemvalue);
            Assert.Equal("0.018", items[ParamType.充电过温保护].Itemvalue);
            Assert.Equal("50", items[ParamType.充电过流保护].Itemvalue);
            Assert.Equal("—  —", items[ParamType.充电过流二级保护].Itemvalue);
            Assert.Equal("58", items[ParamType.短路保护].Itemvalue);
            // the English names reach the same items as the Chinese ones
            Assert.Equal("12.5", items[ParamType.关机时间].Itemvalue);
            Assert.Equal("20", items[ParamType.SOCW].Itemvalue);
            Assert.Equal("socw", items[ParamType.SOCW].CmdBody);
            // The data save window reads as the period word followed by start~end, and sleep reads
            // as the period word followed by from~to.
            Assert.Equal("day  08:00~ 18:00", items[ParamType.RECORD].Itemvalue);
            Assert.Equal("60", items[ParamType.RECINV].Itemvalue);
            Assert.Equal("ON", items[ParamType.SLEEPSW].Itemvalue);
            Assert.Equal("week Mon 22:00~Tue 06:00", items[ParamType.SLEEP].Itemvalue);
            Assert.True(bmu.BmuParams.DictParamOperationResult[ParamOperationType.HasGot]);

            bmu.RegoutParameters_B43(Parameters(false));
            // The B43 parser fills arrParameterValue by position; indexes 0, 9, 18 and 34 are the
            // same items in ParamType order and give the same values as the dictionary parser.
            Assert.Equal(new[] { "1", "0", "0.018", "50", "——" }, new[] { 0, 9, 18, 34, 51 }.Select(i => bmu.arrParameterValue[i]));

            // Addr is zero-based and the command carries Addr plus one, so Addr 0 gives config 1
            // and Addr 2 gives config 3; Index 0 selects pov.
            BMUParameters param = new BMUParameters { Addr = 0, Index = 0, Setvalue = "58000" };
            param.GetCmdString(BMUParameters.ParamSetType.Setting);
            Assert.Equal("config 1 pov 58000", param.CmdString);
            param.Addr = 2;
            param.GetCmdString(BMUParameters.ParamSetType.Save);
            Assert.Equal("config 3 save", param.CmdString);
            // WriteParamValue copies Setvalue into the selected item.
            param.WriteParamValue();
            Assert.Equal("58000", param.ParamItem.Itemvalue);
            param.DictParamOperationResult[ParamOperationType.Set] = true;
            Assert.Equal("Parameter setting is successful.", param.GetSetNote(Language.EN, BMUParameters.ParamSetStep.AfterSetting));
            // In parallel mode the note starts with the unit number, Addr plus one.
            param.Parallel = true;
            Assert.Equal("电池组单元3: 正设置参数...", param.GetSetNote(Language.CHS, BMUParameters.ParamSetStep.Setting));
        }

        [Fact]
        public void ParameterErrors()
        {
            BatManageUnit bmu = new BatManageUnit();
            bmu.RegoutParamters("not present");
            Assert.Equal("", bmu.BmuParams.DictParamItems[ParamType.电池组过压保护].Itemvalue);
            // An error phrase leaves the items blank without throwing, whereas Value lines without
            // the completion line throw.
            Assert.Equal("获取设备参数时，解析错误", Assert.Throws<Exception>(() => bmu.RegoutParamters("Value : 1 2\r\n")).Message);
            // without data-save, sleep and SOC blocks those items say so
            bmu.RegoutParamters(Parameters(false));
            Assert.Equal("未能正确获取此项值", bmu.BmuParams.DictParamItems[ParamType.RECINV].Itemvalue);
            Assert.Equal("—  —", bmu.BmuParams.DictParamItems[ParamType.SOCW].Itemvalue);
            // The Set result stays false because only a read took place.
            Assert.False(bmu.BmuParams.DictParamOperationResult[ParamOperationType.Set]);
            // a version without parameters still has its notes
            BMUParameters param = new BMUParameters { VersionID = VersionID.PreB49 };
            Assert.Equal("Ready.", param.GetSetNote(Language.EN, BMUParameters.ParamSetStep.Ready));
            Assert.Equal("", param.GetSetNote(Language.EN, BMUParameters.ParamSetStep.Invalid));
        }

        [Fact]
        public void ControlsBuildCommandsNotesAndParseStatus()
        {
            // Index 1 is C_DSG, which the command names dfet; Addr 0 becomes unit 1 and true
            // becomes on.
            BMUControls ctrl = new BMUControls { Addr = 0, Index = 1, Setvalue = true };
            ctrl.GetCmdString(BMUControls.ControlSetType.Setting);
            Assert.Equal("ctrl 1 dfet on", ctrl.CmdString);
            ctrl.Index = (int) ControlType.P_POV;
            ctrl.Setvalue = false;
            ctrl.GetCmdString(BMUControls.ControlSetType.Setting);
            // Protection items use prot, and false becomes dis.
            Assert.Equal("prot 1 pov dis", ctrl.CmdString);
            Assert.Equal("dis", ctrl.SetValueString);
            ctrl.Addr = 2;
            ctrl.GetCmdString(BMUControls.ControlSetType.ProtDefault);
            Assert.Equal("prot 3 default", ctrl.CmdString);
            // The item takes the false Setvalue; with no successful Set result, the Finished note
            // reports failure, and SetStep records the step that was asked for.
            ctrl.WriteParamValue();
            Assert.False(ctrl.CtrlItem.Itemvalue);
            Assert.Equal("Battery Module failed to set control value.", ctrl.GetSetNote(Language.EN, BMUControls.ControlSetStep.Finished));
            Assert.Equal(BMUControls.ControlSetStep.Finished, ctrl.SetStep);
            // For PreB49 the value string is numeric and there are no control items.
            ctrl.VersionID = VersionID.PreB49;
            Assert.Equal("0", ctrl.SetValueString);
            Assert.Empty(ctrl.DictControlItems);

            BatManageUnit bmu = new BatManageUnit();
            // The lines are read in order into the first control items, with ON giving true and
            // OFF false.
            bmu.RegoutCtrlStatus("CONTROL STATUS\r\nCHG : ON\r\nDSG : OFF\r\nBUZ : ON\r\n");
            Assert.Equal(new[] { true, false, true }, bmu.BmuControls.DictControlItems.Values.Take(3).Select(i => i.Itemvalue));
            Assert.True(bmu.BmuControls.DictControlOperationResult[ControlOperationType.CtrlHasGotten]);
            // Each listed protection name sets its item, including names on later lines, and names
            // not listed become false.
            bmu.RegoutProtectionStatus_Default("Protection : POV PHV SC\r\nBOV\r\n");
            Dictionary<ControlType, ControlItem> items = bmu.BmuControls.DictControlItems;
            Assert.Equal(new[] { true, true, false, true, false }, new[] { ControlType.P_POV, ControlType.P_PHV, ControlType.P_PUV, ControlType.P_SC, ControlType.P_BOV }.Select(t => items[t].Itemvalue));
            // The B43 parser sets a fixed 12-slot array by position.
            bmu.RegoutProtectionStatus_B43("Protection : POV BUV\r\nSC\r\n");
            Assert.Equal(new[] { true, false, false, false, false, true, false, false, false, false, true, false }, bmu.IsProtectionItemEn_B43);

            // a refused reply changes nothing
            bmu.RegoutCtrlStatus("CHG : OFF Target device is Busy");
            Assert.True(items[ControlType.C_CHG].Itemvalue);
        }

        [Fact]
        public void SohCountsMarkAnAbnormalCell()
        {
            BatManageUnit bmu = new BatManageUnit();
            // Each SOH line carries two counts and a state; the second count of each line is kept,
            // and an Abnormal state sets IsUnNormal.
            bmu.RegoutSoh("Cell SOH               : 1 0 Normal\r\nModule SOH             : 2 3 Abnormal\r\n");
            Assert.Equal(new[] { 0, 3 }, bmu.cellSoh.SohCount.Take(2));
            Assert.True(bmu.cellSoh.IsUnNormal);
            bmu.RegoutSoh("Cell SOH               : 1 0 Normal\r\n");
            Assert.False(bmu.cellSoh.IsUnNormal);
            int[] kept = bmu.cellSoh.SohCount;
            // A reply without SOH lines keeps the previous array instance.
            bmu.RegoutSoh("nothing");
            Assert.Same(kept, bmu.cellSoh.SohCount);
        }

        [Fact]
        public void DictionariesAndLanguages()
        {
            Assert.Equal("充电", BatDictionary.GetChsName("Charge"));
            // An unknown English name comes back unchanged.
            Assert.Equal("Weird", BatDictionary.GetChsName("Weird"));
            Assert.Equal("容量正常", BatDictionary.GetChsSocState("Full"));
            Assert.Equal("过温保护", BatDictionary.GetChsTemprName("OT"));
            // Known words get levels 0 to 2 and an unknown word gets -1; the word Unknown itself
            // counts as 2.
            Assert.Equal(new[] { 2, 1, 0, 2, -1 }, new[] { "OV", "DOCAlm", "Idle", "Unknown", "Weird" }.Select(BatDictionary.GetEventLevel));
            Assert.Equal(EventSource.ModuleTemperature, BatDictionary.GetMdlEventSource(4));
            // A module index without a source gives UnKnown.
            Assert.Equal(EventSource.UnKnown, BatDictionary.GetMdlEventSource(9));
            Assert.Equal("temperature sensor", BatDictionary.GetEventSensor("32"));
            Assert.Equal("未知", BatDictionary.GetEventChsSource(7));

            Assert.Equal("Ready.", MultiLanguage.GetName(Language.EN, "ready"));
            Assert.Equal("就绪.", MultiLanguage.GetName(Language.CHS, "ready"));
            Assert.Equal("欠温保护", MultiLanguage.GetTemprName(Language.CHS, "UT"));
            // The English table has no Unknown entry, so the lookup throws instead of falling
            // back.
            Assert.Throws<KeyNotFoundException>(() => MultiLanguage.GetTemprName(Language.EN, "Unknown"));
        }
    }
}

/*
 * Parses text replies from a battery management unit's console into this object's state: device
 * info, SOH counters, periodic scan readings, stored history records, parameter values, protection
 * flags and control switches. Each Regout method takes one reply string, fills fields here or in
 * the shared BMUParameters and BMUControls objects, and returns this so calls can be chained. The
 * scan parsers keep the previous module, cell, sensor and cycle values in the pre* fields and
 * raise RaiseBatteryEvent for each value that changed. The default scan parser also integrates
 * current into SOC and appends a row to ReportDataTable each time the basic state changes;
 * AddLastDuration closes the last open period. Most parsers return early on the console's error
 * texts, throw on replies their patterns cannot find, and map numbers to parameters purely by
 * their position in the reply.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Data;
using System.Linq;

namespace Ralnovex.Battery
{
    public class BatManageUnit
    {
        /// <summary>
        /// Upper bound on cells that preCellStatus and SohCount can hold; a reply with more cells
        /// or more SOH lines than this indexes past those arrays and throws.
        /// </summary>
        const int MaxCellNumber = 80;
        /// <summary>
        /// IsReceiveInvalidStr treats a reply holding any of these four texts as an error reply
        /// rather than data.
        /// </summary>
        const string strError1 = "target power was removed or poweroff";
        const string strError2 = "not present";
        const string strError3 = "Target device is Busy";
        const string strError4 = "not target device";

        /// <summary>
        /// Static, so the count is shared by every instance; only RegoutHistoryData adds to it and
        /// nothing in this class resets it.
        /// </summary>
        public static int nCurrHistoryDataNumber = 0;
        /// <summary>
        /// Set to the basic state whenever a report period starts; nothing in this class reads it
        /// back.
        /// </summary>
        private string _lastState;
        /// <summary>
        /// One row per finished basic-state period, built by the default scan parser and
        /// AddLastDuration with the columns created in InitilizeReportDtataTable.
        /// </summary>
        private DataTable m_reportDataTable = new DataTable();
        public DataTable ReportDataTable
        {
            get { return m_reportDataTable; }
            set { m_reportDataTable = value; }
        }

        /// <summary>
        /// Starts at -1 until a device index is assigned; the setter also passes the value to the
        /// parameter and control objects as their address.
        /// </summary>
        private int _nDeviceIndex = -1;
        private VersionID _version;
        private bool _isOnline;

        /// <summary>
        /// Public field, not a property, so writing it notifies nothing.
        /// </summary>
        public ConnectState ConnectState = ConnectState.ConsoleDisconnected;
        public DeviceInfo _deviceInfo = new DeviceInfo();
        BMUParameters _bmuParams = new BMUParameters();
        BMUControls _bmuControls = new BMUControls();
        //各标签组状态改变时产生事件
        string[] ModuleStatus = new string[4];
        /// <summary>
        /// Previous scan's four module states, compared index by index with ModuleStatus; null
        /// entries (before the first scan or after ResetPreStatus) count as a change.
        /// </summary>
        string[] preModuleStatus = new string[4];

        /// <summary>
        /// Lets the first default scan restart the integration clock, so the time between
        /// construction and the first scan is not counted into SOC.
        /// </summary>
        bool bHasGotPreTime = false;

        /// <summary>
        /// Time of the previous default scan; SOC is integrated over the gap between it and the
        /// current scan.
        /// </summary>
        DateTime preDateTime = DateTime.Now;
        /// <summary>
        /// Declared but not read or written in this class.
        /// </summary>
        private DateTime StateDateTime;
        /// <summary>
        /// Start of the open report period; stays at DateTime.MinValue until the first basic-state
        /// change is seen.
        /// </summary>
        private DateTime preStateStartTime = DateTime.MinValue;
        public bool bGroupSet = false;
        /// <summary>
        /// Row per cell; column 0 holds the last voltage state and column 1 the last temperature
        /// state, so a cell event fires only when its state text changes.
        /// </summary>
        string[,] preCellStatus = new string[MaxCellNumber, 2];
        /// <summary>
        /// Index 0 is the sensor status and index 1 the cycle count, both taken from the last two
        /// tokens of a scan.
        /// </summary>
        public string[] OtherStatus = new string[2];
        string[] preOtherStauts = new string[2];

        /// <summary>
        /// Summary flags for the UI, recomputed after every scan; the keys are fixed by
        /// InitialCellStatus and the scan parsers only overwrite their values.
        /// </summary>
        public Dictionary<string, bool> dictCellVoltStatus = new Dictionary<string, bool>(6);
        public Dictionary<string, bool> dictCellTemprStatus = new Dictionary<string, bool>(5);
        public ModuleData moduleData; //电池组状态 

        /// <summary>
        /// 保存每节电池的相关信息（电压，温度）
        /// </summary> 
        public object[,] cellData;

        /// <summary>
        /// Highest and lowest cell voltage of the last scan, as the integers parsed from the reply.
        /// </summary>
        public int nHighCellVolt;   //电芯电压最大值 
        public int nLowCellVolt;    //电芯电压最小值 
        /// <summary>
        /// Space-separated indexes of every cell at the high or low voltage, with a trailing space;
        /// only the default scan parser fills them.
        /// </summary>
        public string HighCellVoltIndexs;
        public string LowCellVoltIndexs;

        //定义cell状态SOH最大计数结构体（CELL SOH）
        public CellSoh cellSoh = new CellSoh();
        //保存历史数据
        public HistoryData historyData = new HistoryData();
        /// <summary>
        /// Per-cell rows of the last single history entry, replaced as a new array on each
        /// RegoutHistoryDataItem call.
        /// </summary>
        public CellData[] tempHistoryDataItemContent;

        /// <summary>
        /// Records from the latest history page only; RegoutHistoryData clears it before parsing.
        /// </summary>
        public List<HistoryData> templistHistoryData = new List<HistoryData>();
        /// <summary>
        /// Number of stored history entries, derived as the reported last index plus one; set to 0
        /// when no index line is found.
        /// </summary>
        public int nHistoryData;
        public string strHistoryDataType;
        /// <summary>
        /// Result flags of the last history call; an error reply clears both, and a found index
        /// line sets both to true.
        /// </summary>
        public bool GetHistorySuccess = false;
        public bool IndexOutRange = false;

        //连接状态下MCU信息
        public VersionID VersionID
        {
            get { return _version; }
            // Keeps the version in step with the control and parameter objects, which read their
            // own copies.
            set
            {
                _version = value;
                _bmuControls.VersionID = value;
                _bmuParams.VersionID = value;
            }
        }

        public BMUControls BmuControls
        {
            get { return _bmuControls; }
        }

        public BMUParameters BmuParams
        {
            get { return _bmuParams; }
        }

        /// <summary>
        /// Parameter values for the B43 layout: positions 0 to 45 come from the reply and 46 to 51
        /// are set to a placeholder.
        /// </summary>
        public string[] arrParameterValue = new string[52];
        /// <summary>
        /// One flag per name in RegoutProtectionStatus_B43's list, in the same order.
        /// </summary>
        public bool[] IsProtectionItemEn_B43 = new bool[12];

        public DeviceInfo DeviceInfo
        {
            get { return _deviceInfo; }
            set { _deviceInfo = value; }
        }
        public int DeviceIndex
        {
            get { return _nDeviceIndex; }
            // The same index doubles as the address of the parameter and control objects, so
            // changing it readdresses both.
            set
            {
                _nDeviceIndex = value;
                _bmuParams.Addr = value;
                _bmuControls.Addr = value;
            }
        }
        public bool IsOnline
        {
            get { return _isOnline; }
            // Only the parameter object gets the online flag; the control object is not updated
            // here.
            set
            {
                _isOnline = value;
                _bmuParams.IsOnline = _isOnline;
            }
        }

          
        /// <summary>
        /// Clear removes rows only; the six columns are added once from the constructor, and adding
        /// them again to the same table would throw because column names must be unique.
        /// </summary>
        void InitilizeReportDtataTable()
        {
            m_reportDataTable.Clear();
            m_reportDataTable.Columns.Add("序号");
            m_reportDataTable.Columns.Add("状态");
            m_reportDataTable.Columns.Add("起始时间");
            m_reportDataTable.Columns.Add("结束时间");
            m_reportDataTable.Columns.Add("持续时间");
            m_reportDataTable.Columns.Add("容量");
        }

        /// <summary>
        /// Forgets all previous states, so the next scan raises an event for every module, cell and
        /// sensor state; no cycle event follows because that needs a previous cycle value.
        /// </summary>
        public void ResetPreStatus()
        {
            preModuleStatus = new string[5];
            preCellStatus = new string[MaxCellNumber, 2];
            preOtherStauts = new string[2];  
        }

        /// <summary>
        /// 记录当前状态的最后一段持续时间
        /// </summary>
        public void AddLastDuration()
        {
            // One timestamp is used for both the end of this period and the start of the next, so
            // consecutive rows join without a gap.
            DateTime current = DateTime.Now;
            DataRow row = m_reportDataTable.NewRow();
            // Rows.Count is read before the add, so row numbers start at 0; the state column is
            // null if no scan has run yet.
            row["序号"] = m_reportDataTable.Rows.Count;
            row["状态"] = ModuleStatus[0];
            row["起始时间"] = preStateStartTime;
            row["结束时间"] = current;
            // Duration is in seconds. With preStateStartTime still at DateTime.MinValue (no scan
            // seen yet), it spans from year 1.
            row["持续时间"] = DateTime.Now.Subtract(preStateStartTime).TotalSeconds;
            row["容量"] = SOC;
            m_reportDataTable.Rows.Add(row);
            preStateStartTime = current;
            _lastState = ModuleStatus[0];
        }

        /// <summary>
        /// Starts at 0 and only changes through the default scan's integration or an outside
        /// setter.
        /// </summary>
        public double SOC
        { get; set; }

        public BatManageUnit()
        {
            InitialCellStatus();
            InitilizeReportDtataTable();
        }

     
        /// <summary>
        /// Uses string.Contains, which is ordinal and case-sensitive; a null reply throws
        /// NullReferenceException.
        /// </summary>
        internal bool IsReceiveInvalidStr(string strInfo)
        {
            if (strInfo.Contains(strError1)
                || strInfo.Contains(strError2)
                || strInfo.Contains(strError3)
                || strInfo.Contains(strError4))
                return true;
            else return false;
        }

        //电芯电压、温度属性
        private void InitialCellStatus()
        {
            // Clearing first lets this run again without duplicate-key exceptions; all flags start
            // false until a scan sets them.
            dictCellVoltStatus.Clear();
            dictCellVoltStatus.Add("Normal", false);
            dictCellVoltStatus.Add("OV", false);
            dictCellVoltStatus.Add("HV", false);
            dictCellVoltStatus.Add("UV", false);
            dictCellVoltStatus.Add("LV", false);
            dictCellVoltStatus.Add("Sleep", false);

            dictCellTemprStatus.Clear();
            dictCellTemprStatus.Add("Normal", false);
            dictCellTemprStatus.Add("OT", false);
            dictCellTemprStatus.Add("HT", false);
            dictCellTemprStatus.Add("LT", false);
            dictCellTemprStatus.Add("UT", false);
        }

        private void InitialParameters()
        {
                      
        }

        #region 控件状态变化事件
        /// <summary>
        /// Raised for module state, cell voltage, cell temperature, sensor and cycle changes found
        /// by the scan parsers.
        /// </summary>
        public event EventHandler<BatteryEventArgs> RaiseBatteryEvent; 
        protected virtual void OnRaiseBatteryEvent(BatteryEventArgs e)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // subscriber list even if a handler is removed in between.
            EventHandler<BatteryEventArgs> raiseEvent = RaiseBatteryEvent;
            if (raiseEvent != null)
            {
                raiseEvent(this, e);
            }
        }
        #endregion


        #region 解析返回的信息
        /// <summary>
        ///  解析Console返回的设备信息(info)命令解析
        /// </summary> 
        /// <param name="strInfo">命令返回的字符串</param>
        /// <returns></returns>
        public BatManageUnit RegoutDeviceInfo(string strInfo)
        {
            //Device Address 
            Regex regDeviceAddress = new Regex(@"(?<=(Device address\s +:\s))[-0-9]+");
            // Each label pattern needs whitespace plus at least one space, a colon and one
            // whitespace before the value; with no match Value is empty, so integer fields become
            // -1 through TryGetInt and text fields become empty.
            DeviceInfo.ModuleAddress = TryGetInt(regDeviceAddress.Match(strInfo).Value);

            //strModuleProducer 
            Regex regManufacturer = new Regex(@"(?<=(Manufacturer\s +:\s))[a-zA-Z+]+");
            DeviceInfo.strModuleProducer = regManufacturer.Match(strInfo).Value.Trim();

            //strDeviceName 
            Regex regDeviceName = new Regex(@"(?<=(Device name\s +:\s))[.a-zA-Z+0-9_]+");
            DeviceInfo.strDeviceName = regDeviceName.Match(strInfo).Value.Trim();

            //strBoardVersion 
            Regex regBoardVersion = new Regex(@"(?<=(Board version\s +:\s))[a-zA-Z+_0-9.]+");
            DeviceInfo.strBoardVersion = regBoardVersion.Match(strInfo).Value.Trim();

            //strMainSoftVersion 
            Regex regMainSoftVersion = new Regex(@"(?<=(Main Soft version\s +:\s))[a-zA-Z+_0-9.-]+");
            DeviceInfo.strMainSoftVersion = regMainSoftVersion.Match(strInfo).Value.Trim();

            //strSoftVersion 
            Regex regSoftVersion = new Regex(@"(?<=(Soft  version\s +:\s))[a-zA-Z+_0-9.]+");
            DeviceInfo.strSoftVersion = regSoftVersion.Match(strInfo).Value.Trim();

            //strBootloaderVersion 
            Regex regBootloaderVersion = new Regex(@"(?<=(Boot  version\s +:\s))[a-zA-Z+_0-9.]+");
            DeviceInfo.strBootloaderVersion = regBootloaderVersion.Match(strInfo).Value.Trim();

            //strCommVersion 
            Regex regCommVersion = new Regex(@"(?<=(Comm  version\s +:\s))[a-zA-Z+_0-9.]+");
            DeviceInfo.strCommVersion = regCommVersion.Match(strInfo).Value.Trim();

            //strReleaseDate 
            Regex regReleaseDate = new Regex(@"(?<=(Release Date\s +:\s))[-a-zA-Z+_0-9.]+");
            DeviceInfo.strReleaseDate = regReleaseDate.Match(strInfo).Value.Trim();

            //strBarcode 
            Regex regBarcode = new Regex(@"(?<=(Barcode\s +:\s))[a-zA-Z+_0-9.]+");
            DeviceInfo.strBarcode = regBarcode.Match(strInfo).Value.Trim();

            //strSpecification 
            Regex regSpecification = new Regex(@"(?<=(Specification\s +:\s))[a-zA-Z+_0-9./]+");
            DeviceInfo.strSpecification = regSpecification.Match(strInfo).Value.Trim();

            //CellNumber 
            Regex regCellNumber = new Regex(@"(?<=(Cell Number\s +:\s))[a-zA-Z+_0-9./]+");
            // The pattern accepts letters and slashes too, so any value that is not a plain
            // integer is stored as -1.
            DeviceInfo.nCellNumber = TryGetInt(regCellNumber.Match(strInfo).Value.Trim());

            //放电电流
            Regex regMaxDischgCurrent = new Regex(@"(?<=(Max Dischg Curr\s +:\s))[-a-zA-Z+_0-9./]+");
            DeviceInfo.MaxDischgCurrent = regMaxDischgCurrent.Match(strInfo).Value.Trim();
            Regex regMaxChgCurrent = new Regex(@"(?<=(Max Charge Curr\s +:\s))[-a-zA-Z+_0-9./]+");
            DeviceInfo.MaxChgCurrent = regMaxChgCurrent.Match(strInfo).Value.Trim();

            // All fields are written on every call, so a label missing from the reply clears an
            // earlier value rather than keeping it.
            return this;
        }

        /// <summary>
        /// 转换为整型数 
        /// </summary>
        /// <param name="strInfo"></param>
        /// <returns></returns>
        private int TryGetInt(string strInfo)
        {
            // A failed parse, or a missing value, gives -1.
            int nRtn = -1;
            // TryParse writes 0 to its out argument on failure, so the -1 must be assigned again
            // after it.
            if (!Int32.TryParse(strInfo, out nRtn))
                nRtn = -1;
            return nRtn;
        }

        /// <summary>
        ///解析 SOH信息
        ///Cell Difference SOH    : 0 2 3 4
        ///Cell SOH               : 0 0 0 Normal
        ///Cell Impedance SOH     : 0 3 3 3
        ///Cell Temperature SOH   : 0 0 0 0
        ///Module SOH             : 0 3 3 3 Abnormal
        /// </summary> 
        /// <param name="strInfo">命令返回的字符串</param>
        /// <returns></returns>
        public BatManageUnit RegoutSoh(string strInfo)
        {
            // A match is two whitespace-separated numbers followed by a word; since \s also
            // matches line breaks, a match can end on the next line's label.
            Regex regSOHall = new Regex(@"([0-9]+[\s]+){2}[a-zA-Z]+");
            if (regSOHall.Match(strInfo).Success)
            {
                // A new array is made only when at least one match exists; otherwise the previous
                // counts and IsUnNormal stay as they were.
                cellSoh.SohCount = new int[MaxCellNumber];
                MatchCollection mc = regSOHall.Matches(strInfo);
                Regex regSOHsingle = new Regex(@"[0-9a-zA-Z]+");
                // One count per match in reply order; more matches than MaxCellNumber would index
                // past the array.
                for (int i = 0; i < mc.Count; i++)
                {
                    MatchCollection mcs = regSOHsingle.Matches(mc[i].Value);
                    // Tokens are number, number, word, so index 1 is the second number; for "0 3 3
                    // 3 Abnormal" the match is "3 3 Abnormal" and the count stored is 3.
                    cellSoh.SohCount[i] = int.Parse(mcs[1].Value);
                }
                // Unused slots stay 0, so the flag is true only if some parsed count is nonzero.
                cellSoh.IsUnNormal = cellSoh.SohCount.Any(i => i != 0);
            }
            return this;
        }   

        /// <summary>
        ///扫描返回数据分析
        ///Console->
        /// </summary>
        /// <param name="strInfo">命令返回的字符串</param>
        /// <returns></returns>
        public BatManageUnit RegoutScanResult_Default(string strInfo)
        {
            // An error reply leaves every scan field, the pre* states and SOC unchanged.
            if (IsReceiveInvalidStr(strInfo))
            {
                return this;
            }

            // Everything from the second character of the completion text onward is dropped; if
            // the text is missing, IndexOf gives -1, the substring is empty and the check below
            // throws.
            int nPosition = strInfo.IndexOf("Command completed successfully");
            strInfo = strInfo.Substring(0, nPosition + 1);
            // Each value is a run of letters, digits or hyphens directly before a "#"; the "#"
            // itself is not part of the value.
            Regex reg = new Regex(@"[a-zA-Z0-9-]{1,}(?=#)");
            //分析得到的数据 
            if (!reg.Match(strInfo).Success)
            {
                throw new Exception("获取扫描数据时，解析错误");
            }

            // Runs only once per instance, so later scans integrate from the previous scan's time
            // set at the end of this method.
            if (!bHasGotPreTime)
            {
                preDateTime = DateTime.Now;
                bHasGotPreTime = true;
            }

            // Values are used by position: 0 to 7 are module fields, then four per cell, and the
            // last two are sensor status and cycle count.
            MatchCollection mch = reg.Matches(strInfo);

            string[] strScanInfo = new string[mch.Count];

            int nMatchLength = mch.Count;
            for (int i = 0; i < nMatchLength; i++)
            {
                strScanInfo[i] = mch[i].Value;
            }

            // A new object each scan, so callers holding the old one keep the previous readings;
            // Convert.ToInt32 throws if a numeric position holds text.
            moduleData = new ModuleData();
            moduleData.Voltage = Convert.ToInt32(strScanInfo[0]);
            moduleData.Current = Convert.ToInt32(strScanInfo[1]);
            // Current over 1000, rounded to three places, times the hours since the last scan;
            // current 2500 over 0.5 h adds 2.5 × 0.5 = 1.25, and a negative current lowers SOC.
            SOC = SOC + Math.Round(moduleData.Current / 1000.00, 3) * (DateTime.Now.Subtract(preDateTime).TotalHours);
            moduleData.Temperature = Convert.ToInt32(strScanInfo[2]);
            moduleData.Capacity = Convert.ToInt32(strScanInfo[3]);
            moduleData.strBasicState = strScanInfo[4];
            ModuleStatus[0] = moduleData.strBasicState;
            moduleData.strVoltageState = strScanInfo[5];
            ModuleStatus[1] = moduleData.strVoltageState;
            moduleData.strCurrentState = strScanInfo[6];
            ModuleStatus[2] = moduleData.strCurrentState;
            moduleData.strTemperatureState = strScanInfo[7];
            ModuleStatus[3] = moduleData.strTemperatureState;


            // The four module states are basic, voltage, current and temperature, each compared
            // with its previous value.
            for (int i = 0; i < 4; i++)
            {
                string strDescription = string.Empty;
                if (ModuleStatus[i] != preModuleStatus[i])
                {
                    // Only a change of the basic state closes the open report period; the other
                    // three only raise events.
                    if (0 == i)
                    {
                        DateTime current = DateTime.Now;
                        DataRow row = m_reportDataTable.NewRow();
                        row["序号"] = m_reportDataTable.Rows.Count;
                        row["状态"] = preModuleStatus[i];
                        row["起始时间"] = preStateStartTime;
                        row["结束时间"] = current;
                        row["持续时间"] = DateTime.Now.Subtract(preStateStartTime).TotalSeconds;
                        row["容量"] = SOC;
                        // The first scan has no state to close; it only starts the first period.
                        if (preModuleStatus[i] != null)
                            m_reportDataTable.Rows.Add(row);
                        // The new period starts at this scan even on the first change, when no row
                        // was added.
                        preStateStartTime = current;
                        _lastState = ModuleStatus[0];

                    }

                    // Event level comes from the new state text and the source from the group
                    // index, with the group's text label in the second description.
                    int nLevel = BatDictionary.GetEventLevel(ModuleStatus[i]);
                    EventSource eventSource = BatDictionary.GetMdlEventSource(i);
                    strDescription = "电池组" + ModuleStatus[i];
                    string strEngDescription = BatDictionary.GetEventChsSource(i) + ModuleStatus[i];
                    OnRaiseBatteryEvent(new BatteryEventArgs(nLevel, eventSource, "-1", strDescription, strEngDescription));
                }
            }

            // Copied after the comparison so the next scan compares against this one; copying
            // keeps preModuleStatus a separate array.
            ModuleStatus.CopyTo(preModuleStatus, 0);

            // Eight module values come first and two status values last; 42 tokens give (42 - 10)
            // / 4 = 8 cells, and integer division drops any extra tokens.
            int nCellNumber = (nMatchLength - 10) / 4;
            // With fewer than 14 tokens there are no cells, and the Max and Min calls below throw
            // InvalidOperationException on the empty array.
            cellData = new object[nCellNumber, 4];
            int[] nCellVoltArray = new int[nCellNumber];
            for (int i = 0; i < nCellNumber; i++)
            {
                //电压
                cellData[i, 0] = strScanInfo[8 + i * 4];
                nCellVoltArray[i] = Convert.ToInt32(strScanInfo[8 + i * 4]);
                cellData[i, 1] = strScanInfo[9 + i * 4];
                //电压状态
                cellData[i, 2] = strScanInfo[10 + i * 4];
                // On the first scan every stored state is null, so each cell raises one voltage
                // event.
                if ((string)cellData[i, 2] != preCellStatus[i, 0])
                {
                    string strDescription = "电芯" + cellData[i,2];
                    string strEngDescription = "电芯" + i.ToString() + "电压处于" + (string)cellData[i, 2]+"状态";
                    OnRaiseBatteryEvent(new BatteryEventArgs(BatDictionary.GetEventLevel((string)cellData[i, 2]), EventSource.CellVoltage, "-1", strDescription, strEngDescription));
                }
                // Stored even when unchanged, so the next scan compares with this scan's value.
                preCellStatus[i, 0] = (string)cellData[i, 2];
                //温度状态
                cellData[i, 3] = strScanInfo[11 + i * 4];
                if ((string)cellData[i, 3] != preCellStatus[i, 1])
                {
                    string strDescription = "电芯" + cellData[i, 3];
                    string strEngDescription = "电芯" + i.ToString() + "温度处于" + (string)cellData[i, 3]+"状态";
                    OnRaiseBatteryEvent(new BatteryEventArgs(BatDictionary.GetEventLevel((string)cellData[i, 3]), EventSource.CellTemperature, "-1", strDescription, strEngDescription));
                }
                preCellStatus[i, 1] = (string)cellData[i, 3];
            }


            //电芯电压最大值及最小值，用于信息显示。同时保存相应索引
            nHighCellVolt = nCellVoltArray.Max();
            nLowCellVolt = nCellVoltArray.Min();
            // Ties list every index; voltages 3300, 3310, 3300 give high "1 " and low "0 2 ".
            HighCellVoltIndexs = ""; LowCellVoltIndexs = "";
            for (int i = 0; i < nCellVoltArray.Count(); i++)
            {
                if (nCellVoltArray[i] == nHighCellVolt)
                    HighCellVoltIndexs = HighCellVoltIndexs + i.ToString() + " ";
                if (nCellVoltArray[i] == nLowCellVolt)
                    LowCellVoltIndexs = LowCellVoltIndexs + i.ToString() + " ";
            }

            // Sensor status and cycle count are the last two tokens whatever the cell count.
            OtherStatus[0] = strScanInfo[nMatchLength - 2];
            OtherStatus[1] = strScanInfo[nMatchLength - 1];

            if (OtherStatus[0] != preOtherStauts[0])
            {
                string strDescription = BatDictionary.GetEventSensor(OtherStatus[0]);
                // A sensor status of "0" gives level 0; any other value gives level 2.
                int nLvel = OtherStatus[0] == "0" ? 0 : 2;
                OnRaiseBatteryEvent(new BatteryEventArgs(nLvel, EventSource.Sensor, "-1", strDescription, strDescription));
            }

            // Any change of the cycle text is checked, but an event needs a non-negative value and
            // an earlier value, so the first scan only records the count.
            if (OtherStatus[1] != preOtherStauts[1])
            {
                // Convert.ToInt32 throws on non-numeric cycle text. The first scan has no previous
                // value and raises no cycle event.
                if (Convert.ToInt32(OtherStatus[1]) >= 0 && !string.IsNullOrEmpty(preOtherStauts[1]))
                {
                    OnRaiseBatteryEvent(new BatteryEventArgs(0, EventSource.CycleAdded, "-1", "循环", "完成第" + OtherStatus[1] + "循环"));
                }
            }

            // Copied after both checks so the next scan compares with this scan.
            OtherStatus.CopyTo(preOtherStauts, 0);


            #region 电压及温度各项状态(用于控件显示控制)
            string[] cellVoltStatus = new string[nCellNumber];
            string[] cellTemprStatus = new string[nCellNumber];
            for (int i = 0; i < nCellNumber; i++)
            {
                cellVoltStatus[i] = (string)cellData[i, 2];
                cellTemprStatus[i] = (string)cellData[i, 3];
            }

            // All is true for an empty cell list, so "Normal" is set when there are no cells.
            dictCellVoltStatus["Normal"] = cellVoltStatus.All(strElement => strElement == "Normal");
            dictCellVoltStatus["OV"] = cellVoltStatus.Any(strElement => strElement == "OV");
            // This parser flags high and low cells by the texts "High" and "Low"; the B43 parser
            // looks for "HV" and "LV" instead.
            dictCellVoltStatus["HV"] = cellVoltStatus.Any(strElement => strElement == "High");
            dictCellVoltStatus["LV"] = cellVoltStatus.Any(strElement => strElement == "Low");
            dictCellVoltStatus["UV"] = cellVoltStatus.Any(strElement => strElement == "UV");
            dictCellVoltStatus["Sleep"] = cellVoltStatus.Any(strElement => strElement == "Sleep");

            dictCellTemprStatus["Normal"] = cellTemprStatus.All(strElement => strElement == "Normal");
            dictCellTemprStatus["OT"] = cellTemprStatus.Any(strElement => strElement == "OT");
            dictCellTemprStatus["HT"] = cellTemprStatus.Any(strElement => strElement == "High");
            dictCellTemprStatus["LT"] = cellTemprStatus.Any(strElement => strElement == "Low");
            dictCellTemprStatus["UT"] = cellTemprStatus.Any(strElement => strElement == "UT");
            #endregion

            // Marks the end of this integration interval for the next scan.
            preDateTime = DateTime.Now;
            return this;


        }

        /// <summary>
        /// 返回扫描数据结果，并做分析
        /// </summary>
        /// <param name="strInfo"></param>
        /// <returns></returns>
        public BatManageUnit RegoutScanResult_B43(string strInfo)
        {
            // Same token layout as the default scan, but this parser does not touch SOC, the
            // report table, the integration clock or the high/low index strings.
            if (IsReceiveInvalidStr(strInfo))
            {
                return this;
            }

            // If the completion text is missing, the substring is empty and the pattern check
            // below throws.
            int nPosition = strInfo.IndexOf("Command completed successfully");
            strInfo = strInfo.Substring(0, nPosition + 1);
            Regex reg = new Regex(@"[a-zA-Z0-9-]{1,}(?=#)");
            //分析得到的数据 
            if (!reg.Match(strInfo).Success)
            {
                throw new Exception("获取扫描数据时，解析错误");
            }

            MatchCollection mch = reg.Matches(strInfo);

            string[] strScanInfo = new string[mch.Count];

            int nMatchLength = mch.Count;
            for (int i = 0; i < nMatchLength; i++)
            {
                strScanInfo[i] = mch[i].Value;
            }

            // Module values fill ModuleStatus in the same order as the default scan, so both
            // parsers share the same previous-state arrays.
            moduleData = new ModuleData();
            moduleData.Voltage = Convert.ToInt32(strScanInfo[0]);
            moduleData.Current = Convert.ToInt32(strScanInfo[1]);
            moduleData.Temperature = Convert.ToInt32(strScanInfo[2]);
            moduleData.Capacity = Convert.ToInt32(strScanInfo[3]);
            moduleData.strBasicState = strScanInfo[4];
            ModuleStatus[0] = moduleData.strBasicState;
            moduleData.strVoltageState = strScanInfo[5];
            ModuleStatus[1] = moduleData.strVoltageState;
            moduleData.strCurrentState = strScanInfo[6];
            ModuleStatus[2] = moduleData.strCurrentState;
            moduleData.strTemperatureState = strScanInfo[7];
            ModuleStatus[3] = moduleData.strTemperatureState;


            #region 标签组各项状态事件
            // Events only; a basic-state change here adds no report row and does not move
            // preStateStartTime.
            for (int i = 0; i < 4; i++)
            {
                string strDescription = string.Empty;
                if (ModuleStatus[i] != preModuleStatus[i])
                {
                    int nLevel = BatDictionary.GetEventLevel(ModuleStatus[i]);
                    EventSource eventSource = BatDictionary.GetMdlEventSource(i);
                    strDescription = "电池组" + ModuleStatus[i];
                    string strEngDescription = BatDictionary.GetEventChsSource(i) + ModuleStatus[i];
                    OnRaiseBatteryEvent(new BatteryEventArgs(nLevel, eventSource, "-1", strDescription, strEngDescription));
                }
            }

            ModuleStatus.CopyTo(preModuleStatus, 0);
            #endregion


            #region 电芯状态及事件
            // Same count rule as the default scan: 42 tokens give 8 cells; no cells makes the Max
            // call below throw.
            int nCellNumber = (nMatchLength - 10) / 4;

            cellData = new object[nCellNumber, 4];
            int[] nCellVoltArray = new int[nCellNumber];
            for (int i = 0; i < nCellNumber; i++)
            {
                //电压
                cellData[i, 0] = strScanInfo[8 + i * 4];
                nCellVoltArray[i] = Convert.ToInt32(strScanInfo[8 + i * 4]);
                cellData[i, 1] = strScanInfo[9 + i * 4];
                //电压状态
                cellData[i, 2] = strScanInfo[10 + i * 4];
                if ((string)cellData[i, 2] != preCellStatus[i, 0])
                {
                    string strDescription = "电芯" + cellData[i, 2];
                    string strEngDescription = "电芯" + i.ToString() + "电压处于" + (string)cellData[i, 2]+"状态";
                    OnRaiseBatteryEvent(new BatteryEventArgs(BatDictionary.GetEventLevel((string)cellData[i, 2]), EventSource.CellVoltage, "-1", strDescription, strEngDescription));
                }
                preCellStatus[i, 0] = (string)cellData[i, 2];
                //温度状态
                cellData[i, 3] = strScanInfo[11 + i * 4];
                if ((string)cellData[i, 3] != preCellStatus[i, 1])
                {
                    string strDescription = "电芯" + cellData[i, 3];
                    string strEngDescription = "电芯" + i.ToString() + "温度处于" + (string)cellData[i, 3]+"状态";
                    OnRaiseBatteryEvent(new BatteryEventArgs(BatDictionary.GetEventLevel((string)cellData[i, 3]), EventSource.CellTemperature, "-1", strDescription, strEngDescription));
                }
                preCellStatus[i, 1] = (string)cellData[i, 3];
            }
            #endregion


            // Only the extreme values are kept; HighCellVoltIndexs and LowCellVoltIndexs keep
            // whatever the default parser last wrote.
            nHighCellVolt = nCellVoltArray.Max();
            nLowCellVolt = nCellVoltArray.Min();
            OtherStatus[0] = strScanInfo[nMatchLength - 2];
            OtherStatus[1] = strScanInfo[nMatchLength - 1];

            // Same sensor rule as the default scan: "0" is level 0, anything else level 2.
            if (OtherStatus[0] != preOtherStauts[0])
            {
                string strDescription = BatDictionary.GetEventSensor(OtherStatus[0]);
                int nLvel = OtherStatus[0] == "0" ? 0 : 2;
                OnRaiseBatteryEvent(new BatteryEventArgs(nLvel, EventSource.Sensor, "-1", strDescription, strDescription));
            }
            //循环
            if (OtherStatus[1] != preOtherStauts[1])
            {
                // The cycle text must parse as an integer or this throws; an event needs an
                // earlier value.
                if (Convert.ToInt32(OtherStatus[1]) >= 0 && !string.IsNullOrEmpty(preOtherStauts[1]))
                {
                    OnRaiseBatteryEvent(new BatteryEventArgs(0, EventSource.CycleAdded, "-1", "循环", "完成第" + OtherStatus[1] + "循环"));
                }
            }


            OtherStatus.CopyTo(preOtherStauts, 0);

            string[] cellVoltStatus = new string[nCellNumber];
            string[] cellTemprStatus = new string[nCellNumber];
            for (int i = 0; i < nCellNumber; i++)
            {
                cellVoltStatus[i] = (string)cellData[i, 2];
                cellTemprStatus[i] = (string)cellData[i, 3];
            }

            #region 电压及温度各状态(用于控件状态显示)
            // Normal requires every cell to be "Normal" and is true when there are no cells.
            dictCellVoltStatus["Normal"] = cellVoltStatus.All(strElement => strElement == "Normal");
            dictCellVoltStatus["OV"] = cellVoltStatus.Any(strElement => strElement == "OV");
            // Matches the short texts "HV", "LV", "HT" and "LT", unlike the default parser's
            // "High" and "Low".
            dictCellVoltStatus["HV"] = cellVoltStatus.Any(strElement => strElement == "HV");
            dictCellVoltStatus["LV"] = cellVoltStatus.Any(strElement => strElement == "LV");
            dictCellVoltStatus["UV"] = cellVoltStatus.Any(strElement => strElement == "UV");
            dictCellVoltStatus["Sleep"] = cellVoltStatus.Any(strElement => strElement == "Sleep");

            dictCellTemprStatus["Normal"] = cellTemprStatus.All(strElement => strElement == "Normal");
            dictCellTemprStatus["OT"] = cellTemprStatus.Any(strElement => strElement == "OT");
            dictCellTemprStatus["HT"] = cellTemprStatus.Any(strElement => strElement == "HT");
            dictCellTemprStatus["LT"] = cellTemprStatus.Any(strElement => strElement == "LT");
            dictCellTemprStatus["UT"] = cellTemprStatus.Any(strElement => strElement == "UT");
            #endregion

            // preDateTime is not updated here, so a later default scan integrates over the time
            // since the last default scan.
            return this;
        }

        /// <summary>
        /// 当前设备中保存的历史数据条目数 
        /// </summary>
        /// <param name="strInfo"></param>
        /// <returns></returns>
        public BatManageUnit RegoutHistoyDataNumber(string strInfo)
        {
            // An error reply clears both flags but keeps the previous nHistoryData.
            if (IsReceiveInvalidStr(strInfo))
            {
                GetHistorySuccess = false;
                IndexOutRange = false;
                return this;
            }
                

            // Accepts the index line with or without a leading "Rec"; only the first such line in
            // the reply is used.
            Regex regex = new Regex(@"(Rec[\s]+|)Item Index[\s]+:[\s]+[0-9]{1,}");
            System.Text.RegularExpressions.Match mch = regex.Match(strInfo);
            if (mch.Success)
            {
                // Both flags go true together; IndexOutRange is set here and cleared on failure,
                // with no separate range check in this method.
                GetHistorySuccess = true;
                IndexOutRange = true;
                Regex regex1 = new Regex(@"[0-9]+");
                System.Text.RegularExpressions.Match mch1 = regex1.Match(mch.Value);
                if (mch1.Success)
                {
                    // An index of 99 gives 100 entries; an index too large for Int32 makes
                    // Convert.ToInt32 throw.
                    nHistoryData = Convert.ToInt32(mch1.Value) + 1;//条目个数是序号+1 
                }
            }
            else
            {
                // No index line means no stored entries, so the count is reset to 0 along with
                // both flags.
                GetHistorySuccess = false;
                IndexOutRange = false;
                nHistoryData = 0;
            }
            return this;
        }

        /// <summary>
        /// 扫描历史数据
        /// </summary>
        /// <param name="strInfo"></param>
        /// <returns></returns>
        public BatManageUnit RegoutHistoryData(string strInfo)
        {
            // Prompt and completion texts are removed so their words cannot be taken as record
            // tokens.
            string strRCUMore = "Press [Enter] to be continued,other key to exit";
            string strCLICompleted = "Command completed successfully";
            if (strInfo.Contains(strRCUMore))
            {
                strInfo = strInfo.Replace(strRCUMore, "");
            }
            if (strInfo.Contains(strCLICompleted))
            {
                strInfo = strInfo.Replace(strCLICompleted, "");
            } 

            // The list holds only this page; callers needing every page must copy it before the
            // next call.
            templistHistoryData.Clear();
            // A record is an index, a date with two hyphens, a time with two colons, eleven
            // tokens, a percentage and optional upper-case event words.
            Regex regex1 = new Regex(@"[0-9]+[\s]+([0-9]+-){2}[0-9]+[\s]+([0-9]+:){2}[0-9]+[\s]+([0-9a-zA-Z:-]+[\s]+){11}[0-9]{1,}%([\s]+[A-Z]+){0,}");
            MatchCollection mc1 = regex1.Matches(strInfo);
            // Tokens include "%" so the percentage keeps its sign as one token.
            Regex regex2 = new Regex(@"([%0-9a-zA-Z:-]+)");

            for (int i = 0; i < mc1.Count; i++)
            {
                HistoryData oneHistoryData = new HistoryData();

                // Token positions: 0 index, 1 date, 2 time, 3 to 9 numbers, 10 to 13 status texts,
                // 14 percentage, then events.
                MatchCollection mc2 = regex2.Matches(mc1[i].Value);
                // Convert.ToInt32 and Convert.ToUInt32 throw on out-of-range or non-numeric
                // tokens; the two low/high voltage fields reject negative values.
                oneHistoryData.nIndex = Convert.ToInt32(mc2[0].Value);
                oneHistoryData.strTime = mc2[1].Value + " " + mc2[2].Value;
                oneHistoryData.Voltage = Convert.ToInt32(mc2[3].Value);
                oneHistoryData.Current = Convert.ToInt32(mc2[4].Value);
                oneHistoryData.Temperature = Convert.ToInt32(mc2[5].Value);
                oneHistoryData.TempLow = Convert.ToInt32(mc2[6].Value);
                oneHistoryData.TempHigh = Convert.ToInt32(mc2[7].Value);
                oneHistoryData.VolLow = Convert.ToUInt32(mc2[8].Value);
                oneHistoryData.VolHigh = Convert.ToUInt32(mc2[9].Value);
                oneHistoryData.BaseStatus = mc2[10].Value;
                oneHistoryData.VolStatus = mc2[11].Value;
                oneHistoryData.CurrStatus = mc2[12].Value;
                oneHistoryData.TempStatus = mc2[13].Value;
                // Stored as text with its "%", for example "85%".
                oneHistoryData.Percent = mc2[14].Value;
                // Event words are joined with a trailing space; with none, the field is empty.
                if (mc2.Count > 15)
                {
                    for (int j = 0; j < mc2.Count - 15; j++)
                    {
                        oneHistoryData.strEvent = oneHistoryData.strEvent + mc2[15 + j].Value + " ";
                    }
                }
                else
                {
                    oneHistoryData.strEvent = "";
                }
                templistHistoryData.Add(oneHistoryData);
            }
            // Adds this page's count to the static running total, so the total grows across pages
            // and instances until something outside resets it.
            nCurrHistoryDataNumber = nCurrHistoryDataNumber + templistHistoryData.Count;

            return this;
        }

        /// <summary>
        /// 扫描历史数据单个条目
        /// </summary>
        /// <param name="strInfo"></param>
        /// <returns></returns>
        public BatManageUnit RegoutHistoryDataItem(string strInfo)
        {
            // An error reply leaves historyData and the cell rows from the previous item in place.
            if (IsReceiveInvalidStr(strInfo))
            {
                GetHistorySuccess = false;
                IndexOutRange = false;
                return this;
            }

            // The first date-like and time-like pair in the reply is taken as the record time.
            Regex regTime = new Regex(@"[-0-9]+\s+[0-9:]+");
            if (!regTime.Match(strInfo).Success)
            {
                throw new Exception("获取历史数据时间时，解析错误");
            }
            // historyData is one shared instance overwritten by each call, not a new record.
            historyData.strTime = regTime.Match(strInfo).Value;

            // Each match is ": " plus the value; values are then used by their fixed position
            // among all such pairs in the reply.
            Regex regGlanceInfo = new Regex(@"(:\s)([-a-zA-Z0-9./]+)", RegexOptions.Multiline);
            if (!regGlanceInfo.Match(strInfo).Success)
            {
                throw new Exception("获取历史数据一般信息时，解析错误");
            }


            // Needs at least 15 pairs; a shorter reply throws ArgumentOutOfRangeException on the
            // positions below.
            MatchCollection mchGlanceInfo = regGlanceInfo.Matches(strInfo);
            // Removing ":" leaves a leading space, which Convert.ToInt32 accepts as surrounding
            // whitespace.
            historyData.Voltage = Convert.ToInt32(mchGlanceInfo[2].Value.Replace(":", ""));
            historyData.Current = Convert.ToInt32(mchGlanceInfo[3].Value.Replace(":", ""));
            historyData.Temperature = Convert.ToInt32(mchGlanceInfo[4].Value.Replace(":", ""));
            // Status values remove ": " in one piece, so no space is left in front.
            historyData.BaseStatus = mchGlanceInfo[8].Value.Replace(": ", "");
            historyData.VolStatus = mchGlanceInfo[9].Value.Replace(": ", "");
            historyData.CurrStatus = mchGlanceInfo[10].Value.Replace(": ", "");
            historyData.TempStatus = mchGlanceInfo[11].Value.Replace(": ", "");
            // The two event texts are joined with CRLF.
            historyData.strEvent = mchGlanceInfo[13].Value.Replace(":", "") + "\r\n" + mchGlanceInfo[14].Value.Replace(":", "");

            //获取电芯条目内容 
            Regex regCellItemContent = new Regex(@"^[0-9]+[\s]+([-0-9a-zA-Z%]+[\s]+){8}", RegexOptions.Multiline);
            // Each cell row starts at a line start with a number followed by eight tokens, so the
            // row has at least nine tokens.
            Regex regSingleItem = new Regex(@"[-0-9%a-zA-Z]+");
            if (!regCellItemContent.Match(strInfo).Success)
            {
                throw new Exception("获取历史数据条目内容时，解析错误");
            }

            MatchCollection mchContent = regCellItemContent.Matches(strInfo);
            // One entry per matched row, so the array length is the number of cells found.
            tempHistoryDataItemContent = new CellData[mchContent.Count];

            for (int i = 0; i < mchContent.Count; i++)//电芯个数 
            {
                tempHistoryDataItemContent[i] = new CellData();

                // Token positions: 1 voltage, 3 temperature, 5 voltage state, 7 temperature state
                // and 8 capacity; tokens 0, 2, 4 and 6 are not used.
                MatchCollection mchsingleitem = regSingleItem.Matches(mchContent[i].Value);
                for (int j = 0; j < mchsingleitem.Count; j++)
                {
                    // Voltage and temperature must be integers or Convert.ToInt32 throws.
                    tempHistoryDataItemContent[i].Voltage = Convert.ToInt32(mchsingleitem[1].Value);
                    tempHistoryDataItemContent[i].Temperature = Convert.ToInt32(mchsingleitem[3].Value);
                    tempHistoryDataItemContent[i].strVoltageState = mchsingleitem[5].Value;
                    tempHistoryDataItemContent[i].strTemperatureState = mchsingleitem[7].Value;
                    tempHistoryDataItemContent[i].Capacity = mchsingleitem[8].Value;
                }
            }

            // Set only after every part parsed; any throw above leaves the flag unchanged.
            GetHistorySuccess = true;
            return this;
        }
        #endregion

        /// <summary>
        /// 解析参数信息 ,给参数值赋值，供界面显示
        /// </summary>
        /// <param name="strInfo">返回的参数信息字符串</param>
        /// <returns></returns>
        public BatManageUnit RegoutParamters(string strInfo)
        {
            // An error reply leaves all parameter values and result flags as they were.
            if(IsReceiveInvalidStr(strInfo))
                return this;

            // Flat list of every number found, in reply order; all later mapping is by index into
            // this list.
            List<string> listnParam = new List<string>();

            #region 返回的单位集合
            // An entry is a label, a colon and numbers ending in a unit of mS, mA, mV or mC; an
            // entry with several numbers adds each of them.
            Regex regUnitInfo = new Regex(@"[A-Za-z\s]{1,}:[-0-9\s]{1,}(m[SAVC])");
            Regex regNoUnitInfo = new Regex(@"[-0-9]+");
            //解析是否成功
            if (!regUnitInfo.Match(strInfo).Success)
            {
                throw new Exception("获取设备参数时，解析错误");
            }
            // Labels are ignored, so an entry missing from the reply shifts every later value to
            // the wrong parameter.
            MatchCollection mcParamHasUnit = regUnitInfo.Matches(strInfo);
            for (int i = 0; i < mcParamHasUnit.Count; i++)
            {
                MatchCollection mcParamNoUnit = regNoUnitInfo.Matches(mcParamHasUnit[i].Value);
                for (int j = 0; j < mcParamNoUnit.Count; j++)
                {
                    listnParam.Add(mcParamNoUnit[j].Value);
                }
            }
            #endregion

            #region 保护参数(19)   
            //保护参数(19)  英文健名，参数定义 中文名 值 取消单位的值 界面控件 可见单位 范围说明
            //19 POV,PHV,PUV,PLV,POT,PHT,PUT,PLT,BOV,BHV,BUV,BLV,BOT,BHT,BUT,BLT,SC,OC(1,2),

            

            for (int i = 0; i < 9; i++)
            {
                //POV--POT .. PUT -PLT
                _bmuParams.DictParamItems.ElementAt(i).Value.Itemvalue = listnParam[i * 2 + 1];//对应index=i*2+1
                //BOV--BOT ..BUT-BLT
                _bmuParams.DictParamItems.ElementAt(9 + i).Value.Itemvalue = listnParam[i * 2];//对应index=i*2
            }

            //POC PCOCA PDOC PDOCA BOC BCHGOCA BDOC BDOCA SC,OC(1,2)
            for (int i = 0; i < 16; i++)
            {
                // Items 18 to 33 take the even positions 18 to 48 divided by 1000 with three
                // decimals, so "2500" becomes "2.500"; the odd positions between them are skipped.
                _bmuParams.DictParamItems.ElementAt(18 + i).Value.Itemvalue =
                  (double.Parse(listnParam[18 + i * 2]) / 1000.000).ToString("0.000");
            }

            

            //SCVOL SCTIME SC2VOL SC2TIME DSCH DSCHTIME DCHGTIME DSCH2 DSCH2TIME DCHGTIME2 BUZZ SMARTCHARGE
            for (int i = 0; i < 12; i++)
            {
                // Items 34 to 45 take positions 50 to 61, so the reply needs at least 62 numbers
                // or the indexing throws.
                _bmuParams.DictParamItems.ElementAt(34 + i).Value.Itemvalue =
                    listnParam[50 + i];
            }


            // Positions by ElementAt follow the dictionary's enumeration order, so item order in
            // DictParamItems must match these indices.
            if (strInfo.Contains("OC2"))//二级过流的设置
            {
                // With OC2 present, items 34 to 49 take positions 50 to 65, so at least 66 numbers
                // are needed.
                for (int i = 0; i < 16; i++)
                {
                    _bmuParams.DictParamItems.ElementAt(34 + i).Value.Itemvalue =
                         listnParam[50 + i];
                }
            }
            else
            {
                //SCVOL SCTIME
                for (int i = 0; i < 8; i++)
                {
                    // Without OC2, items 34 to 41 take positions 50 to 57 again.
                    _bmuParams.DictParamItems.ElementAt(34 + i).Value.Itemvalue =
                         listnParam[50 + i];
                }
                //SC2VOL SC2TIME DSCH DSCHTIME
                for (int i = 0; i < 4; i++)
                {
                    // Items 42 to 45 get a dash placeholder when the reply has no OC2.
                    _bmuParams.DictParamItems.ElementAt(42 + i).Value.Itemvalue =
                         "—  —";
                }
                //2CHGTIME DSCH2 DSCH2TIME 2DCHTIME
                for (int i = 0; i < 4; i++)
                {
                    // Items 46 to 49 take positions 58 to 61, the numbers that followed the first
                    // eight.
                    _bmuParams.DictParamItems.ElementAt(46 + i).Value.Itemvalue =
                         listnParam[58 + i];
                }
            }



            // The shut time is found by label, not position, so it is unaffected by the number
            // list.
            Regex regexShutTime = new Regex(@"Shut[\s]+time[\s]+:[\s]+[0-9.]+");
            Regex regexTimeNumber = new Regex(@"[0-9.]+");
            if (regexShutTime.Match(strInfo).Success)
            {
                // Keeps the first run of digits and dots after the label, as text.
                _bmuParams.DictParamItems[ParamType.SHUTTIME].Itemvalue = regexTimeNumber.Match(regexShutTime.Match(strInfo).Value).Value;
            }
            else
            {
                _bmuParams.DictParamItems[ParamType.SHUTTIME].Itemvalue = "未能正确获取此项值";
            }

            #endregion

            //BMU数据保存功能下的相关信息
            RegoutDataSaveInfo(strInfo);

            //控制功能下Sleep Setting相关信息
            RegoutSleepSetInfo(strInfo);

            //SOC告警
            RegoutSocAlarm(strInfo);

            //自动测试平台工作使用
            _bmuParams.DictParamOperationResult[ParamOperationType.HasGot] = true;
            // These flags are set whatever the three calls above reported.
            _bmuParams.DictParamOperationResult[ParamOperationType.Refresh] = true;
            _bmuParams.DictParamOperationResult[ParamOperationType.Default] = true;

            return this;
        }

        /// <summary>
        /// B33->
        /// </summary>
        /// <param name="strInfo"></param>
        /// <returns></returns>
        public BatManageUnit RegoutParameters_B33(string strInfo)
        {
            // The numbers are collected but not stored, so the only effects are the early return
            // on error replies and the exception when no entry matches.
            if (IsReceiveInvalidStr(strInfo))
                return this;

            List<string> listnParam = new List<string>();

            #region 返回的单位集合
            Regex regUnitInfo = new Regex(@"[A-Za-z\s]{1,}:[-0-9\s]{1,}(m[SAVC])");
            Regex regNoUnitInfo = new Regex(@"[-0-9]+");
            //解析是否成功
            if (!regUnitInfo.Match(strInfo).Success)
            {
                throw new Exception("获取设备参数时，解析错误");
            }
            MatchCollection mcParamHasUnit = regUnitInfo.Matches(strInfo);
            for (int i = 0; i < mcParamHasUnit.Count; i++)
            {
                MatchCollection mcParamNoUnit = regNoUnitInfo.Matches(mcParamHasUnit[i].Value);
                for (int j = 0; j < mcParamNoUnit.Count; j++)
                {
                    listnParam.Add(mcParamNoUnit[j].Value);
                }
            }
            #endregion

            return this;
        }


        /// <summary>
        /// 返回参数信息,并保存供界面设置
        /// B43->
        /// </summary>
        /// <param name="strInfo"></param>
        /// <returns></returns>
        public BatManageUnit RegoutParameters_B43(string strInfo)
        {
            // Writes only arrParameterValue; the shared parameter object is not changed here.
            if (IsReceiveInvalidStr(strInfo))
                return this;

            List<string> listnParam = new List<string>();

            #region 返回的单位集合
            Regex regUnitInfo = new Regex(@"[A-Za-z\s]{1,}:[-0-9\s]{1,}(m[SAVC])");
            Regex regNoUnitInfo = new Regex(@"[-0-9]+");
            //解析是否成功
            if (!regUnitInfo.Match(strInfo).Success)
            {
                throw new Exception("获取设备参数时，解析错误");
            }
            MatchCollection mcParamHasUnit = regUnitInfo.Matches(strInfo);
            for (int i = 0; i < mcParamHasUnit.Count; i++)
            {
                MatchCollection mcParamNoUnit = regNoUnitInfo.Matches(mcParamHasUnit[i].Value);
                for (int j = 0; j < mcParamNoUnit.Count; j++)
                {
                    listnParam.Add(mcParamNoUnit[j].Value);
                }
            }
            #endregion

            #region 保护参数(12)   
            //保护参数(19)  英文健名，参数定义 中文名 值 取消单位的值 界面控件 可见单位 范围说明
            //19 POV,PHV,PUV,PLV,POT,PHT,PUT,PLT,BOV,BHV,BUV,BLV,BOT,BHT,BUT,BLT,SC,OC(1,2),



            for (int i = 0; i < 9; i++)
            {
                //POV--POT .. PUT -PLT
                arrParameterValue[i] = listnParam[i * 2 + 1];//对应index=i*2+1
                //BOV--BOT ..BUT-BLT
                arrParameterValue[9 + i] = listnParam[i * 2];//对应index=i*2
            }

            //POC PCOCA PDOC PDOCA BOC BCHGOCA BDOC BDOCA SC,OC(1,2)
            for (int i = 0; i < 16; i++)
            {
                // Same scaling as RegoutParamters: even positions 18 to 48 divided by 1000, so
                // "1500" becomes "1.500".
                arrParameterValue[18 + i] = (Convert.ToDouble(listnParam[18 + i * 2]) / 1000.000).ToString("0.000");
            }

            //SCVOL SCTIME SC2VOL SC2TIME DSCH DSCHTIME DCHGTIME DSCH2 DSCH2TIME DCHGTIME2 BUZZ SMARTCHARGE
            for (int i = 0; i < 12; i++)
            {
                // Positions 50 to 61 must exist, so the reply needs at least 62 numbers.
                arrParameterValue[34 + i] = listnParam[50 + i];
            }

            // Positions 46 to 51 always get a placeholder, whatever values were there before.
            for (int i = 46; i < arrParameterValue.Count(); i++)
            {
                arrParameterValue[i] = "——";
            }


            #endregion

            return this;
        }


        /// <summary>
        /// 返回SOC告警阈值
        /// Low Coulomb Percent   :   20  %
        /// </summary>
        /// <param name="strInfo"></param>
        /// <returns></returns>
        public BatManageUnit RegoutSocAlarm(string strInfo)
        {
            // RegoutParamters calls this with the same full reply after its own error check.
            if (IsReceiveInvalidStr(strInfo))
                return this;

            // With (?s) the dot also matches line breaks, and the greedy .* runs to the last " %"
            // in the reply, so the span may cover later lines.
            Regex regSocAlarmInfo = new Regex(@"Low Coulomb Percent (?s).* %");

            if (regSocAlarmInfo.Match(strInfo).Success)
            {
                string socAlarmInfo = regSocAlarmInfo.Match(strInfo).Value;
                Regex regSocAlarmValue = new Regex(@"[0-9]+");
                // The first digits after the label are stored; for "Low Coulomb Percent   :   20
                // %" this is "20".
                _bmuParams.DictParamItems[ParamType.SOCW].Itemvalue = regSocAlarmValue.Match(socAlarmInfo).Value;
            }
            else
            {
                // A placeholder marks that no threshold was found.
                _bmuParams.DictParamItems[ParamType.SOCW].Itemvalue = "—  —";
            }

            return this;
        }




        /// <summary>
        /// 返回数据保存情况--前提返回参数时调用  
        /// </summary>
        /// <param name="strInfo"></param>
        /// <returns></returns>
        public BatManageUnit RegoutDataSaveInfo(string strInfo)
        {
            // RegoutParamters calls this before RegoutSleepSetInfo, and both write the Set result,
            // so the later call decides its final value.
            if (IsReceiveInvalidStr(strInfo))
            {
                _bmuParams.DictParamOperationResult[ParamOperationType.Set] = false;
                return this;
            }

            // With (?s) and greedy matching, the span runs to the last "S" or "Co" in the reply,
            // so it may include lines past the save settings.
            Regex regDataSaveInfo = new Regex(@"Data Save every[\sa-z]+(?s).*(S|Co)");

            if (regDataSaveInfo.Match(strInfo).Success)
            {
                string DataSaveInfo = regDataSaveInfo.Match(strInfo).Value;

                // Yields "day", "week" or "month", or an empty text when no period word is found.
                Regex regDataSaveType = new Regex(@"every\s+(day|week|month)");
                string strDataSaveCircleType = regDataSaveType.Match(DataSaveInfo).Value.Replace("every", "").Trim();
                string strDataSaveFormat = strDataSaveCircleType;
                // Each match is an optional word before a HH:MM time; the first two matches are
                // taken as start and end.
                Regex regDataSaveTime = new Regex(@"([0-9a-zA-Z]+|)\s+[0-9]{2}:[0-9]{2}");
                MatchCollection mmInfo = regDataSaveTime.Matches(DataSaveInfo);
                string strDataSaveTime = string.Empty;


                // An unknown or empty period leaves the time empty, so the stored value is the
                // period followed by one space.
                switch (strDataSaveCircleType)
                {
                    case "day":
                        // Fewer than two time matches throws ArgumentOutOfRangeException here and
                        // in the other two cases.
                        strDataSaveTime = mmInfo[0].Value + "~" + mmInfo[1].Value;
                        break;
                    case "week":
                        // The week case keeps the first three-letter run of each match and its
                        // time.
                        Regex regWeekDay = new Regex(@"[a-zA-z]{3}");
                        Regex regWeekDayTime = new Regex(@"[0-9]{2}:[0-9]{2}");
                        string preWeekDayTime = regWeekDay.Match(mmInfo[0].Value).Value + " " + regWeekDayTime.Match(mmInfo[0].Value).Value;
                        string postWeekDayTime = regWeekDay.Match(mmInfo[1].Value).Value + " " + regWeekDayTime.Match(mmInfo[1].Value).Value;
                        strDataSaveTime = preWeekDayTime + "~" + postWeekDayTime;
                        break;
                    case "month":
                        // The month case keeps the first five-character run of each match, with
                        // "day" replaced by 日, plus its time.
                        Regex regMonthDay = new Regex(@"[a-zA-z0-9]{5}");
                        Regex regMonthDayTime = new Regex(@"[0-9]{2}:[0-9]{2}");
                        string preMonthDayTime = regMonthDay.Match(mmInfo[0].Value).Value.Replace("day", "日") + " " + regMonthDayTime.Match(mmInfo[0].Value).Value;
                        string postMonthDayTime = regMonthDay.Match(mmInfo[1].Value).Value.Replace("day", "日") + " " + regMonthDayTime.Match(mmInfo[1].Value).Value;
                        strDataSaveTime = preMonthDayTime + "~" + postMonthDayTime;
                        break;
                    default: break;
                }

                // Stored as period, space, then start~end.
                _bmuParams.DictParamItems[ParamType.RECORD].Itemvalue = strDataSaveFormat + " " + strDataSaveTime;

                // The interval is found within the save span, so it must appear before that span
                // ends; with no match the stored value is empty.
                Regex regSaveInterval = new Regex(@"(Save Interval\s+:\s+)[0-9]+");
                string saveIntervalInfo = regSaveInterval.Match(DataSaveInfo).Value;
                Regex regDigital = new Regex(@"[0-9]+");
                _bmuParams.DictParamItems[ParamType.RECINV].Itemvalue = regDigital.Match(saveIntervalInfo).Value;

                // The failure branch below sets RECINV to a message but leaves RECORD with its
                // earlier value.
                _bmuParams.DictParamOperationResult[ParamOperationType.Set] = true;
            }
            else
            {
                _bmuParams.DictParamOperationResult[ParamOperationType.Set] = false;

                _bmuParams.DictParamItems[ParamType.RECINV].Itemvalue = "未能正确获取此项值";
            }

            return this;
        }

        /// <summary>
        /// 获取控制功能下的Sleep Setting相关信息
        /// </summary>
        /// <param name="strInfo">返回的状态信息</param>
        /// <returns></returns>
        public BatManageUnit RegoutSleepSetInfo(string strInfo)
        {
            // When called from RegoutParamters this runs after RegoutDataSaveInfo, so its Set
            // result replaces the one written there.
            if (IsReceiveInvalidStr(strInfo))
            {
                _bmuParams.DictParamOperationResult[ParamOperationType.Set] = false;
                return this;
            }

            //[Sleep ctrl]
            //Sw            :   ON
            //SC            :   0 03:00
            Regex regSleepCtrl = new Regex(@"Sleep ctrl(?s).*(Hw|C)");

            // The pattern is greedy with (?s), so the span runs to the last "Hw" or "C" in the
            // reply.
            if (regSleepCtrl.Match(strInfo).Success)
            {
                string SleepCtrlInfo = regSleepCtrl.Match(strInfo).Value;
                //[ON] OFF]
                Regex regSleepSW = new Regex(@"[ONF]{2,}");
                // Takes the first run of two or more of the letters O, N and F, which yields ON or
                // OFF for a reply shaped like the sample above.
                _bmuParams.DictParamItems[ParamType.SLEEPSW].Itemvalue = regSleepSW.Match(SleepCtrlInfo).Value;

                Regex regSleepSetType = new Regex(@"every\s+(day|week|month)");
                string strSleepSetCircleType = regSleepSetType.Match(SleepCtrlInfo).Value.Replace("every", "").Trim();
                string strSleepSetFormat = strSleepSetCircleType;
                Regex regSleepSetTime = new Regex(@"([0-9a-zA-Z]+|)\s+[0-9]{2}:[0-9]{2}");
                // Same time rule as the save settings: the first two HH:MM matches are start and
                // end, and fewer than two throws for day, week or month.
                MatchCollection mmInfo = regSleepSetTime.Matches(SleepCtrlInfo);
                string strSleepSetTime = string.Empty;
                switch (strSleepSetCircleType)
                {
                    case "day":
                        strSleepSetTime = mmInfo[0].Value + "~" + mmInfo[1].Value;
                        break;
                    case "week":
                        Regex regWeekDay = new Regex(@"[a-zA-z]{3}");
                        Regex regWeekDayTime = new Regex(@"[0-9]{2}:[0-9]{2}");
                        string preWeekDayTime = regWeekDay.Match(mmInfo[0].Value).Value + " " + regWeekDayTime.Match(mmInfo[0].Value).Value;
                        string postWeekDayTime = regWeekDay.Match(mmInfo[1].Value).Value + " " + regWeekDayTime.Match(mmInfo[1].Value).Value;
                        strSleepSetTime = preWeekDayTime + "~" + postWeekDayTime;
                        break;
                    case "month":
                        Regex regMonthDay = new Regex(@"[a-zA-z0-9]{5}");
                        Regex regMonthDayTime = new Regex(@"[0-9]{2}:[0-9]{2}");
                        string preMonthDayTime = regMonthDay.Match(mmInfo[0].Value).Value.Replace("day", "日") + " " + regMonthDayTime.Match(mmInfo[0].Value).Value;
                        string postMonthDayTime = regMonthDay.Match(mmInfo[1].Value).Value.Replace("day", "日") + " " + regMonthDayTime.Match(mmInfo[1].Value).Value;
                        strSleepSetTime = preMonthDayTime + "~" + postMonthDayTime;
                        break;
                    default: break;
                }
                // Stored as period, space, then start~end; an unknown period leaves only the
                // period and a space.
                _bmuParams.DictParamItems[ParamType.SLEEP].Itemvalue = strSleepSetFormat + " " + strSleepSetTime;

                _bmuParams.DictParamOperationResult[ParamOperationType.Set] = true;
            }
            else
            {
                // The switch value SLEEPSW keeps its earlier value when the section is missing.
                _bmuParams.DictParamItems[ParamType.SLEEP].Itemvalue = "未能正确获取此项值";

                _bmuParams.DictParamOperationResult[ParamOperationType.Set] = false;
            }
            return this;
        }

        /// <summary>
        /// 获取保护状态 OFF --参数需要
        /// </summary>
        /// <param name="strInfo"></param>
        /// <returns></returns>
        public BatManageUnit RegoutProtectionStatus_Default(string strInfo)
        {
            // Switch states come from the text between the first colon and the first carriage
            // return.
            if (IsReceiveInvalidStr(strInfo))
                return this;

            // Order matters: name i sets control item i + 5, so items 0 to 4 are left to
            // RegoutCtrlStatus.
            string[] strProtectionItems = new string[]{
                "POV","PHV","PUV","PLV","POT","PHT","PUT","PLT",
                "BOV","BHV","BUV","BLV","BOT","BHT","BUT","BLT",
                "COC","COCA","DOC","DOCA","SC","BUZZ","SMARTCHG","LCOUL"
            };

            // Digits are allowed so names such as "OC2" stay one token.
            Regex regProtectionAll = new Regex(@"[A-Z0-9]+");

            // With no colon, IndexOf gives -1 and the whole reply is kept.
            int nPosition = strInfo.IndexOf(":");
            strInfo = strInfo.Substring(nPosition + 1);
            // With no carriage return after the colon, IndexOf gives -1 and Substring throws
            // ArgumentOutOfRangeException.
            int nPositionEnter = strInfo.IndexOf("\r");
            strInfo = strInfo.Substring(0, nPositionEnter);
            MatchCollection mc = regProtectionAll.Matches(strInfo);

            List<string> CurrProtection = new List<string>();
            for (int i = 0; i < mc.Count; i++)
                CurrProtection.Add(mc[i].Value);

            // A name is on only if it appears as a whole token; names not listed in the reply are
            // switched off.
            for (int i = 0; i < strProtectionItems.Count(); i++)
            {
                if (CurrProtection.Contains(strProtectionItems[i]))
                    BmuControls.DictControlItems.ElementAt(i + 5).Value.Itemvalue = true;
                else
                    BmuControls.DictControlItems.ElementAt(i + 5).Value.Itemvalue = false;
            }

            //参数自动化平台使用
            BmuControls.DictControlOperationResult[ControlOperationType.ProtHasGotten] = true;
            BmuControls.DictControlOperationResult[ControlOperationType.Refresh] = true;

            return this;
        }

        /// <summary>
        /// 获取保护状态 OFF--B43
        /// </summary>
        /// <param name="strInfo"></param>
        /// <returns></returns>
        public BatManageUnit RegoutProtectionStatus_B43(string strInfo)
        {
            if (IsReceiveInvalidStr(strInfo))
                return this;

            // Order matches IsProtectionItemEn_B43, twelve names for twelve flags.
            string[] strProtectionItems = new string[]{
                "POV","PUV","POT","PUT",
                "BOV","BUV","BOT","BUT",
                "COC", "DOC",   "SC",   "BUZZ"
            };

            // Only capital letters form tokens, so digits split a name; the list is read to the
            // end of the reply, not just the first line.
            Regex regProtectionAll = new Regex(@"[A-Z]+");

            // With no colon, IndexOf gives -1 and the whole reply is searched.
            int nPosition = strInfo.IndexOf(":");
            strInfo = strInfo.Substring(nPosition + 1);

            MatchCollection mc = regProtectionAll.Matches(strInfo);
            List<string> CurrProtection = new List<string>();

            for (int i = 0; i < mc.Count; i++)
                CurrProtection.Add(mc[i].Value);


            // Every flag is rewritten on each call, so a name missing from the reply clears its
            // flag.
            for (int i = 0; i < strProtectionItems.Count(); i++)
            {
                if (CurrProtection.Contains(strProtectionItems[i]))
                    IsProtectionItemEn_B43[i] = true;
                else
                    IsProtectionItemEn_B43[i] = false;
            }

            return this;
        }

        /// <summary>
        /// 获取控制开关状态
        /// </summary>
        /// <param name="strInfo"></param>
        /// <returns></returns>
        public BatManageUnit RegoutCtrlStatus(string strInfo)
        {
            // Control items are set in the order their lines appear in the reply.
            if (IsReceiveInvalidStr(strInfo))
                return this;

            //   NP          :  OFF 
            Regex regCtrlItem = new Regex(@"[A-Z][\s]+:[\s]+(OFF|ON)");
            // Pulls ON or OFF out of each matched line.
            Regex regCtrlStatus = new Regex(@"(ON)|(OFF)");
            List<string> CurrCtrlStatus = new List<string>();

            // A match needs a capital letter just before the spaces and colon, so for "NP  :  OFF"
            // the match is "P  :  OFF".
            MatchCollection mc = regCtrlItem.Matches(strInfo);
            for (int i = 0; i < mc.Count; i++)
            {
                CurrCtrlStatus.Add(regCtrlStatus.Match(mc[i].Value).Value);
            }

            // The i-th matched line sets control item i; more lines than control items would make
            // ElementAt throw, and items past the match count keep their old values.
            for (int i = 0; i < CurrCtrlStatus.Count; i++)
            {
                if (CurrCtrlStatus[i] == "ON")
                    BmuControls.DictControlItems.ElementAt(i).Value.Itemvalue = true;
                else
                    BmuControls.DictControlItems.ElementAt(i).Value.Itemvalue = false;
            }

            //用于自动化测试框架使用
            BmuControls.DictControlOperationResult[ControlOperationType.Refresh] = true;
            BmuControls.DictControlOperationResult[ControlOperationType.CtrlHasGotten] = true;

            return this;
        }
    }
}

/*
 * Turns text replies from a battery management device into typed state and change events, and
 * prepares the data exchanged with it. BatManageSystem parses a device-information reply and a
 * periodic status table of up to MaxUnit battery units. Each status poll is compared with the
 * previous one kept in the arrPre* arrays, and events are raised for units that come online, go
 * offline or change status. TaskMessage carries one queued task with its callbacks and builds up
 * the reply text. XModemData cuts a file into 128-byte XMODEM frames with packet numbers and an
 * additive checksum. snDlg is a small modal form for typing a device barcode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Collections;
using BmsUpdate;
namespace Ralnovex.Battery
{
    /// <summary>
    /// Holds the state for a group of battery units: one BatManageUnit per slot, the current and
    /// previous status strings for each slot, and the flags that are pushed down to the units. Set
    /// MaxUnit before calling RegoutPwrsStatus, or before setting Parallel or VersionID with a
    /// nonzero unit count, because all of them index the arrays that MaxUnit allocates.
    /// </summary>
    public class BatManageSystem
    {
        /// <summary>
        /// The slot count. It sizes _bmus and every status array, so valid device indexes run from
        /// 1 to this value.
        /// </summary>
        private int _nMaxUnit;
        private BatManageUnit[] _bmus;
        private VersionID _versionid;
        private bool _bGroupSet;
        private bool _bParallel;

        private Dictionary<string, bool> _dictLogin = new Dictionary<string, bool>();
        private int _nDeviceIndex;
        private string _strCmdValue;

        private int _currSettingDevice;

        public string strCommand;

        public string CommPortName;
        public int CommRate;

        #region detect variables
        public bool AllParameterSetSuccess = false;
        public bool AllProtectionSetSuccess = false;
        public string ProtSetFailDevice;
        public string ParaSetFailDevice;
        public string strHistoryDataType;
        private bool _rs485SetPass;//set rs485 rate password 
        private string _rs485Rate;

        public PwrsData[] arrPwrsData;
        public string[] arrPwrsIndex;
        /// <summary>
        /// Each arrPre* array holds the values from the last RegoutPwrsStatus call. Events fire
        /// only when a current value differs from its arrPre* counterpart.
        /// </summary>
        private string[] arrPrePwrsIndex;
        private string[] arrPwrsBasicStatus;
        private string[] arrPrePwrsBasicStatus;
        private string[] arrPwrsVoltStatus;
        private string[] arrPrePwrsVoltStatus;
        private string[] arrPwrsCurrStatus;
        private string[] arrPrePwrsCurrStatus;
        private string[] arrPwrsTempStatus;
        private string[] arrPrePwrsTempStatus;
        private string[] arrCellVoltStatus;
        private string[] arrPreCellVoltStatus;
        private string[] arrCellTempStatus1;
        private string[] arrPreCellTempStatus1;
        private string[] arrCellTempStatus2;
        private string[] arrPreCellTempStatus2;
        #endregion

        #region update variables
        public string updataFilePath { get; set; }
        public UpdateInfo UpdateInfo { get; set; }
        #endregion


        public event EventHandler<BatteryEventArgs> RaiseBatteryEvent;

        public Dictionary<string, bool> DictLogin { get { return _dictLogin; } }

        public ConnectState ConnectState = ConnectState.ConsoleDisconnected;

        public DeviceInfo DeviceInfo = new DeviceInfo();

        #region set rs85 rate flag
        /// <summary>
        /// 读写rs85波特率密码是否通过
        /// </summary>
        public bool Rs485SetPass { get => _rs485SetPass; set => _rs485SetPass = value; }
        /// <summary>
        /// 端口的波特率
        /// </summary>
        public string Rs485Rate { get => _rs485Rate; set => _rs485Rate = value; }
        #endregion

        public int MaxUnit
        {
            get { return _nMaxUnit; }
            // Setting a value reallocates every status array and every unit, so all earlier status
            // history and unit state are lost, even if the value has not changed.
            set
            {
                _nMaxUnit = value;

                InitializeStatusArrays(MaxUnit);

                _bmus = new BatManageUnit[_nMaxUnit];
                for(int i = 0;i<_nMaxUnit;i++)
                {
                    _bmus[i] = new BatManageUnit();
                    // Each unit's params and controls get a back-reference to this system.
                    _bmus[i].BmuParams.BMS = this;
                    _bmus[i].BmuControls.BMS = this;
                }
            }
        }

        /// <summary>
        /// Allocates the current and previous status arrays with one slot per unit. arrPwrsIndex
        /// and arrPwrsData are not allocated here; RegoutPwrsStatus allocates them fresh on every
        /// call.
        /// </summary>
        private void InitializeStatusArrays(int nMaxUnit)
        {
            #region initialization
            arrPwrsBasicStatus = new string[nMaxUnit];
            arrPwrsVoltStatus = new string[nMaxUnit];
            arrPwrsCurrStatus = new string[nMaxUnit];
            arrPwrsTempStatus = new string[nMaxUnit];
            arrCellVoltStatus = new string[nMaxUnit];
            arrCellTempStatus1 = new string[nMaxUnit];
            arrCellTempStatus2 = new string[nMaxUnit];

            arrPrePwrsIndex = new string[nMaxUnit];
            arrPrePwrsBasicStatus = new string[nMaxUnit];
            arrPrePwrsVoltStatus = new string[nMaxUnit];
            arrPrePwrsCurrStatus = new string[nMaxUnit];
            arrPrePwrsTempStatus = new string[nMaxUnit];
            arrPreCellVoltStatus = new string[nMaxUnit];
            arrPreCellTempStatus1 = new string[nMaxUnit];
            arrPreCellTempStatus2 = new string[nMaxUnit];
            #endregion
        }

        public void InitializeBmus()
        { 
            
        }

        public VersionID VersionID
        {
            get { return _versionid; }
            // In parallel mode the version goes to every unit and to its controls and params.
            // Otherwise only CurrScaningBmu.VersionID is updated, and its controls and params keep
            // their old version.
            set 
            {
                _versionid = value; 
                if (_bParallel) //并机模块：广播类命令到所有模块
                {
                    for (int i = 0; i < _nMaxUnit; i++)
                    {
                        _bmus[i].VersionID = _versionid;
                        _bmus[i].BmuControls.VersionID = _versionid;
                        _bmus[i].BmuParams.VersionID = _versionid;
                    }
                }
                else //单机或查询命令：只发送到当前操作的对象模块
                {
                    CurrScaningBmu.VersionID = _versionid;
                }
            }
        }

        /// <summary>
        /// Fills DeviceInfo from a device-information reply and returns this object so calls can be
        /// chained. Text fields store whatever GetItemValue returns, which can be one of its
        /// message strings.
        /// </summary>
        public BatManageSystem RegoutDeviceInfo(string strInfo)
        {

            // int.Parse throws FormatException when the address is missing or not numeric, for
            // example when GetItemValue returns its "doesn't contain" message. The rest of
            // DeviceInfo is then left unchanged.
            string strModuleAddress = GetItemValue(strInfo, "Device address").Trim();
            DeviceInfo.ModuleAddress = int.Parse(strModuleAddress);

            DeviceInfo.strModuleProducer = GetItemValue(strInfo, "Manufacturer").Trim();
            DeviceInfo.strDeviceName = GetItemValue(strInfo, "Device name").Trim();
            DeviceInfo.strBoardVersion = GetItemValue(strInfo, @"Board version").Trim();
            DeviceInfo.strMainSoftVersion = GetItemValue(strInfo, @"Main Soft version").Trim();
            // The header strings are matched literally, including the double spaces in "Soft
            // version", "Boot  version" and "Comm  version".
            DeviceInfo.strSoftVersion = GetItemValue(strInfo, "Soft  version").Trim();
            DeviceInfo.strBootloaderVersion = GetItemValue(strInfo, "Boot  version").Trim();
            DeviceInfo.strCommVersion = GetItemValue(strInfo, "Comm  version").Trim();
            DeviceInfo.strReleaseDate = GetItemValue(strInfo, "Release Date").Trim();

            DeviceInfo.strBarcode = GetItemValue(strInfo, "Barcode").Trim();
            DeviceInfo.strSpecification = GetItemValue(strInfo, "Specification").Trim();
            string strCellNumber = GetItemValue(strInfo, "Cell Number").Trim();
            try
            {
                DeviceInfo.nCellNumber = Convert.ToInt32(strCellNumber);
            }
            catch 
            { 
                // A missing or non-numeric cell count is stored as -1 instead of throwing.
                DeviceInfo.nCellNumber = -1; 
            }
            DeviceInfo.MaxDischgCurrent = GetItemValue(strInfo, "Max Dischg Curr").Trim();
            DeviceInfo.MaxChgCurrent = GetItemValue(strInfo, "Max Charge Curr").Trim();

            return this;    //return the object reference.
        }


        /*****************Common function****************************/
        /// <summary>
        /// Get the device infomation from the answer data by GetDeviceInfoCmd
        /// </summary>
        /// <param name="strInfo"></param>
        /// <param name="strHeader"></param>
        /// <returns></returns>
        private string GetItemValue(string strInfo, string strHeader)
        {
            // After the header, the pattern needs whitespace, a colon, then either whitespace
            // followed by one token of letters, digits, '/', '(', '.', ')', '+' or '-', or
            // whitespace alone, and finally "\r\n\r". For "Barcode   : AB12\r\n\r", splitting the
            // match on ':' gives two parts, and the second, " AB12\r\n\r", is returned for the
            // caller to Trim.
            string regexformat = "\\s+:((\\s+[0-9a-zA-Z/(\\.)\\+-]+)|\\s+)\\r\\n\\r";
            // strHeader is joined into the pattern without escaping, so any regex metacharacters
            // in a header act as pattern syntax.
            Regex r = new Regex(strHeader + regexformat);
            string[] cutFormat = { ":" };
            // The Contains check separates a missing header from a header whose value does not fit
            // the pattern. Each case returns its own message text, not an empty string.
            if (strInfo.Contains(strHeader))
            {
                if (r.Match(strInfo).Success)
                {
                    string item = r.Match(strInfo).Value;
                    // If the matched text holds anything other than exactly one colon, the split
                    // does not give two parts and an empty string is returned.
                    if (item.Split(cutFormat, StringSplitOptions.RemoveEmptyEntries).Count() == 2)
                    {
                        return item.Split(cutFormat, StringSplitOptions.RemoveEmptyEntries)[1];
                    }
                    else
                        return string.Empty;
                }
                else
                    return "Error regex format.";
            }
            else

                return "Device information doesn't contain the item: " + strHeader + ".";
        }

        /// <summary>
        /// Parses every status row in a status reply, fills arrPwrsData and arrPwrsIndex by slot,
        /// raises online, offline and status-change events, then saves the current values as the
        /// previous ones. It returns this object.
        /// </summary>
        public BatManageSystem RegoutPwrsStatus(string strInfo)
        {
            // A row is 14 whitespace-separated tokens, then a date of the form n-n-n, then a time
            // of the form n:n:n, then two or more alphabetic words.
            Regex r = new Regex(@"([0-9a-zA-Z-%]+[\s]+){14}([0-9]+-){2}[0-9]+[\s]+([0-9]+:){2}[0-9]+[\s]+([a-zA-Z]+\s+){2,}");

            #region clear array
            // These are reallocated on every call, so a unit missing from this reply is left null,
            // and that null is what shows it as offline. The status arrays are not cleared, so an
            // absent unit keeps its last status strings.
            arrPwrsIndex = new string[MaxUnit];
            arrPwrsData = new PwrsData[MaxUnit];
            #endregion

            MatchCollection matches = r.Matches(strInfo);
            int matchCount = matches.Count;
            if (matchCount > 0)
            {
                // Splits a matched row into tokens of letters, digits, '%', ':' and '-'. The
                // tokens are then read by position: 0 index, 1–13 measurements and statuses, 14
                // date, 15 time, 16 cell voltage status, 17 first cell temperature status, and an
                // optional 18.
                Regex rContent = new Regex(@"([%0-9a-zA-Z:-]+)");
                for (int i = 0; i < matchCount; i++)
                {
                    PwrsData pwrsData = new PwrsData();
                    MatchCollection pwrsInfo = rContent.Matches(matches[i].Value);
                    pwrsData.nIndex = pwrsInfo[0].Value;
                    pwrsData.Voltage = pwrsInfo[1].Value;
                    pwrsData.Current = pwrsInfo[2].Value;
                    pwrsData.Temperature = pwrsInfo[3].Value;
                    pwrsData.TempLow = pwrsInfo[4].Value;
                    pwrsData.TempHigh = pwrsInfo[5].Value;
                    pwrsData.VolLow = pwrsInfo[6].Value;
                    pwrsData.VolHigh = pwrsInfo[7].Value;
                    pwrsData.BaseStatus = pwrsInfo[8].Value;

                    // The device index is 1-based. A row with index "3" is stored in slot 2, and
                    // an index outside 1..MaxUnit throws IndexOutOfRangeException.
                    int nIndex = Convert.ToInt32(pwrsData.nIndex) - 1;
                    arrPwrsBasicStatus[nIndex] = pwrsData.BaseStatus;

                    pwrsData.VolStatus = pwrsInfo[9].Value;
                    arrPwrsVoltStatus[nIndex] = pwrsData.VolStatus;

                    pwrsData.CurrStatus = pwrsInfo[10].Value;
                    arrPwrsCurrStatus[nIndex] = pwrsData.CurrStatus;

                    pwrsData.TempStatus = pwrsInfo[11].Value;
                    arrPwrsTempStatus[nIndex] = pwrsData.TempStatus;

                    pwrsData.Percent = pwrsInfo[12].Value;
                    pwrsData.CurrLimit = pwrsInfo[13].Value;
                    pwrsData.Time = pwrsInfo[14].Value + " " + pwrsInfo[15].Value;
                    pwrsData.B_V_St = pwrsInfo[16].Value;
                    arrCellVoltStatus[nIndex] = pwrsInfo[16].Value;
                    pwrsData.B_T_St1 = pwrsInfo[17].Value;
                    arrCellTempStatus1[nIndex] = pwrsData.B_T_St1;

                    // The second cell temperature status is only present when a row has 19 tokens.
                    // Otherwise arrCellTempStatus2 keeps its earlier value for that slot, so no
                    // event is raised for it.
                    if (pwrsInfo.Count > 18)
                    {
                        pwrsData.B_T_St2 = pwrsInfo[18].Value;
                        arrCellTempStatus2[nIndex] = pwrsData.B_T_St2;
                    }

                    //update item
                    arrPwrsIndex[nIndex] = pwrsData.nIndex;
                    arrPwrsData[nIndex] = pwrsData;
                }
            }

            for (int i = 0; i < MaxUnit; i++)
            {
                // Used as the event source for status events; a slot not present in this reply is
                // reported as "Absent".
                string strDeviceIndex = arrPwrsIndex[i] == null ? "Absent" : arrPwrsIndex[i];
                //Online and offline events happen when the battery change the state between the survive and non-survive.
                if (arrPwrsIndex[i] != arrPrePwrsIndex[i])
                {
                    // Null to present means the unit came online, and present to null means it
                    // went offline. A change in a non-null index between polls raises neither
                    // event.
                    if (arrPwrsIndex[i] != null && arrPrePwrsIndex[i] == null)
                    {
                        OnRaiseBatteryEvent(new BatteryEventArgs(0, EventSource.OnLine, arrPwrsIndex[i], @"电池组上线", @"电池组上线"));
                        _bmus[i].DeviceIndex = i;
                        _bmus[i].IsOnline = true;
                    }
                    else if (arrPwrsIndex[i] == null && arrPrePwrsIndex[i] != null)
                    {
                        OnRaiseBatteryEvent(new BatteryEventArgs(0, EventSource.OffLine, arrPrePwrsIndex[i], @"电池组下线", @"电池组下线"));
                        _bmus[i].IsOnline = false;
                        //update the device index when the device online in other position.
                        _bmus[i].DeviceIndex = i;
                    }
                }

                //Warning and other events may happen when the battery state is alive.
                if (arrPwrsBasicStatus[i] != null && arrPrePwrsBasicStatus[i] != "Absent" && arrPwrsBasicStatus[i] != arrPrePwrsBasicStatus[i])
                {
                    int nEventLevel = BatDictionary.GetEventLevel(arrPwrsBasicStatus[i]);
                    string type = "电池组" + arrPwrsBasicStatus[i];
                    string message = @"电池组基本状态" + arrPwrsBasicStatus[i];
                    OnRaiseBatteryEvent(new BatteryEventArgs(nEventLevel, EventSource.ModuleBasic, strDeviceIndex, type, message));
                }

                if (arrPwrsVoltStatus[i] != null && arrPrePwrsVoltStatus[i] != @"-" && arrPwrsVoltStatus[i] != arrPrePwrsVoltStatus[i])
                {
                    int nEventLevel = BatDictionary.GetEventLevel(arrPwrsVoltStatus[i]);
                    string type = @"电池组" + arrPwrsVoltStatus[i];
                    string message = @"电池组电压状态" + arrPwrsVoltStatus[i];
                    OnRaiseBatteryEvent(new BatteryEventArgs(nEventLevel, EventSource.ModuleVoltage, strDeviceIndex, type, message));
                }

                if (arrPwrsCurrStatus[i] != null && arrPrePwrsCurrStatus[i] != @"-" && arrPwrsCurrStatus[i] != arrPrePwrsCurrStatus[i])
                {
                    int nEventLevel = BatDictionary.GetEventLevel(arrPwrsCurrStatus[i]);
                    string type = @"电池组" + arrPwrsCurrStatus[i];
                    string message = @"电池组电流状态" + arrPwrsCurrStatus[i];
                    OnRaiseBatteryEvent(new BatteryEventArgs(nEventLevel, EventSource.ModuleCurrent, strDeviceIndex, type, message));
                }

                if (arrPwrsTempStatus[i] != null && arrPrePwrsTempStatus[i] != @"-" &&arrPwrsTempStatus[i] != arrPrePwrsTempStatus[i])
                {
                    int nEventLevel = BatDictionary.GetEventLevel(arrPwrsTempStatus[i]);
                    string type = @"电池组" + arrPwrsTempStatus[i];
                    string message = @"电池组温度状态" + arrPwrsTempStatus[i];
                    OnRaiseBatteryEvent(new BatteryEventArgs(nEventLevel, EventSource.ModuleTemperature, strDeviceIndex, type, message));
                }

                if (arrCellVoltStatus[i] != null && arrPreCellVoltStatus[i] != @"-" && arrCellVoltStatus[i] != arrPreCellVoltStatus[i])
                {
                    int nEventLevel = BatDictionary.GetEventLevel(arrCellVoltStatus[i]);
                    string type = @"电芯" + arrCellVoltStatus[i];
                    string message = @"电芯电压" + arrCellVoltStatus[i];
                    OnRaiseBatteryEvent(new BatteryEventArgs(nEventLevel, EventSource.CellVoltage, strDeviceIndex, type, message));
                }

                if (arrCellTempStatus1[i] != null && arrPreCellTempStatus1[i] != @"-" && arrCellTempStatus1[i] != arrPreCellTempStatus1[i])
                {
                    int nEventLevel = BatDictionary.GetEventLevel(arrCellTempStatus1[i]);
                    string type = @"电芯" + arrCellTempStatus1[i];
                    string message = @"电芯温度" + arrCellTempStatus1[i];
                    OnRaiseBatteryEvent(new BatteryEventArgs(nEventLevel, EventSource.CellTemperature, strDeviceIndex, type, message));
                }

                if (arrCellTempStatus2[i] != null && arrPreCellTempStatus2[i] != @"-" && arrCellTempStatus2[i] != arrPreCellTempStatus2[i])
                {
                    int nEventLevel = BatDictionary.GetEventLevel(arrCellTempStatus2[i]);
                    string type = @"电芯" + arrCellTempStatus2[i];
                    string message = @"电芯温度" + arrCellTempStatus2[i];
                    OnRaiseBatteryEvent(new BatteryEventArgs(nEventLevel, EventSource.CellTemperature, strDeviceIndex, type, message));
                }
            }

            // The copy must come after the comparisons above; if it ran first, current and
            // previous would be equal and no events would fire. Both sides have MaxUnit elements,
            // as CopyTo requires.
            arrPwrsIndex.CopyTo(arrPrePwrsIndex, 0);
            arrPwrsBasicStatus.CopyTo(arrPrePwrsBasicStatus, 0);
            arrPwrsVoltStatus.CopyTo(arrPrePwrsVoltStatus, 0);
            arrPwrsCurrStatus.CopyTo(arrPrePwrsCurrStatus, 0);
            arrPwrsTempStatus.CopyTo(arrPrePwrsTempStatus, 0);
            arrCellVoltStatus.CopyTo(arrPreCellVoltStatus, 0);
            arrCellTempStatus1.CopyTo(arrPreCellTempStatus1, 0);
            arrCellTempStatus2.CopyTo(arrPreCellTempStatus2, 0);

            return this;    //return the object reference.
        }

        /// <summary>
        /// Calls the subscribers synchronously on the caller's thread and does nothing when there
        /// are none.
        /// </summary>
        protected virtual void OnRaiseBatteryEvent(BatteryEventArgs e)
        {
            if (RaiseBatteryEvent != null)
            {
                RaiseBatteryEvent(this, e);
            }
        }

        /// <summary>
        /// Until it is assigned, this returns a separate BatManageUnit created with the object (see
        /// _currScanningBmu), not one of Bmus. That unit has no BMS back-reference set here.
        /// </summary>
        public BatManageUnit CurrScaningBmu
        {
            get { return _currScanningBmu; }
            set { _currScanningBmu = value; }
        }

        public BatManageUnit[] Bmus
        { get { return _bmus; } }

        public int DeviceIndex
        {
            get { return _nDeviceIndex; }
            set { _nDeviceIndex = value; }
        }

        public string CmdValue
        {
            get { return _strCmdValue; }
            set { _strCmdValue = value; }
        }

        public bool Parallel
        {
            get { return _bParallel; }
            // The flag is copied to each unit's controls and params. If MaxUnit is later changed,
            // the new units do not get it until Parallel is set again.
            set
            {
                _bParallel = value;
                //set the flags following.
                for (int i = 0; i < _nMaxUnit; i++)
                {
                    _bmus[i].BmuControls.Parallel = value;
                    _bmus[i].BmuParams.Parallel = value;
                }
            }
        }

        public bool GroupSet
        {
            get { return _bGroupSet; }
            set { _bGroupSet = value; }
        }

        public int CurrSettingDevice
        { 
            get {return _currSettingDevice;}
            set {_currSettingDevice = value;}
        }

        private BatManageUnit _currScanningBmu = new BatManageUnit();

        /// <summary>
        /// Writes the command into strCommand rather than returning it. Any dataType other than
        /// "event" is treated as history.
        /// </summary>
        public void GetHistoryDataNumberCmd(string dataType)
        {
            if (_bParallel)
            {
                if (dataType == @"event")
                    strCommand = "data " + (DeviceIndex + 1).ToString() + " event";
                else
                    strCommand = "data " + (DeviceIndex + 1).ToString() + " history";
            }
            else
            {
                if (dataType == @"event")
                    strCommand = CurrScaningBmu.VersionID == VersionID.PostB49 ? "data event" : "data 0";
                else
                    strCommand = CurrScaningBmu.VersionID == VersionID.PostB49 ? "data history" : "data 1";
            }
        }
    }
}

namespace BmsUpdate
{
    /// <summary>
    /// Modal dialog where the user types a device barcode. The caller reads SerialNumber after
    /// ShowDialog returns OK and can show a hint with Note.
    /// </summary>
    public class snDlg : Form
    {
        private TextBox textBox1;
        private Button bn_ok;
        private Label label1;
        private Button bn_cancel;
        private Label label2;
        private System.ComponentModel.IContainer components = null;

        public snDlg()
        {
            InitializeComponent();
            // CenterParent only takes effect when the dialog is shown with an owner.
            this.StartPosition = FormStartPosition.CenterParent;
        }

        public string SerialNumber
        {
            get
            {
                // Returns the raw text as typed; no length or character check is made here.
                return this.textBox1.Text;
            }
        }

        public string Note
        {
            set
            {
                // label2 sits under the input box and starts out empty.
                label2.Text = value;
            }
        }
        private void bn_ok_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it, and ShowDialog returns this value.
            this.DialogResult = DialogResult.OK;
        }

        private void bn_cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            // Once 16 characters are entered, focus moves to OK, so a following Enter key
            // activates OK instead of adding a line to the multiline box.
            if (textBox1.Text.Length == 16)
            {
                bn_ok.Focus();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.textBox1 = new TextBox();
            this.bn_ok = new Button();
            this.label1 = new Label();
            this.bn_cancel = new Button();
            this.label2 = new Label();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Font = new Font("宋体", 18F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.textBox1.Location = new Point(40, 51);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(414, 48);
            this.textBox1.TabIndex = 0;
            this.textBox1.TextChanged += new EventHandler(this.textBox1_TextChanged);
            // 
            // bn_ok
            // 
            this.bn_ok.Location = new Point(379, 138);
            this.bn_ok.Name = "bn_ok";
            this.bn_ok.Size = new Size(75, 23);
            this.bn_ok.TabIndex = 1;
            this.bn_ok.Text = "OK";
            this.bn_ok.UseVisualStyleBackColor = true;
            this.bn_ok.Click += new EventHandler(this.bn_ok_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(40, 33);
            this.label1.Name = "label1";
            this.label1.Size = new Size(251, 12);
            this.label1.TabIndex = 2;
            this.label1.Text = "please input the bar code of the device：";
            // 
            // bn_cancel
            // 
            this.bn_cancel.Location = new Point(234, 138);
            this.bn_cancel.Name = "bn_cancel";
            this.bn_cancel.Size = new Size(75, 23);
            this.bn_cancel.TabIndex = 3;
            this.bn_cancel.Text = "Cancel";
            this.bn_cancel.UseVisualStyleBackColor = true;
            this.bn_cancel.Click += new EventHandler(this.bn_cancel_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(50, 102);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0, 12);
            this.label2.TabIndex = 4;
            // 
            // snDlg
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(509, 182);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.bn_cancel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.bn_ok);
            this.Controls.Add(this.textBox1);
            this.Name = "snDlg";
            this.Text = "BarCode Input ";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

namespace Ralnovex.Battery
{
    /// <summary>
    /// One queued device task: its flag, argument and description, the callbacks for completion,
    /// output, progress and timeout, and the reply text collected so far.
    /// </summary>
    public class TaskMessage
    {
        public TaskFlag MsgFlag;
        public string strMsgDsc;

        public RgxInfo RgxBatInfo;

        public object MsgArg;

        private string _buffer;

        public string Response
        {
            get { return _buffer; }
        }

        /// <summary>
        /// Callbacks taken from the constructor. DoOutput is called by WriteBuffer without a null
        /// check, so it must be non-null.
        /// </summary>
        public MsgProcessComplete DoMsgProcessComplete;
        public Output DoOutput;
        public ReportProgress DoReportProgress;
        public MsgProcessOvertime DoProcessOvertime;
        public DateTime MsgTime;

        public TaskMessage(TaskFlag MsgFlag, object MsgArg, string strMsgDsc,
            MsgProcessComplete DoMsgProcessComplete, Output DoOutput, ReportProgress DoReportProgress,MsgProcessOvertime DoProcessOvertime)
        {
            // Records when the message was created, for example so a handler can measure how long
            // it has waited.
            MsgTime = DateTime.Now;
            this.MsgFlag = MsgFlag;
            this.MsgArg = MsgArg;
            this.strMsgDsc = strMsgDsc;
            // The fields start out null, so += here simply stores the passed delegate.
            this.DoMsgProcessComplete += DoMsgProcessComplete;
            this.DoOutput += DoOutput;
            this.DoReportProgress += DoReportProgress;
            this.DoProcessOvertime+=DoProcessOvertime;

            _buffer = string.Empty;
        }

        /// <summary>
        /// Adds the text to the reply and passes only the new piece to DoOutput, synchronously.
        /// </summary>
        public void WriteBuffer(string str)
        {
            _buffer += str;
            DoOutput(this, str);
        }

        public string GetBuffer()
        {
            // Returns the same value as Response.
            return _buffer;
        }

        public void ClearBuffer()
        { _buffer = string.Empty; }

        public delegate void MsgProcessComplete(TaskMessage msg);
        public delegate void Output(TaskMessage msg, string text);
        public delegate void ReportProgress(TaskMessage msg, int progress);
        public delegate void MsgProcessOvertime(Object msgArg,TaskMessage msg);
    }

    //设置电池包的数据交换结构
    public struct XmodemFrame
        { 
        /// <summary>
        /// XMODEM start-of-header byte, which marks a block with 128 data bytes.
        /// </summary>
        const byte _soh =0x01;
        public byte _pktNum;
        public byte _pktNumCp;
        /// <summary>
        /// Holds 128 bytes when filled by XModemData.Fill.
        /// </summary>
        public byte[] _pktData;
        public byte chksum;

        public byte[] Frame
        {
            // Builds SOH, packet number, its complement, the data and the checksum in that order:
            // 132 bytes for a 128-byte block.
            get
            {
                IEnumerable<byte> frame = (new byte[1] { _soh }).Concat(new byte[1] { _pktNum }).Concat(new byte[1] { _pktNumCp }).Concat(_pktData).Concat(new byte[1] { chksum });
                return frame.ToArray<byte>();
                
            }
        }


    }
    /// <summary>
    /// Holds the XMODEM frames built from a file. Xmodem is null until Fill is called.
    /// </summary>
    public class XModemData
    {
        private XmodemFrame[] _Xmodem;
       

        #region
        public XModemData()
        {
           
        } 
        #endregion

        /// <summary>
        /// 生成数据帧
        /// </summary>
        /// <returns></returns>
        public void Fill(string path)
        {
            // Reads the whole file into memory and makes one frame for each 128-byte block,
            // padding the last one with 0x1A.
            using (System.IO.FileStream fs = System.IO.File.OpenRead(path))
            {
                long inputLen = fs.Length;
                byte[] data = new byte[inputLen];
                fs.Read(data, 0, data.Length);
                // Always adds one frame. A 300-byte file gives 3 frames (128, 128, then 44 data
                // bytes plus 84 padding bytes). A 256-byte file gives 3 frames with the last made
                // entirely of padding, and an empty file gives 1 padding frame.
                int Xmodemcount = (data.Length / 128) + 1;//生成的数据块个数
                _Xmodem = new XmodemFrame[Xmodemcount];
                for (int i = 0; i < Xmodemcount; ++i)
                {
                    // Packet numbers start at 1 and wrap modulo 256, so frame index 255 gets
                    // number 0.
                    int pktNum = (i + 1) % 256;
                    _Xmodem[i]._pktNum = Convert.ToByte(pktNum);
                    // The complement byte is 255 minus the number, for example 1 gives 254.
                    _Xmodem[i]._pktNumCp = Convert.ToByte(255 - pktNum);
                    _Xmodem[i]._pktData = new byte[128];
                    int sum = 0;
                    for (int j = 0; j < 128; ++j)
                    {
                        if ((128 * i + j) < inputLen)
                            _Xmodem[i]._pktData[j] = data[128 * i + j];
                        else
                            _Xmodem[i]._pktData[j] =  0x1A;//Ctrl+Z
                        // Padding bytes are included in the sum.
                        sum += _Xmodem[i]._pktData[j];
                    }
                    // The checksum keeps only the low byte of the sum, for example a sum of 300
                    // gives 44.
                    _Xmodem[i].chksum = Convert.ToByte(sum & 0xFF);
                }

            }
        }

        #region Method


        public XmodemFrame[] Xmodem
        {
            // Returns the internal array itself, so changes made by the caller affect this object.
            get { return _Xmodem; }
        } 
        #endregion

    }

   
}

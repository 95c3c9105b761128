/*
 * Keeps a table of on/off switches for a battery management unit and turns the chosen entry into a
 * text command and status messages. The VersionID setter rebuilds the table, and later calls pick
 * an entry by its position through Index. A caller sets Addr, Index and Setvalue, then calls
 * GetCmdString to fill CmdString. After the device answers, the caller records the outcome in
 * DictControlOperationResult and can call WriteParamValue to store the value. GetSetNote then
 * reads those flags, together with Addr, Parallel and BMS, to build a Chinese or English progress
 * note.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Ralnovex.Battery
{
    /// <summary>
    /// One switch entry: a display name, the two words that start its command, a value read from
    /// the device and localized labels.
    /// </summary>
    public class ControlItem { 
        /// <summary>
        /// Stored from the constructor, but no member of this class reads it back.
        /// </summary>
        private ControlType _ctrltype;
        /// <summary>
        /// _cmdHeader is the first command word ("ctrl" or "prot"), and _cmdBody is the switch
        /// keyword placed after the module number.
        /// </summary>
        private string _itemName, _cmdHeader, _cmdBody;
        /// <summary>
        /// Itemvalue is the value that BMUControls.WriteParamValue writes. No shown code writes
        /// Setvalue.
        /// </summary>
        private bool _setvalue, _itemvalue;
        /// <summary>
        /// The four strings are a Chinese name, an English name, a Chinese description and an
        /// English description, in that order.
        /// </summary>
        private string[] _multilanguage;

        public string ItemName {
            get { return _itemName; }
            set { _itemName = value; }
        }

        public string CmdHeader {
            get { return _cmdHeader; }
            set { _cmdHeader = value; }
        }

        public string CmdBody {
            get { return _cmdBody; }
            set { _cmdBody = value; }
        }

        public bool Setvalue {
            get { return _setvalue; }
            set { _setvalue = value; }
        }

        public bool Itemvalue {
            get { return _itemvalue; }
            set { _itemvalue = value; }
        }
        
        /// <summary>
        /// Has a getter only, so the array can be replaced only through the constructor. Its
        /// elements can still be changed through the returned reference.
        /// </summary>
        public string[] MultiLanguage {
            get { return _multilanguage; }
        }

        /// <summary>
        /// Itemvalue and Setvalue start false, because the constructor does not set them.
        /// </summary>
        public ControlItem(ControlType ctrltype, string itemname, string cmdheader, string cmdbody, string[] multilanguage) {
            _ctrltype = ctrltype;
            _itemName = itemname;
            _cmdHeader = cmdheader;
            _cmdBody = cmdbody;
            _multilanguage = multilanguage;
        }
    }

    /// <summary>
    /// Holds the switch table for one version and the working state for a single set operation:
    /// which module (Addr), which entry (Index), which value (Setvalue), and the command text built
    /// from them.
    /// </summary>
    public class BMUControls
    {
        /// <summary>
        /// Chooses which command GetCmdString builds. Only Setting uses the selected entry and the
        /// value; the other three use just Addr.
        /// </summary>
        public enum ControlSetType
        {
            Setting = 0,
            ProtDefault,
            Ctrl,
            Prot,
        };

        /// <summary>
        /// The stage of a control operation. GetSetNote maps each stage to a message and also saves
        /// the stage in SetStep.
        /// </summary>
        public enum ControlSetStep
        {
            Ready = 0,
            Invalid,
            Setting,
            GroupSetting,
            Finished,
            BeforeRefresh,
            Refresh,
            BeforeLoad,
            Load,
            BeforeDefault,
            Default,
            CurrLoad,
            Disconnected,
            AllSuccessful
        };

        /// <summary>
        /// Keyed by ControlType but read by position through ElementAt(_index). An entry's position
        /// therefore depends on the order of the Add calls in InitializeBmuControls.
        /// </summary>
        private Dictionary<ControlType, ControlItem> _dictControlItems = new Dictionary<ControlType, ControlItem>();
        /// <summary>
        /// Success flags for each kind of operation. GetSetNote reads the Set, Refresh and Default
        /// keys with the indexer, so those keys must exist before a note is requested.
        /// </summary>
        private Dictionary<ControlOperationType, bool> _dictControlOperationResult = new Dictionary<ControlOperationType, bool>();

        /// <summary>
        /// The table starts as PostB49 items and VersionID is set to match, so command text follows
        /// PostB49.
        /// </summary>
        public BMUControls()
        {
            // The VersionID setter fills the table, so the table already holds the PostB49 entries
            // when the constructor returns.
            VersionID = VersionID.PostB49;
            // Sets all five operation flags to false.
            InitializeBmuControlOperations();
        }

        private VersionID _versionid;
        /// <summary>
        /// When true, progress notes name the module ("Battery Module3: ...") instead of using the
        /// general wording.
        /// </summary>
        bool _bParallel;

        /// <summary>
        /// _addr is zero-based: commands and notes show _addr + 1. _index is a position in
        /// _dictControlItems, not a ControlType key.
        /// </summary>
        private int _addr, _index;
        private bool _setvalue;
        /// <summary>
        /// Written by GetCmdString, and also open to direct writes through CmdString.
        /// </summary>
        private string _cmdString;

        /// <summary>
        /// GetSetNote reads this only for the GroupSetting and AllSuccessful stages. It must be
        /// assigned before those stages, or the note throws NullReferenceException.
        /// </summary>
        public BatManageSystem BMS;

        public VersionID VersionID
        {
            get { return _versionid; }
            // Each assignment clears and rebuilds the table, even when the value has not changed.
            // Any Itemvalue stored by WriteParamValue is lost.
            set 
            { 
                _versionid = value; 
                InitializeBmuControls(_versionid); 
            }
        }

        /// <summary>
        /// The entry at position Index. ElementAt throws ArgumentOutOfRangeException if Index is
        /// negative or past the end, which includes every Index when the table is empty (PreB49).
        /// </summary>
        public ControlItem CtrlItem
        {
            get { return _dictControlItems.ElementAt(_index).Value; }
        }

        public int Addr
        {
            get { return _addr; }
            set { _addr = value; }
        }

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public bool Parallel
        {
            get { return _bParallel; }
            set { _bParallel = value; }
        }

        public bool Setvalue
        {
            get { return _setvalue; }
            set { _setvalue = value; }
        }

        /// <summary>
        /// Gives the value word that the Setting branch of GetCmdString appends, built by the same
        /// rule, without building the whole command.
        /// </summary>
        public string SetValueString
        {
            get
            {
                string strSetValue = string.Empty;
                switch (this.VersionID)
                {
                    case VersionID.PostB49:
                        {
                            // Compares the position to the numeric value of C_CURRLIM. Entries at
                            // or below it get on/off, and later entries get en/dis. Under PostB49
                            // the five "ctrl" entries come first and C_CURRLIM is the last of
                            // them.
                            if (_index <= (int)ControlType.C_CURRLIM)
                                strSetValue = _setvalue ? "on" : "off";
                            else
                                strSetValue = _setvalue ? "en" : "dis";
                            break;
                        }
                    // PreB49 uses 1 and 0 for every entry.
                    case VersionID.PreB49:
                        {
                            strSetValue = _setvalue ? "1" : "0";
                            break;
                        }
                    // Any other version gives an empty value word.
                    default:
                        strSetValue = string.Empty;
                        break;
                }
                return strSetValue;
            }
        }

        public string CmdString
        {
            get { return _cmdString; }
            set { _cmdString = value; }
        }

        public Dictionary<ControlType, ControlItem> DictControlItems
        {
            get { return _dictControlItems; }
        }

        public Dictionary<ControlOperationType, bool> DictControlOperationResult
        {
            get { return _dictControlOperationResult; }
        }

        /// <summary>
        /// Set by GetSetNote, so it holds the stage of the last note requested, including Invalid
        /// and unmatched stages.
        /// </summary>
        public ControlSetStep SetStep
        {
            get;
            set;
        }

        /// <summary>
        /// Rebuilds the table for the given version. Clear runs before the Adds, so calling this
        /// again does not throw a duplicate-key ArgumentException. Only PostB49 adds entries;
        /// PreB49 and other values leave the table empty.
        /// </summary>
        public void InitializeBmuControls(VersionID versionid)
        {
            _dictControlItems.Clear();
            switch (versionid)
            {
                case VersionID.PostB49:
                    {
                        // The order of these Adds sets each entry's position. The first five are
                        // "ctrl" switches that take on/off; the rest are "prot" switches that take
                        // en/dis. Inserting an entry shifts the position of every entry after it.
                        _dictControlItems.Add(ControlType.C_CHG, new ControlItem(ControlType.C_CHG, "电池组充电", "ctrl", "cfet", new string[] { "电池组充电", "Module CHG ON/OFF", "启动或取消电池组充电", "Turn ON/OFF Module CHG" }));
                        _dictControlItems.Add(ControlType.C_DSG, new ControlItem(ControlType.C_DSG, "电池组放电", "ctrl", "dfet", new string[] { "电池组放电", "Module DSG ON/OFF", "启动或取消电池组放电", "Turn ON/OFF Module DSG" }));
                        _dictControlItems.Add(ControlType.C_BUZ, new ControlItem(ControlType.C_BUZ, "蜂鸣器开关", "ctrl", "buzz", new string[] { "蜂鸣器开关", "Buzz ON/OFF", "启动或关闭蜂鸣器鸣叫", "Turn ON/OFF Buzz" }));
                        _dictControlItems.Add(ControlType.C_HET, new ControlItem(ControlType.C_HET, "电池组加热", "ctrl", "heat", new string[] { "电池组加热", "Heat ON/OFF", "启动或取消电池组加热功能", "Turn ON/OFF Heat" }));
                        _dictControlItems.Add(ControlType.C_CURRLIM, new ControlItem(ControlType.C_CURRLIM, "电池组充电限流", "ctrl", "currlimit", new string[] { "电池组充电限流", "Current Limitation ON/OFF", "启动或取消电池组充电限流", "Turn ON/OFF Current Limitation" }));
                        // Header "prot" with body "pov". With Addr 0 and Setvalue false this
                        // becomes "prot 1 pov dis".
                        _dictControlItems.Add(ControlType.P_POV, new ControlItem(ControlType.P_POV, "电池组过压保护", "prot", "pov", new string[] { "电池组过压保护", "Module OV Protection Enable", "使能或取消电池组过压保护功能", "Enable or disable Module OV Protection" }));
                        _dictControlItems.Add(ControlType.P_PHV, new ControlItem(ControlType.P_PHV, "电池组高压告警", "prot", "phv", new string[] { "电池组高压告警", "Module HV Alm Enable", "使能或取消电池组高压告警功能", "Enable or disable Module HV Alarm" }));
                        _dictControlItems.Add(ControlType.P_PUV, new ControlItem(ControlType.P_PUV, "电池组欠压保护", "prot", "puv", new string[] { "电池组欠压保护", "Module UV Protection Enable", "使能或取消电池组欠压保护功能", "Enable or disable Module UV Protection" }));
                        _dictControlItems.Add(ControlType.P_PLV, new ControlItem(ControlType.P_PLV, "电池组低压告警", "prot", "plv", new string[] { "电池组低压告警", "Module LV Alm Enable", "使能或取消电池组低压告警功能", "Enable or disable Module LV Alarm" }));
                        _dictControlItems.Add(ControlType.P_POT, new ControlItem(ControlType.P_POT, "电池组过温保护", "prot", "pot", new string[] { "电池组过温保护", "Module OT Protection Enable", "使能或取消电池组过温保护功能", "Enable or disable Module OT protection" }));
                        _dictControlItems.Add(ControlType.P_PHT, new ControlItem(ControlType.P_PHT, "电池组高温告警", "prot", "pht", new string[] { "电池组高温告警", "Module HT Alm Enable", "使能或取消电池组高温告警功能", "Enable or disable Module HT Alarm" }));
                        _dictControlItems.Add(ControlType.P_PUT, new ControlItem(ControlType.P_PUT, "电池组欠温保护", "prot", "put", new string[] { "电池组欠温保护", "Module UT Protection Enable", "使能或取消电池组欠温保护功能", "Enable or disable Module UT protection" }));
                        _dictControlItems.Add(ControlType.P_PLT, new ControlItem(ControlType.P_PLT, "电池组低温告警", "prot", "plt", new string[] { "电池组低温告警", "Module LT Alm Enable", "使能或取消电池组低温告警功能", "Enable or disable Module LT Alm" }));
                        _dictControlItems.Add(ControlType.P_BOV, new ControlItem(ControlType.P_BOV, "电芯过压保护", "prot", "bov", new string[] { "电芯过压保护", "Cell OV Protection Enable", "使能或取消电芯过压保护功能", "Enable or disable Cell OV protection" }));
                        _dictControlItems.Add(ControlType.P_BHV, new ControlItem(ControlType.P_BHV, "电芯高压告警", "prot", "bhv", new string[] { "电芯高压告警", "Cell HV Alm Enable", "使能或取消电芯高压告警功能", "Enable or disable Cell OV alarm" }));
                        _dictControlItems.Add(ControlType.P_BUV, new ControlItem(ControlType.P_BUV, "电芯欠压保护", "prot", "buv", new string[] { "电芯欠压保护", "Cell UV Protection Enable", "使能或取消电芯欠压保护功能", "Enable or disable Cell UV protection" }));
                        _dictControlItems.Add(ControlType.P_BLV, new ControlItem(ControlType.P_BLV, "电芯低压告警", "prot", "blv", new string[] { "电芯低压告警", "Cell LV Alm Enable", "使能或取消电芯低压告警功能", "Enable or disable Cell LV alarm" }));
                        _dictControlItems.Add(ControlType.P_BOT, new ControlItem(ControlType.P_BOT, "电芯过温保护", "prot", "bot", new string[] { "电芯过温保护", "Cell OT Protection Enable", "使能或取消电芯过温保护功能", "Enable or disable Cell OT protection" }));
                        _dictControlItems.Add(ControlType.P_BHT, new ControlItem(ControlType.P_BHT, "电芯高温告警", "prot", "bht", new string[] { "电芯高温告警", "Cell HT Alm Enable", "使能或取消电芯高温告警功能", "Enable or disable Cell HT alarm" }));
                        _dictControlItems.Add(ControlType.P_BUT, new ControlItem(ControlType.P_BUT, "电芯欠温保护", "prot", "but", new string[] { "电芯欠温保护", "Cell UT Protection Enable", "使能或取消电芯欠温保护功能", "Enable or disable Cell UT alarm" }));
                        _dictControlItems.Add(ControlType.P_BLT, new ControlItem(ControlType.P_BLT, "电芯低温告警", "prot", "blt", new string[] { "电芯低温告警", "Cell LT Alm Enable", "使能或取消电芯低温告警功能", "Enable or disable Cell LT alarm" }));
                        _dictControlItems.Add(ControlType.P_COC, new ControlItem(ControlType.P_COC, "充电过流保护", "prot", "coc", new string[] { "充电过流保护", "CHG OC Protection Enable", "使能或取消充电过流保护功能", "Enable or disable CHG OC protection" }));
                        _dictControlItems.Add(ControlType.P_COCA, new ControlItem(ControlType.P_COCA, "充电过流告警", "prot", "coca", new string[] { "充电过流告警", "CHG OC Alm Enable", "使能或取消充电过流告警功能", "Enable or disable CHG OC alarm" }));
                        _dictControlItems.Add(ControlType.P_DOC, new ControlItem(ControlType.P_DOC, "放电过流保护", "prot", "doc", new string[] { "放电过流保护", "DSG OC Protection Enable", "使能或取消放电过流保护功能", "Enable or disable DSG OC protection" }));
                        _dictControlItems.Add(ControlType.P_DOCA, new ControlItem(ControlType.P_DOCA, "放电过流告警", "prot", "doca", new string[] { "放电过流告警", "DSG OC Alm Enable", "使能或取消放电过流告警功能", "Enable or disable DSG OC alarm" }));
                        _dictControlItems.Add(ControlType.P_SC, new ControlItem(ControlType.P_SC, "短路保护", "prot", "sc", new string[] { "短路保护", "SC Protection Enable", "使能或取消短路保护功能", "Enable or disable SC protection" }));
                        // P_BUZZ uses the same body "buzz" as C_BUZ, but under the "prot" header
                        // and with its own key, so the two do not collide.
                        _dictControlItems.Add(ControlType.P_BUZZ, new ControlItem(ControlType.P_BUZZ, "蜂鸣器告警", "prot", "buzz", new string[] { "蜂鸣器告警", "Buzz Alm Enable", "使能或取消蜂鸣器告警功能", "Enable or disable Buzz Alarm" }));
                        _dictControlItems.Add(ControlType.P_SMARTRHG, new ControlItem(ControlType.P_SMARTRHG, "智能间歇充电", "prot", "smartchg", new string[] { "智能间歇充电", "Smart CHG Enable", "使能或取消智能间歇充电功能", "Enable or disable Smart CHG" }));
                        _dictControlItems.Add(ControlType.P_SOCW, new ControlItem(ControlType.P_SOCW, "电池组容量低告警", "prot", "socw", new string[] { "电池组容量低告警", "Low Capacity Alm Enable", "使能或取消电池组容量低告警功能", "Enable or disable Low Capacity Alm Enable" }));
                        break;
                    }
                // No entries are added, so anything that reads by Index fails under this version.
                case VersionID.PreB49:
                    {
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Resets every operation flag to false. Clear before the Adds keeps repeated calls from
        /// throwing on duplicate keys.
        /// </summary>
        private void InitializeBmuControlOperations()
        {
            _dictControlOperationResult.Clear();

            _dictControlOperationResult.Add(ControlOperationType.CtrlHasGotten, false);
            _dictControlOperationResult.Add(ControlOperationType.ProtHasGotten, false);
            _dictControlOperationResult.Add(ControlOperationType.Default, false);
            _dictControlOperationResult.Add(ControlOperationType.Set, false);
            _dictControlOperationResult.Add(ControlOperationType.Refresh, false);
        }

        /// <summary>
        /// Fills _cmdString with space-separated words. The module number is always Addr + 1. For
        /// example, Addr 2 with ProtDefault gives "prot 3 default", and Ctrl gives "ctrl 3". An
        /// unmatched value leaves _cmdString unchanged.
        /// </summary>
        public void GetCmdString(ControlSetType step)
        {
            string strSetValue = string.Empty;

            switch (step)
            {
                // Builds the full command for the selected entry: header, module number, body and
                // value word.
                case ControlSetType.Setting:
                    {
                        switch (this.VersionID)
                        {
                            case VersionID.PostB49:
                                {
                                    // The same rule as SetValueString: at or below C_CURRLIM's
                                    // value gives on/off, above gives en/dis.
                                    if (_index <= (int)ControlType.C_CURRLIM)
                                        strSetValue = _setvalue ? "on" : "off";
                                    else
                                        strSetValue = _setvalue ? "en" : "dis";
                                    break;
                                }
                            case VersionID.PreB49:
                                {
                                    strSetValue = _setvalue ? "1" : "0";
                                    break;
                                }
                            default:
                                strSetValue = string.Empty;
                                break;
                        }
                        // For example, Addr 0 and Setvalue true on an entry with header ctrl and
                        // body cfet that takes the on/off branch give "ctrl 1 cfet on". Reads the
                        // entry by position, so an empty table throws here.
                        _cmdString = _dictControlItems.ElementAt(_index).Value.CmdHeader + " " + (_addr + 1) + " " + _dictControlItems.ElementAt(_index).Value.CmdBody + " " + strSetValue;
                        break;
                    }
                // Uses only the module number; Index and Setvalue are ignored.
                case ControlSetType.ProtDefault:
                    _cmdString = "prot" + " " + (_addr + 1) + " " + "default";
                    break;
                // "ctrl" and the module number, with no keyword or value.
                case ControlSetType.Ctrl:
                    _cmdString = "ctrl" + " " + (_addr + 1);
                    break;
                // "prot" and the module number, with no keyword or value.
                case ControlSetType.Prot:
                    _cmdString = "prot" + " " + (_addr + 1);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Copies the pending Setvalue into the selected entry's Itemvalue. Index must still point
        /// at the entry that was just set, and a later VersionID change will discard the value.
        /// </summary>
        public void WriteParamValue()
        {
            _dictControlItems.ElementAt(_index).Value.Itemvalue = _setvalue;
        }

        /// <summary>
        /// Builds the message for a stage. Languages other than CHS and EN, the Invalid stage and
        /// unmatched stages all return an empty string.
        /// </summary>
        public string GetSetNote(Language language, ControlSetStep step)
        {
            // The stage is saved before the message is built, so SetStep changes even when no
            // message is produced.
            this.SetStep = step;
            string note = string.Empty;

            switch (step)
            {
                case ControlSetStep.Disconnected:
                    {
                        switch (language)
                        {
                            case Language.CHS:
                                note = "设备未连接.";
                                break;
                            case Language.EN:
                                note = "The device is disconnected.";
                                break;
                        }
                        break;
                    }
                case ControlSetStep.Ready:
                    {
                        switch (language)
                        {
                            case Language.CHS:
                                note = "就绪.";
                                break;
                            case Language.EN:
                                note = "Ready.";
                                break;
                        }
                        break;
                    }
                case ControlSetStep.Invalid:
                    {
                        break;
                    }
                case ControlSetStep.Setting:
                    {
                        switch (language)
                        {
                            case Language.CHS:
                                // The module number comes from _addr + 1 and is shown only when
                                // Parallel is true.
                                note = _bParallel ? "电池组单元" + (_addr + 1) + ": 正设置开关量..." : "电池组单元正设置开关量...";
                                break;
                            case Language.EN:
                                note = _bParallel ? "Battery Module" + (_addr + 1) + ": is setting control value..." : "Battery Module is setting control value...";
                                break;
                        }
                        break;
                    }
                case ControlSetStep.GroupSetting:
                    {
                        switch (language)
                        {
                            case Language.CHS:
                                // Group setting takes the module number from BMS.CurrSettingDevice
                                // + 1 instead of Addr, so BMS must be assigned.
                                note = _bParallel ? "电池组单元" + (BMS.CurrSettingDevice + 1) + ": 正设置开关量..." : "电池组单元正设置开关量...";
                                break;
                            case Language.EN:
                                note = _bParallel ? "Battery Module" + (BMS.CurrSettingDevice + 1) + ": is setting control value..." : "Battery Module is setting control value...";
                                break;
                        }
                        break;
                    }
                // The wording depends on the Set flag, so the caller must update
                // DictControlOperationResult[Set] before asking for this note.
                case ControlSetStep.Finished:
                    {
                        switch (language)
                        {
                            case Language.CHS:
                                note = _dictControlOperationResult[ControlOperationType.Set] ? (_bParallel ? "电池组单元" + (_addr + 1) + ": 设置开关量成功." : "电池组单元设置开关量成功.") : (_bParallel ? "电池组单元" + (_addr + 1) + ": 设置开关量失败." : "电池组单元设置开关量失败.");
                                break;
                            case Language.EN:
                                note = _dictControlOperationResult[ControlOperationType.Set] ? (_bParallel ? "Battery Module" + (_addr + 1) + ": sets control value successfully." : "Battery Module sets control value successfully.") : (_bParallel ? "Battery Module" + (_addr + 1) + ": failed to set control value." : "Battery Module failed to set control value.");
                                break;
                        }
                        break;
                    }
                case ControlSetStep.BeforeRefresh:
                    {
                        switch (language)
                        {
                            case Language.CHS:
                                note = _bParallel ? "电池组单元" + (_addr + 1) + ": 正刷新开关量..." : "电池组单元正刷新开关量...";
                                break;
                            case Language.EN:
                                note = _bParallel ? "Battery Module" + (_addr + 1) + ": is refreshing control value..." : "Battery Module is refreshing control value...";
                                break;
                        }
                        break;
                    }
                // Reads the Refresh flag in the same way, so the flag must be updated first.
                case ControlSetStep.Refresh:
                    {
                        switch (language)
                        {
                            case Language.CHS:
                                note = _dictControlOperationResult[ControlOperationType.Refresh] ? (_bParallel ? "电池组单元" + (_addr + 1) + ": 刷新开关量成功." : "电池组单元刷新开关量成功.") : (_bParallel ? "电池组单元" + (_addr + 1) + ": 刷新开关量失败." : "电池组单元刷新开关量失败.");
                                break;
                            case Language.EN:
                                note = _dictControlOperationResult[ControlOperationType.Refresh] ? (_bParallel ? "Battery Module" + (_addr + 1) + ": refreshed control value successfully." : "Battery Module  refreshed control value successfully.") : (_bParallel ? "Battery Module" + (_addr + 1) + ": failed to refresh control value." : "Battery Module  failed to refresh control value.");
                                break;
                        }
                        break;
                    }
                case ControlSetStep.BeforeDefault:
                    {
                        switch (language)
                        {
                            case Language.CHS:
                                note = _bParallel ? "电池组单元" + (_addr + 1) + ": 正恢复默认开关量..." : "电池组单元正恢复默认开关量...";
                                break;
                            case Language.EN:
                                note = _bParallel ? "Battery Module" + (_addr + 1) + ": is restoring control value..." : "Battery Module is restoring control value...";
                                break;
                        }
                        break;
                    }
                // Reads the Default flag and chooses the success or failure wording.
                case ControlSetStep.Default:
                    {
                        switch (language)
                        {
                            case Language.CHS:
                                note = _dictControlOperationResult[ControlOperationType.Default] ? (_bParallel ? "电池组单元" + (_addr + 1) + ":恢复默认开关量成功." : "电池组单元恢复默认开关量成功.") : (_bParallel ? "电池组单元" + (_addr + 1) + ":恢复默认开关量失败" : "电池组单元恢复默认开关量失败.");
                                break;
                            case Language.EN:
                                note = _dictControlOperationResult[ControlOperationType.Default] ? (_bParallel ? "Battery Module" + (_addr + 1) + ": restore control value successfully." : "Battery Module restore control value successfully.") : (_bParallel ? "Battery Module" + (_addr + 1) + ": failed to restore control value." : "Battery Module failed to restore control value.");
                                break;
                        }
                        break;
                    }
                case ControlSetStep.BeforeLoad:
                    {
                        switch (language)
                        {
                            case Language.CHS:
                                note = _bParallel ? "电池组单元" + (_addr + 1) + ": 正获取开关量..." : "电池组单元正获取开关量...";
                                break;
                            case Language.EN:
                                note = _bParallel ? "Battery Module" + (_addr + 1) + ": is getting control value..." : "Battery Module is getting control value...";
                                break;
                        }
                        break;
                    }
                // Always uses the success wording, because no flag is consulted for this stage.
                case ControlSetStep.Load:
                    {
                        switch (language)
                        {
                            case Language.CHS:
                                note = _bParallel ? "电池组单元" + (_addr + 1) + ": 获取开关量成功." : "电池组单元获取开关量成功.";
                                break;
                            case Language.EN:
                                note = _bParallel ? "Battery Module" + (_addr + 1) + ": gets control value successfully." : "Battery Module gets control value successfully.";
                                break;
                        }
                        break;
                    }
                // Always names the module, whatever the Parallel setting.
                case ControlSetStep.CurrLoad:
                    {
                        switch (language)
                        {
                            case Language.CHS:
                                note = "电池组单元" + (_addr + 1) + ": 开关量信息.";
                                break;
                            case Language.EN:
                                note = "Battery Module" + (_addr + 1) + ": control value information.";
                                break;
                        }
                        break;
                    }
                // The result comes from BMS: either a success line, or a line that includes
                // BMS.ProtSetFailDevice as it converts to text.
                case ControlSetStep.AllSuccessful:
                    {
                        switch (language)
                        {
                            case Language.CHS:
                                note = BMS.AllProtectionSetSuccess ? "所有电池组单元开关量设置成功." : ("电池组单元: " + BMS.ProtSetFailDevice + " 设置失败.");
                                break;
                            case Language.EN:
                                note = BMS.AllProtectionSetSuccess ? " All Battery Module set control value successfully." : ("Battery Module: " + BMS.ProtSetFailDevice + " Fail to set.");
                                break;
                        }
                        break;
                    }
                default:
                    break;
            }

            // This is an empty string when no case or language matched.
            return note;
        }
    }
}

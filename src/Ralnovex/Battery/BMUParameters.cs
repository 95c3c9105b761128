/*
 * Holds the configurable parameter table of one battery management unit. It builds the text
 * commands that read, set, save or restore those parameters, and it produces the Chinese or
 * English status note for each step of such an operation. The table is a dictionary keyed by
 * parameter type and filled per firmware version. Index selects one item by position and Addr
 * selects the unit; both feed command building, value write-back and the dialog caption. Result
 * flags in a second dictionary decide whether GetSetNote reports success or failure, and a failure
 * also raises a modal message box. GetCmdString reads Addr, Index and Setvalue at call time, so
 * they must be set first, and an outcome flag must be stored before GetSetNote reports the
 * matching after-step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Ralnovex.Battery
{
    /// <summary>
    /// All state lives in plain fields with public setters and nothing here locks. Each method
    /// reads whatever the fields hold at the moment it is called, so the order in which a caller
    /// assigns Addr, Index, Setvalue and the flags decides what a command or note contains.
    /// </summary>
    public class BMUParameters
    {
        #region 变量声明
        
        /// <summary>
        /// Zero-based unit address. Every command and every per-unit note adds 1 before printing
        /// it, so Addr 0 appears as unit 1 and Addr 3 as unit 4. No range check is made anywhere in
        /// this class.
        /// </summary>
        private int _addr;                             //地址
        /// <summary>
        /// Position of the selected item in the enumeration of _dictParamItems, not a ParamType
        /// value. ParamItem, GetCmdString and both WriteParamValue overloads index with it
        /// directly, so a negative value or one at or past the item count throws
        /// ArgumentOutOfRangeException from ElementAt. Only GetSetNote tolerates such a value.
        /// </summary>
        private int _index;                            //当前选择进行操作的参数在当前参数项列表里的索引值
        /// <summary>
        /// Raw text of the value to set. GetCmdString appends it unchanged after the command body,
        /// and WriteParamValue() copies it into the selected item. Nothing in this class parses it
        /// or compares it with the range hints of the items.
        /// </summary>
        private string _setvalue;                      //设置参数值 
        /// <summary>
        /// Last command text built by GetCmdString. It keeps its previous content when GetCmdString
        /// receives a ParamSetType that has no case there.
        /// </summary>
        private string _cmdString;                     //通讯命令

        /// <summary>
        /// When true, notes name the unit by its one-based address, as in "Battery Module3: ...",
        /// instead of using the generic unit wording. The BeforeRefresh note also consults IsOnline
        /// in that case.
        /// </summary>
        private bool _bparallel;

        /// <summary>
        /// Written only through the VersionID property. The constructor fills the list without
        /// touching this field, so until the property is first assigned it holds the enum's default
        /// value while the list already holds the PostB49 items.
        /// </summary>
        private VersionID _versionID;                  //版本号

        /// <summary>
        /// Parameter table. InitialBmuParams rebuilds it from scratch, and DictParamItems hands out
        /// this same instance, so outside edits to it also change which item Index points at.
        /// </summary>
        private Dictionary<ParamType, ParameterItem> _dictParamItems = new Dictionary<ParamType, ParameterItem>();//key:所有的参数类型，value:参数项列表
        /// <summary>
        /// Outcome of the last operation of each kind, which GetSetNote reads for the after-steps.
        /// The constructor seeds every key with false. The setter can swap in another dictionary,
        /// which must then hold every key GetSetNote reads, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<ParamOperationType, bool> _dictParamOperationResult = new Dictionary<ParamOperationType, bool>();//key:参数设置操作，value:参数设置操作结果)

        #endregion

        #region 属性
        
        /// <summary>
        /// 版本号
        /// </summary>
        public VersionID VersionID
        {
            // Reports the field as it was last assigned through the setter, not the version the
            // constructor used to fill the list.
            get { return _versionID; }
            // Assigning a version always rebuilds the parameter list, even when the value is
            // unchanged. Any Itemvalue already written into the items is lost, and Index may now
            // point at a different item or past the end.
            set
            {
                _versionID = value;
                // The field is assigned before the rebuild, so VersionID already reports the new
                // version while the list is being refilled for it.
                InitialBmuParams(_versionID);
            }
        }
        
        /// <summary>
        /// 参数设置操作结果列表
        /// </summary>
        public Dictionary<ParamOperationType, bool> DictParamOperationResult
        {
            // Returns the live dictionary, so callers record an outcome by writing a flag into it;
            // GetSetNote sees that write on its next call.
            get { return _dictParamOperationResult; }
            // Replaces the whole result map rather than merging into it. GetSetNote looks up Set,
            // Refresh, Save and Default through the indexer, so a replacement missing one of those
            // keys makes the matching step throw.
            set { _dictParamOperationResult = value; }
        }
        
        /// <summary>
        /// 参数项列表
        /// </summary>
        public Dictionary<ParamType, ParameterItem> DictParamItems
        {
            // There is no setter. The dictionary object stays the same for the life of the
            // instance and is only cleared and refilled, so a reference kept by a caller sees
            // every rebuild.
            get { return _dictParamItems; }

        }
        
        /// <summary>
        /// 通讯命令
        /// </summary>
        public string CmdString
        {
            // Holds whatever GetCmdString produced last, or what a caller assigned directly,
            // whichever happened later.
            get { return _cmdString; }
            // Writable from outside, so a caller can also place its own command text here; the
            // next GetCmdString call overwrites it.
            set { _cmdString = value; }
        }

        /// <summary>
        /// 地址
        /// </summary>
        public int Addr
        {
            // Same zero-based value that GetCmdString and GetSetNote increment by one when they
            // print it.
            get { return _addr; }
            // The value is stored as given. GetCmdString and the notes compute Addr + 1 only when
            // they run, so changing Addr between building a command and requesting its note makes
            // the two name different units.
            set { _addr = value; }
        }

        /// <summary>
        /// 参数项列表索引
        /// </summary>
        public int Index
        {
            // Same positional index used by ParamItem and by command building.
            get { return _index; }
            // Not checked against the list size when set. The check happens only when an indexing
            // member runs, through ElementAt throwing.
            set { _index = value; }
        }

        /// <summary>
        /// 设定参数值
        /// </summary>
        public string Setvalue
        {
            // Returns the pending text exactly as stored, with no trimming.
            get { return _setvalue; }
            // Kept as the exact wire text. For the time-window items the hint notes describe a
            // multi-word format such as "day hh mm hh mm", which is carried through as one string.
            set { _setvalue = value; }
        }

        /// <summary>
        /// 当前参数
        /// </summary>
        public ParameterItem ParamItem
        {
            // Computed on every read rather than cached, so it follows any later change to Index
            // or any rebuild of the list.
            get
            {
                // ElementAt walks the dictionary's enumeration up to _index, so the item returned
                // depends on the order of the Add calls in InitialBmuParams. For index 0 after a
                // PostB49 build, that is the first entry added, the module over-voltage protection
                // item.
                return _dictParamItems.ElementAt(_index).Value;
            }
        }

        /// <summary>
        /// Backing flag for IsOnline; nothing inside this class assigns it.
        /// </summary>
        private bool _isOnline;
        /// <summary>
        /// Only the BeforeRefresh note reads this flag, and only when Parallel is true.
        /// </summary>
        public bool IsOnline
        {
            // Reports the value last assigned from outside; it starts false.
            get { return _isOnline; }
            set { _isOnline = value; }
        }

        /// <summary>
        /// Public view of _bparallel.
        /// </summary>
        public bool Parallel
        {
            // Read by almost every note to choose per-unit or generic wording.
            get { return _bparallel; }
            // Takes effect on the next GetSetNote call; notes already returned are not changed.
            set { _bparallel = value; }
        }

        /// <summary>
        /// Backing field for the step most recently passed to GetSetNote.
        /// </summary>
        private ParamSetStep _currSetStep;
        /// <summary>
        /// Reflects the last step passed to GetSetNote, unless a caller has assigned it since.
        /// </summary>
        public ParamSetStep CurrSetStep
        {
            // Returns the last step without re-evaluating anything.
            get { return _currSetStep; }
            // GetSetNote writes this before doing anything else, so this setter also runs on every
            // GetSetNote call.
            set { _currSetStep = value; }
        }

        /// <summary>
        /// Reference to the owning battery management system, used only by the group steps.
        /// </summary>
        private BatManageSystem _bms;
        /// <summary>
        /// Needed only by the GroupSetting and AfterGroupSet notes, which read its current device
        /// and overall result. With BMS null those two steps throw NullReferenceException, while
        /// every other step works without it.
        /// </summary>
        public BatManageSystem BMS
        {
            // Returns the stored reference; this class never creates one.
            get { return _bms; }
            // Nothing checks the assigned object. The group notes read it at the moment they are
            // requested.
            set { _bms = value; }
        }

        #endregion

        #region 构造函数

        /// <summary>
        /// The result flags are seeded before the list is built, and the list is built for PostB49
        /// directly rather than through the VersionID setter. A fresh instance therefore always has
        /// the full PostB49 table, and Index 0 is valid immediately.
        /// </summary>
        public BMUParameters() 
        {
            //参数操作
            InitializeBmuParamOperation();

            //参数项
            InitialBmuParams(VersionID.PostB49);
        }


        #endregion

        #region 方法

        /// <summary>
        /// 初始化参数操作结果列表
        /// </summary>
        private void InitializeBmuParamOperation()
        {
            // Clearing first lets this method run again without Dictionary.Add throwing
            // ArgumentException for keys that are already present.
            _dictParamOperationResult.Clear();
            // Every flag starts false, so an after-step note requested before any outcome is
            // recorded reports failure and shows the failure dialog.
            _dictParamOperationResult.Add(ParamOperationType.Default, false);
            // Seeded together with the other flags so that every ParamOperationType used here has
            // a key from the start.
            _dictParamOperationResult.Add(ParamOperationType.HasGot, false);
            // The Refresh flag drives both the success and the failure wording of the Refresh step
            // in GetSetNote.
            _dictParamOperationResult.Add(ParamOperationType.Refresh, false);
            // The Save flag is read by the Save step.
            _dictParamOperationResult.Add(ParamOperationType.Save, false);
            // The Set flag is read by the AfterSetting step. GroupSetting and AfterGroupSet use
            // BMS instead of this flag.
            _dictParamOperationResult.Add(ParamOperationType.Set, false);
        }

        /// <summary>
        /// 根据不同BMU版本初始化BMU各种参数
        /// </summary>
        /// <param name="versionid"></param>
        public void InitialBmuParams(VersionID versionid)
        {
            // Clear comes first so that rebuilding for another version cannot hit duplicate keys
            // in Add; it also drops every value stored by WriteParamValue. Each entry below is
            // keyed by its own ParamType. It carries a Chinese and an English label and ends with
            // a Chinese and an English hint that gives a fixed setting range and, for most items,
            // a wider range that depends on other parameters. The four secondary over-current
            // entries have empty command strings and hints saying they are read only.
            _dictParamItems.Clear();

            //初始化参数列表数据
            switch (versionid)
            {
                // 若产品的产品版本为B49Pos及之后版本
                case VersionID.PostB49:
                    //电池组过压保护 
                    _dictParamItems.Add(ParamType.电池组过压保护, new ParameterItem(ParamType.电池组过压保护, "电池组过压保护(mV)", "config", "pov", true, 57600, 60000,
                                                                "电池组过压保护(mV)", "Module CHG OV THR(mV)",
                                                                "设置范围57600mV~60000mV，如参数冲突，参见范围：MAX(电池组高压告警值，电池组过压保护解除值)~70000mV",
                                                                "setting range: 57600mV~60000mV,if conflict,refer to range: MAX(Module CHG HV Alm,Module CHG OV Release)~70000mV"));
                    //电池组过压保护解除 
                    _dictParamItems.Add(ParamType.电池组过压保护解除, new ParameterItem(ParamType.电池组过压保护解除, "电池组过压保护解除(mV)", "config", "povr", true, 57600, 60000,
                                                                "电池组过压保护解除(mV)", "Module CHG OV Release(mV)",
                                                                "设置范围57600mV~60000mV，如参数冲突，参见范围：MAX(电池组高压告警值，电池组过压保护解除值)~70000mV",
                                                                "setting range: 57600mV~60000mV,if conflict,refer to range: MAX(Module CHG HV Alm,Module CHG OV Release)~70000mV"));
                    //电池组高压告警
                    _dictParamItems.Add(ParamType.电池组高压告警, new ParameterItem(ParamType.电池组高压告警, "电池组高压告警(mV)", "config", "phv", true, 57600, 60000,
                                                                "电池组高压告警(mV)", "Module CHG HV Alm(mV)",
                                                                "设置范围57600mV~60000mV，如参数冲突，参见范围：MAX(电池组低压告警值，电池组高压告警解除值)~电池组过压保护值",
                                                                "setting range: 57600mV~60000mV,if conflict,refer to range: MAX(Module DSG LV Alm,Module CHG HV Alm Release)~70000mV"));
                    //电池组高压告警解除 
                    _dictParamItems.Add(ParamType.电池组高压告警解除, new ParameterItem(ParamType.电池组高压告警解除, "电池组高压告警解除(mV)", "config", "phvr", true, 52000, 57600,
                                                                "电池组高压告警解除(mV)", "Module CHG HV Alm Release(mV)",
                                                                "设置范围52000mV~57600mV，如参数冲突，参见范围：10000mV~电池组高压告警值",
                                                                "setting range: 52000mV~57600mV,if conflict,refer to range: MAX(10000mV,Module CHG HV Alm)"));
                    //电池组低压告警 
                    _dictParamItems.Add(ParamType.电池组低压告警, new ParameterItem(ParamType.电池组低压告警, "电池组低压告警(mV)", "config", "plv", true, 36000, 50000,
                                                                "电池组低压告警(mV)", "Module DSG LV Alm(mV)",
                                                                "设置范围36000mV~50000mV，如参数冲突，参见范围：电池组欠压保护值~MIN(电池组高压告警值,电池组低压告警解除值)",
                                                                "setting range: 36000mV~50000mV,if conflict,refer to range: Module DSG UV THR~MIN(Module CHG HV Alm,Module DSG LV Alm Release)"));
                    //电池组低压告警解除 
                    _dictParamItems.Add(ParamType.电池组低压告警解除, new ParameterItem(ParamType.电池组低压告警解除, "电池组低压告警解除(mV)", "config", "plvr", true, 36000, 50000,
                                                                "电池组低压告警解除(mV)", "Module DSG LV Release(mV)",
                                                                "设置范围36000mV~50000mV，如参数冲突，参见范围：电池组低压告警值~70000mV",
                                                                "setting range: 36000mV~50000mV,if conflict,refer to range: Module DSG LV Alm~70000mV"));
                    //电池组欠压保护 
                    _dictParamItems.Add(ParamType.电池组欠压保护, new ParameterItem(ParamType.电池组欠压保护, "电池组欠压保护(mV)", "config", "puv", true, 36000, 50000,
                                                                "电池组欠压保护(mV)", "Module DSG UV THR(mV)",
                                                                "设置范围36000mV~50000mV，如参数冲突，参见范围：电池组关机电压值~MIN(电池组低压告警值，电池组欠压保护解除值)",
                                                                "setting range: 36000mV~50000mV,if conflict,refer to range: Module DSG Shut Volt~MIN(Module DSG LV Alm,Module DSG UV Release)"));
                    //电池组欠压保护解除 
                    _dictParamItems.Add(ParamType.电池组欠压保护解除, new ParameterItem(ParamType.电池组欠压保护解除, "电池组欠压保护解除(mV)", "config", "puvr", true, 36000, 50000,
                                                                "电池组欠压保护解除(mV)", "Module DSG UV Release(mV)",
                                                                "设置范围36000mV~50000mV，如参数冲突，参见范围：电池组欠压保护值~70000mV",
                                                                "setting range: 36000mV~50000mV,if conflict,refer to range: Module DSG UV THR~70000mV"));
                    //电池组关机电压 
                    _dictParamItems.Add(ParamType.电池组关机电压, new ParameterItem(ParamType.电池组关机电压, "电池组关机电压(mV))", "config", "pslp", false, 0, 0,
                                                                "电池组关机电压(mV)", "Module DSG Shut Volt(mV)",
                                                                "设置范围1000mV~电池组欠压保护值",
                                                                "setting range: 1000mV~Module DSG UV THR"));
                    //电芯过压保护 
                    _dictParamItems.Add(ParamType.电芯过压保护, new ParameterItem(ParamType.电芯过压保护, "电芯过压保护(mV)", "config", "bov", true, 3500, 6000,
                                                                "电芯过压保护(mV)", "Cell CHG OV THR(mV)",
                                                                "设置范围3500mV~6000mV，如参数冲突，参见范围：MAX(电芯高压告警值，电芯过压保护解除值)~7000mV",
                                                                "setting range: 3500mV~6000mV,if conflict,refer to range: MAX(Cell CHG HV Alm，Cell CHG OV Release)~7000mV"));
                    //电芯过压保护解除
                    _dictParamItems.Add(ParamType.电芯过压保护解除, new ParameterItem(ParamType.电芯过压保护解除, "电芯过压保护解除(mV)", "config", "bovr", true, 3000, 3900,
                                                                "电芯过压保护解除(mV)", "Cell CHG OV Release(mV)",
                                                                "设置范围3000mV~3900mV，如参数冲突，参见范围：1mV~电芯过压保护值",
                                                                "setting range: 3000mV~3900mV,if conflict,refer to range: 1mV~Cell CHG OV THR"));
                    //电芯高压告警
                    _dictParamItems.Add(ParamType.电芯高压告警, new ParameterItem(ParamType.电芯高压告警, "电芯高压告警(mV)", "config", "bhv", true, 3500, 6000,
                                                                "电芯高压告警(mV)", "Cell CHG HV Alm(mV)",
                                                                "设置范围3500mV~6000mV，如参数冲突，参见范围：MAX(电芯低压告警值，电芯高压告警解除值)~电芯过压保护值",
                                                                "setting range: 3500mV~6000mV,if conflict,refer to range: MAX(Cell DSG LV Alm，Cell CHG HV Alm Release)~Cell CHG OV THR"));
                    //电芯高压告警解除
                    _dictParamItems.Add(ParamType.电芯高压告警解除, new ParameterItem(ParamType.电芯高压告警解除, "电芯高压告警解除(mV)", "config", "bhvr", true, 3000, 3900,
                                                                "电芯高压告警解除(mV)", "Cell CHG HV Alm Release(mV)",
                                                                "设置范围3000mV~3900mV，如参数冲突，参见范围：1mV~电芯高压告警值",
                                                                "setting range: 3000mV~3900mV,if conflict,refer to range: 1mV~Cell CHG HV Alm"));
                    //电芯低压告警
                    _dictParamItems.Add(ParamType.电芯低压告警, new ParameterItem(ParamType.电芯低压告警, "电芯低压告警(mV)", "config", "blv", true, 100, 2900,
                                                                "电芯低压告警(mV)", "Cell DSG LV Alm(mV)",
                                                                "设置范围100mV~2900mV，如参数冲突，参见范围：电芯欠压保护值~MIN(电芯高压告警值,电芯低压告警解除值)",
                                                                "setting range: 100mV~2900mV,if conflict,refer to range: Cell DSG UV THR~MIN(Cell CHG HV,Cell DSG LV Release)"));
                    //电芯低压告警解除
                    _dictParamItems.Add(ParamType.电芯低压告警解除, new ParameterItem(ParamType.电芯低压告警解除, "电芯低压告警解除(mV)", "config", "blvr", true, 1500, 3600,
                                                                "电芯低压告警解除(mV)", "Cell DSG LV Alm Release(mV)",
                                                                "设置范围1500mV~3600mV，如参数冲突，参见范围：电芯低压告警值~电芯高压告警值",
                                                                "setting range: 1500mV~3600mV,if conflict,refer to range: MAX(Cell DSG LV Alm,Cell CHG HV Alm)"));
                    //电芯欠压保护
                    _dictParamItems.Add(ParamType.电芯欠压保护, new ParameterItem(ParamType.电芯欠压保护, "电芯欠压保护(mV)", "config", "buv", true, 100, 2900,
                                                                "电芯欠压保护(mV)", "Cell DSG UV THR(mV)",
                                                                "设置范围100mV~2900mV，如参数冲突，参见范围：电芯关机电压~MIN(电芯欠压保护解除值，电芯低压告警值)",
                                                                "setting range: 100mV~2900mV,if conflict,refer to range: Cell DSG Shut Volt~MIN(Cell DSG UV Release,Cell DSG LV Alm)"));
                    //电芯欠压保护保护解除
                    _dictParamItems.Add(ParamType.电芯欠压保护解除, new ParameterItem(ParamType.电芯欠压保护解除, "电芯欠压保护保护解除(mV)", "config", "buvr", true, 1500, 3600,
                                                                "电芯欠压保护保护解除(mV)", "Cell DSG UV Release(mV)",
                                                                "设置范围1500mV~3600mV，如参数冲突，参见范围：电芯欠压保护值~7000mV",
                                                                "setting range: 1500mV~3600mV,if conflict,refer to range: Cell DSG UV THR~70000mV"));
                    //电芯关机电压
                    _dictParamItems.Add(ParamType.电芯关机电压, new ParameterItem(ParamType.电芯关机电压, "电芯关机电压(mV)", "config", "bslp", false, 0, 0,
                                                                "电芯关机电压(mV)", "Cell DSG Shut Volt(mV)",
                                                                "设置范围1mV~电芯欠压保护值",
                                                                "setting range: 1mV~Cell DSG UV THR"));
                    //充电过温保护
                    _dictParamItems.Add(ParamType.充电过温保护, new ParameterItem(ParamType.充电过温保护, "充电过温保护(℃)", "config", "cot", true, 35, 60,
                                                                "充电过温保护(℃)", "CHG OT THR(℃)",
                                                                "设置范围35℃~60℃，如参数冲突，参见范围：MAX(充电高温告警值,充电过温保护解除值) ~ 100℃",
                                                                "setting range: 35℃~60℃,if conflict,refer to range: MAX(CHG OT THR,CHG OT Release)~100℃"));
                    //充电过温保护解除
                    _dictParamItems.Add(ParamType.充电过温保护解除, new ParameterItem(ParamType.充电过温保护解除, "充电过温保护解除(℃)", "config", "cotr", true, 25, 40,
                                                                "充电过温保护解除(℃)", "CHG OT Release(℃)",
                                                                "设置范围25℃~40℃，如参数冲突，参见范围：-40℃~充电过温保护值",
                                                                "setting range: 25℃~40℃,if conflict,refer to range: -40℃~CHG OT THR"));
                    //充电高温告警
                    _dictParamItems.Add(ParamType.充电高温告警, new ParameterItem(ParamType.充电高温告警, "充电高温告警(℃)", "config", "cht", true, 35, 60,
                                                                "充电高温告警(℃)", "CHG HT Alm(℃)",
                                                                "设置范围35℃~60℃，如参数冲突，参见范围：MAX(充电低温告警值，充电高温告警解除值)~充电过温保护值",
                                                                "setting range: 35℃~60℃,if conflict,refer to range: MAX(CHG LT Alm，CHG HT Alm Release)~CHG OT THR"));
                    //充电高温告警解除
                    _dictParamItems.Add(ParamType.充电高温告警解除, new ParameterItem(ParamType.充电高温告警解除, "充电高温告警解除(℃)", "config", "chtr", true, 25, 40,
                                                                "充电高温告警解除(℃)", "CHG HT Alm Release(℃)",
                                                                "设置范围25℃~40℃，如参数冲突，参见范围：-40℃~充电高温告警值",
                                                                "setting range: 25℃~40℃,if conflict,refer to range: -40℃~CHG HT Alm"));
                    //充电低温告警
                    _dictParamItems.Add(ParamType.充电低温告警, new ParameterItem(ParamType.充电低温告警, "充电低温告警(℃)", "config", "clt", true, -40, 0,
                                                                "充电低温告警(℃)", "CHG LT Alm(℃)",
                                                                "设置范围-40℃~0℃，如参数冲突，参见范围：充电欠温保护值~MIN(充电高温告警值，充电低温告警解除值)",
                                                                "setting range: -40℃~0℃,if conflict,refer to range: CHG UT THR~MIN(CHG HT Alm~CHG LT Alm Release)"));
                    //充电低温告警解除
                    _dictParamItems.Add(ParamType.充电低温告警解除, new ParameterItem(ParamType.充电低温告警解除, "充电低温告警解除(℃)", "config", "cltr", true, 0, 10,
                                                                "充电低温告警解除(℃)", "CHG LT Alm Release(℃)",
                                                                "设置范围0℃~10℃，如参数冲突，参见范围：充电低温告警值~100℃",
                                                                "setting range: 0℃~10℃,if conflict,refer to range: CHG LV Alm~100℃"));
                    //充电欠温保护 
                    _dictParamItems.Add(ParamType.充电欠温保护, new ParameterItem(ParamType.充电欠温保护, "充电欠温保护(℃)", "config", "cut", true, -40, 0,
                                                                "充电欠温保护(℃)", "CHG UT THR(℃)",
                                                                "设置范围-40℃~0℃，如参数冲突，参见范围：-40℃ ~ MIN(充电欠温解除值，充电低温告警值)",
                                                                "setting range: -40℃~0℃,if conflict,refer to range: -40℃~MIN(CHG UT Release,CHG LT Alm)"));
                    //充电欠温保护保护解除
                    _dictParamItems.Add(ParamType.充电欠温保护解除, new ParameterItem(ParamType.充电欠温保护解除, "充电欠温保护保护解除(℃)", "config", "cutr", true, 0, 10,
                                                                "充电欠温保护保护解除(℃)", "CHG UT Release(℃)",
                                                                "设置范围0℃~10℃，如参数冲突，参见范围：充电欠温保护值 ~ 100℃",
                                                                "setting range: 0℃~10℃,if conflict,refer to range: CHG UT THR~100℃"));
                    // 放电过温保护
                    _dictParamItems.Add(ParamType.放电过温保护, new ParameterItem(ParamType.放电过温保护, "放电过温保护(℃)", "config", "dot", true, 35, 60,
                                                                "放电过温保护(℃)", "DSG OT THR(℃)",
                                                                "设置范围35℃~60℃，如参数冲突，参见范围：MAX(放电高温告警值,放电过温保护解除值) ~ 100℃",
                                                                "setting range: 35℃~60℃,if conflict,refer to range: MAX(DSG HT Alm,DSG OT Release)~70000mV"));
                    //放电过温保护解除
                    _dictParamItems.Add(ParamType.放电过温保护解除, new ParameterItem(ParamType.放电过温保护解除, "放电过温保护解除(℃)", "config", "dotr", true, 25, 40,
                                                                "放电过温保护解除(℃)", "DSG OT Release(℃)",
                                                                "设置范围25℃~40℃，如参数冲突，参见范围：-40℃ ~ 放电过温保护值",
                                                                "setting range: 25℃~40℃,if conflict,refer to range: -40℃ ~ DSG OT THR"));
                    //放电高温告警
                    _dictParamItems.Add(ParamType.放电高温告警, new ParameterItem(ParamType.放电高温告警, "放电高温告警(℃)", "config", "dht", true, 35, 60,
                                                                "放电高温告警(℃)", "DSG HT Alm(℃)",
                                                                "设置范围35℃~60℃，如参数冲突，参见范围：MAX(放电低温告警值，放电高温告警恢复值) ~ 放电过温保护值",
                                                                "setting range: 35℃~60℃,if conflict,refer to range: MAX(DSG LT Alm，DSG HT Alm Release)"));
                    //放电高温告警解除
                    _dictParamItems.Add(ParamType.放电高温告警解除, new ParameterItem(ParamType.放电高温告警解除, "放电高温告警解除(℃)", "config", "dhtr", true, 25, 40,
                                                                "放电高温告警解除(℃)", "DSG HT Alm Release(℃)",
                                                                "设置范围25℃~40℃，如参数冲突，参见范围：-40℃ ~ 放电高温告警值",
                                                                "setting range 25℃~40℃,if conflict,refer to range: -40℃~DSG HT Alm"));
                    //放电低温告警
                    _dictParamItems.Add(ParamType.放电低温告警, new ParameterItem(ParamType.放电低温告警, "放电低温告警(℃)", "config", "dlt", true, -40, 0,
                                                                "放电低温告警(℃)", "DSG LT Alm(℃)",
                                                                "设置范围-40℃~0℃，如参数冲突，参见范围：放电欠温保护值 ~ MIN(放电高温告警值，放电低温告警解除值)",
                                                                "setting range: -40℃~0℃,if conflict,refer to range: DSG UT THR~MIN(DSG HT Alm,DSG LT Alm Release)"));
                    //放电低温告警解除
                    _dictParamItems.Add(ParamType.放电低温告警解除, new ParameterItem(ParamType.放电低温告警解除, "放电低温告警解除(℃)", "config", "dltr", true, 0, 10,
                                                                "放电低温告警解除(℃)", "DSG LT Alm Release(℃)",
                                                                "设置范围0℃~10℃，如参数冲突，参见范围：放电低温告警值 ~ 100℃",
                                                                "setting range: 0℃~10℃mV,if conflict,refer to range: DSG LT Alm~100℃"));
                    //放电欠温保护
                    _dictParamItems.Add(ParamType.放电欠温保护, new ParameterItem(ParamType.放电欠温保护, "放电欠温保护(℃)", "config", "dut", true, -40, 0,
                                                                "放电欠温保护(℃)", "DSG UT THR(℃)",
                                                                "设置范围-40℃~0℃，如参数冲突，参见范围：-40℃ ~ MIN(放电欠温保护解除值，放电低温告警值)",
                                                                "setting range: -40℃~0℃,if conflict,refer to range: -40℃~MIN(DSG UT Release,DSG LT Alm)"));
                    //放电欠温保护解除
                    _dictParamItems.Add(ParamType.放电欠温保护解除, new ParameterItem(ParamType.放电欠温保护解除, "放电欠温保护解除(℃)", "config", "dutr", true, 0, 10,
                                                                "放电欠温保护解除(℃)", "DSG UT Release(℃)",
                                                                "设置范围0℃~10℃，如参数冲突，参见范围：放电欠温保护值 ~ 100℃",
                                                                "setting range: 0℃~10℃,if conflict,refer to range:DSG UT THR~100℃"));
                    //充电过流保护
                    _dictParamItems.Add(ParamType.充电过流保护, new ParameterItem(ParamType.充电过流保护, "充电过流保护(mA)", "config", "coc", false, 0, 0,
                                                                "充电过流保护(mA)", "CHG COC THR(mA)",
                                                                "设置范围充电过流告警值~MAX(150000,-短路保护值)",
                                                                "setting range: CHG COCA~MAX(150000,-SC Protection THR)"));
                    //充电过流告警
                    _dictParamItems.Add(ParamType.充电过流告警, new ParameterItem(ParamType.充电过流告警, "充电过流告警(mA)", "config", "coca", false, 0, 0,
                                                                "充电过流告警(mA)", "CHG COCAlm",
                                                                "设置范围充电过流告警解除值~充电过流保护值",
                                                                "setting range: CHG COCA Release~CHG COC THR"));
                    //充电过流告警解除
                    _dictParamItems.Add(ParamType.充电过流告警解除, new ParameterItem(ParamType.充电过流告警解除, "充电过流告警解除(mA)", "config", "cocar", false, 0, 0,
                                                                "充电过流告警解除(mA)", "CHG COCAlm Release(mA)",
                                                                "设置范围0mA~充电过流告警值",
                                                                "setting range: 0mA~CHG COC Alm Release"));
                    //放电过流保护
                    _dictParamItems.Add(ParamType.放电过流保护, new ParameterItem(ParamType.放电过流保护, "放电过流保护(mA)", "config", "doc", false, 0, 0,
                                                                "放电过流保护(mA)", "DSG DOC THR(mA)",
                                                                "设置范围MAX(-150000, 短路保护值) ~ 放电过流告警值",
                                                                "setting range: MAX(-150000,SC Protection THR)~DSG DOC Alm"));
                    //放电过流告警
                    _dictParamItems.Add(ParamType.放电过流告警, new ParameterItem(ParamType.放电过流告警, "放电过流告警(mA)", "config", "doca", false, 0, 0,
                                                                "放电过流告警(mA)", "DSG DOC Alm(mA)",
                                                                "设置范围放电过流值 ~ 放电过流告警解除值",
                                                                "setting range: DSG DOC THR~DSG DOC Alm Release"));
                    //放电过流告警解除
                    _dictParamItems.Add(ParamType.放电过流告警解除, new ParameterItem(ParamType.放电过流告警解除, "放电过流告警解除(mA)", "config", "docar", false, 0, 0,
                                                                "放电过流告警解除(mA)", "DSG DOC Alm Release(mA)",
                                                                "设置范围0mA~放电过流告警值",
                                                                "setting range: 0mA~DSG DOC Alm"));
                    //过流确认时间
                    _dictParamItems.Add(ParamType.过流确认时间, new ParameterItem(ParamType.过流确认时间, "过流确认时间(ms)", "config", "ocd", true, 2000, 300000,
                                                                "过流确认时间(ms)", "OC  Delay Time(ms)",
                                                                "设置范围2000ms ~ 300000 ms",
                                                                "setting range: 2000ms ~ 300000 ms"));
                    //过流保护持续时间
                    _dictParamItems.Add(ParamType.过流保护持续时间, new ParameterItem(ParamType.过流保护持续时间, "过流保护持续时间(ms)", "config", "ocr", true, 2000, 300000,
                                                                "过流保护持续时间(ms)", "OC Protection Release Time(ms)",
                                                                "设置范围2000ms~300000ms",
                                                                "setting range: 2000ms~300000ms"));
                    //充电过流二级保护
                    _dictParamItems.Add(ParamType.充电过流二级保护, new ParameterItem(ParamType.充电过流二级保护, "充电过流二级保护(mA)", "", "", false, 0, 0,
                                                                "充电过流二级保护(mA)", "CHG COC Secondary THR(mA)",
                                                                "此项为只读值",
                                                                "Read only"));
                    //放电过流二级保护
                    _dictParamItems.Add(ParamType.放电过流二级保护, new ParameterItem(ParamType.放电过流二级保护, "放电过流二级保护(mA)", "", "", false, 0, 0,
                                                                "放电过流二级保护(mA)", "DSG DOC Secondary THR(mA)",
                                                                "此项为只读值",
                                                                "Read only"));
                    //过流二级保护确认时间
                    _dictParamItems.Add(ParamType.过流二级保护确认时间, new ParameterItem(ParamType.过流二级保护确认时间, "过流二级保护确认时间(ms)", "", "", false, 0, 0,
                                                                "过流二级保护确认时间(ms)", "Secondary OC  Delay Time(ms)",
                                                                "此项为只读值",
                                                                "Read only"));
                    //过流二级保护持续时间
                    _dictParamItems.Add(ParamType.过流二级保护持续时间, new ParameterItem(ParamType.过流二级保护持续时间, "过流二级保护持续时间(ms)", "", "", false, 0, 0,
                                                                "过流二级保护持续时间(ms)", "Secondary OC  Release Time(ms)",
                                                                "此项为只读值",
                                                                "Read only"));
                    //短路保护
                    _dictParamItems.Add(ParamType.短路保护, new ParameterItem(ParamType.短路保护, "短路保护(mA)", "config", "sc", false, 0, 0,
                                                                "短路保护(mA)", "SC THR(mA)",
                                                                "设置范围-300000mA ~ MIN(放电过流值, -充电过流值)",
                                                                "setting range: -300000mA ~ MIN(DSG DOC THR, -CHG COC THR)"));
                    //短路确认时间
                    _dictParamItems.Add(ParamType.短路确认时间, new ParameterItem(ParamType.短路确认时间, "短路确认时间(ms)", "config", "scd", true, 0, 31,
                                                                "短路确认时间(ms)", "SC Delay Time(ms)",
                                                                "设置范围0ms~31ms",
                                                                "setting range 0ms~31ms"));
                    //短路保护持续时间
                    _dictParamItems.Add(ParamType.短路保护持续时间, new ParameterItem(ParamType.短路保护持续时间, "短路保护持续时间(ms)", "config", "scr", true, 2000, 300000,
                                                                "短路保护持续时间(ms)", "SC Release Time(ms)",
                                                                "设置范围0ms~31ms",
                                                                "setting range: 0ms~31ms"));
                    //最大限流充电电流
                    _dictParamItems.Add(ParamType.最大限流充电电流, new ParameterItem(ParamType.最大限流充电电流, "最大限流充电电流(mA)", "config", "clc", true, 0, 10000,
                                                                "最大限流充电电流(mA)", "MAX Limited Current(mA)",
                                                                "设置范围0~10000mA",
                                                                "setting range: 0~10000mA"));
                    //关机时间
                    _dictParamItems.Add(ParamType.关机时间, new ParameterItem(ParamType.关机时间, "关机时间(H)", "config", "shuttime", true, 0, 3600,
                                                                "关机时间(H)", "Shut Time(H)",
                                                                "设置范围0~3600",
                                                                "setting range: 0~3600"));
                    //数据保存时段 按月、周、天
                    _dictParamItems.Add(ParamType.数据保存时间段, new ParameterItem(ParamType.数据保存时间段, "数据保存时段(按月、周、天)", "config", "record", false, 0, 0,
                                                                "数据保存时段(按月、周、天)", "Data Record Duration(Month,Week,Day)",
                                                                "参数格式:按天day hh mm hh mm,按周week w hh mm w hh mm,按月month dd hh mm dd hh mm",
                                                                "Parameter format: by day:day hh mm hh mm,by week:week w hh mm w hh mm,by month:month dd hh mm dd hh mm"));
                    //数据保存间隔
                    _dictParamItems.Add(ParamType.数据保存间隔, new ParameterItem(ParamType.数据保存间隔, "数据保存间隔(s)", "config", "recinv", true, 1, 65536,
                                                                "数据保存间隔(s)", "Data Record Interval(s)",
                                                                "设置范围1~65536",
                                                                "setting range: 1-65536"));
                    //设备休眠时段 按月、周、天
                    _dictParamItems.Add(ParamType.设备休眠时段, new ParameterItem(ParamType.设备休眠时段, "设备休眠时段(按月、周、天)", "config", "sleep", false, 0, 0,
                                                                "设备休眠时段(按月、周、天)", "Sleep Duration(Month,Week,Day)",
                                                                "参数格式:按天day hh mm hh mm,按周week w hh mm w hh mm,按月month dd hh mm dd hh mm",
                                                                "Parameter format: by day:day hh mm hh mm,by week:week w hh mm w hh mm,by month:month dd hh mm dd hh mm"));
                    //设备休眠开启状态
                    _dictParamItems.Add(ParamType.设备休眠开启状态, new ParameterItem(ParamType.设备休眠开启状态, "设备休眠开启状态", "config", "sleep", false, 0, 0,
                                                                "设备休眠开启状态", "Sleep ON/OFF ",
                                                                "参数格式：开启休眠：on，取消休眠：off",
                                                                "Parameter format：turn on:on,turn off:off"));
                    //设备容量低告警值 范围0~90
                    _dictParamItems.Add(ParamType.设备容量低告警值, new ParameterItem(ParamType.设备容量低告警值, "设备容量低告警值(%)", "config", "socw", true, 0, 90,
                                                                "设备容量低告警值(%)", "Capacity Low Alm(%)",
                                                                "电池组容量低于此值时容量低告警，设置范围0~90",
                                                                "Alarm when capacity is lower than the value,0~90"));
                    // The PostB49 list ends here, with the capacity-low alarm item in its last
                    // position. Inserting, removing or reordering any Add above shifts every Index
                    // that callers use to select items. Dictionary.Add throws ArgumentException if
                    // two entries share a ParamType.
                    break;
                // PreB49 leaves the list empty. After that, ParamItem, GetCmdString and
                // WriteParamValue throw, because they index into it.
                case VersionID.PreB49:
                    // Any VersionID without a case here also leaves the list empty, exactly as
                    // PreB49 does, because the switch has no default branch.
                    break;
            }
        }

        /// <summary>
        /// 获取参数设置命令
        /// </summary>
        /// <param name="paramsettype">参数设置类型</param>
        /// <remarks>
        /// set参数设置：命令头 addr 命令体 设置值
        /// refresh/load参数刷新、读取：命令头 addr
        /// save参数保存：命令头 addr save
        /// default恢复默认参数命令：命令头 addr default
        /// </remarks>
        public void GetCmdString(ParamSetType paramsettype)
        {
            // Every branch reads the selected item through ElementAt(_index), so Index must be
            // valid even for Refresh, Load, Save and Default, where only the item's CmdHeader is
            // used. A ParamSetType without a case leaves _cmdString unchanged.
            switch (paramsettype)
            {
                // Setting is the only type that uses the item body and Setvalue.
                case ParamSetType.Setting:
                    // Builds four space-separated parts: header, one-based address, item body and
                    // the raw set value. For header H, Addr 2, body B and Setvalue 58000 the
                    // result is "H 3 B 58000". An empty or null Setvalue still leaves the
                    // separating space after the body, giving "H 3 B ".
                    _cmdString = _dictParamItems.ElementAt(_index).Value.CmdHeader + " " + (_addr + 1) + " " + _dictParamItems.ElementAt(_index).Value.CmdBody + " " + _setvalue;
                    break;
                // Refresh and Load share one case and build the same text, header plus one-based
                // address, for example "H 1" for Addr 0. The item body and Setvalue are not used.
                case ParamSetType.Refresh:
                case ParamSetType.Load:
                    // The selected item matters here only through its header.
                    _cmdString = _dictParamItems.ElementAt(_index).Value.CmdHeader + " " + (_addr + 1);
                    break;
                case ParamSetType.Save:
                    // Save and Default differ only in the fixed keyword after the address: Addr 4
                    // gives "H 5 save" here and "H 5 default" below.
                    _cmdString = _dictParamItems.ElementAt(_index).Value.CmdHeader + " " + (_addr + 1) + " save";
                    break;
                case ParamSetType.Default:
                    // Same shape as Save, with the keyword "default".
                    _cmdString = _dictParamItems.ElementAt(_index).Value.CmdHeader + " " + (_addr + 1) + " default";
                    break;
            }
        }

        /// <summary>
        /// 把_setvalue的值写入_dictParamItems里选择的参数模块对应的Itemvalue
        /// </summary>
        public void WriteParamValue()
        {
            // Updates the in-memory item only. Nothing is sent and CmdString is not touched, and
            // Setvalue is read as it stands at the moment of the call.
            _dictParamItems.ElementAt(_index).Value.Itemvalue = _setvalue;
        }
        /// <summary>
        /// 把setvalue的值写入_dictParamItems里选择的参数模块对应的Itemvalue
        /// </summary>
        /// <param name="setvalue"></param>
        public void WriteParamValue(string setvalue)
        {
            // Works like the parameterless overload but takes the value from the argument and
            // leaves Setvalue as it was, so the stored item value and the pending set text can
            // differ afterwards.
            _dictParamItems.ElementAt(_index).Value.Itemvalue = setvalue;
        }
        /// <summary>
        /// 选择不同语言的提示
        /// </summary>
        /// <param name="language"></param>
        /// <param name="step"></param>
        /// <returns></returns>
        public string GetSetNote(Language language, ParamSetStep step)
        {
            // The step is recorded first, before any lookup or dialog, so CurrSetStep changes even
            // when the rest of the method throws or returns an empty note.
            CurrSetStep = step;
            int langIdx = 0;  //语言索引.默认取参数项多语言数组的第一个元素值

            #region 获得语言索引
            // Only CHS and EN are mapped. Any other Language keeps index 0 for the caption, and
            // because every inner switch below also handles only CHS and EN, the note for such a
            // language stays empty.
            switch (language)
            {
                // Index 0 selects the first entry of the item's MultiLanguage array for the dialog
                // caption.
                case Language.CHS:  
                    langIdx = 0;
                    break;
                // Index 1 selects the second entry, so the item must carry at least two language
                // entries for an EN caption.
                case Language.EN:
                    langIdx = 1;
                    break;
            }
            #endregion
            // The title is only the caption of the failure dialogs; with an empty list (PreB49) or
            // an index outside it there is no item and the caption stays empty.
            string title = _dictParamItems.ElementAtOrDefault(_index).Value?.MultiLanguage[langIdx];
            // Empty is also the final result for Invalid, for a step with no case, and for an
            // unmapped language.
            string strnote = string.Empty;
            switch (step)
            {
                // Ready, Disconnect and Offline ignore Parallel, Addr and the result flags, and
                // give one fixed text per language.
                case ParamSetStep.Ready:
                    switch (language)
                    {
                        case Language.CHS:
                            strnote = "就绪.";
                            break;
                        case Language.EN:
                            strnote = "Ready.";
                            break;
                    }
                    break;
                // Disconnect and Offline are separate steps with different wording, so callers
                // choose which one applies.
                case ParamSetStep.Disconnect:
                    switch (language)
                    {
                        case Language.CHS:
                            strnote = "设备未连接.";
                            break;
                        case Language.EN:
                            strnote = "The device is disconnected.";
                            break;
                    }
                    break;
                case ParamSetStep.Offline:
                    switch (language)
                    {
                        case Language.CHS:
                            strnote = "所选设备未在线.";
                            break;
                        case Language.EN:
                            strnote = "The device selected is offline.";
                            break;
                    }
                    break;
                // Invalid returns the empty note and shows no dialog in either language.
                case ParamSetStep.Invalid:
                    break;
                // With Parallel true and Addr 2 the English note is "Battery Module3: is setting
                // parameter..."; with Parallel false the address is left out.
                case ParamSetStep.Setting:
                    switch (language)
                    {
                        case Language.CHS:
                            // The ternary picks the per-unit form only when Parallel is true; no
                            // result flag is read before the operation.
                            strnote = _bparallel == true ? "电池组单元" + (_addr + 1) + ": 正设置参数..." : "电池组单元正设置参数...";
                            break;
                        case Language.EN:
                            strnote = _bparallel == true ? "Battery Module" + (_addr + 1) + ": is setting parameter..." : "Battery Module is setting parameter...";
                            break;
                    }
                    break;
                // Uses the unit index held by BMS plus one, not Addr, and ignores Parallel. For
                // example, a CurrSettingDevice of 0 gives unit 1.
                case ParamSetStep.GroupSetting:
                    switch (language)
                    {
                        case Language.CHS:
                            // BMS must be assigned, or this line throws before any note is
                            // produced.
                            strnote = "电池组单元" + (BMS.CurrSettingDevice + 1) + ": 正设置参数...";
                            break;
                        case Language.EN:
                            strnote = "Battery Module" + (BMS.CurrSettingDevice + 1) + ": is setting parameter...";
                            break;
                    }
                    break;
                // Reads the Set flag, so the outcome must already be stored when this step is
                // requested. On success the note is only returned. On failure it is returned and
                // also shown in a modal message box with the item caption as title, which blocks
                // until the user closes it, so each call with a false flag shows a new dialog.
                case ParamSetStep.AfterSetting:
                    switch (language)
                    {
                        case Language.CHS:
                            // A missing Set key throws KeyNotFoundException here rather than
                            // falling back to failure.
                            if (_dictParamOperationResult[ParamOperationType.Set])
                            {
                                strnote = _bparallel == true ? "电池组单元" + (_addr + 1) + ": 设置参数设置成功." : "电池组单元参数设置成功.";
                            }
                            else
                            {
                                strnote = _bparallel == true ? "电池组单元" + (_addr + 1) + ": 设置参数设置失败." : "电池组单元参数设置失败.";
                                // Shown with the asterisk icon and a single OK button; the dialog
                                // text is the same string this method returns.
                                MessageBox.Show(strnote, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                            break;
                        case Language.EN:
                            // Same decision as the Chinese branch, with the per-unit or generic
                            // English wording.
                            if (_dictParamOperationResult[ParamOperationType.Set])
                            {
                                strnote = _bparallel == true ? "Battery Module" + (_addr + 1) + ": Parameter setting is succcessful." : "Parameter setting is successful.";
                            }
                            else
                            {
                                strnote = _bparallel == true ? "Battery Module" + (_addr + 1) + ": Parameter setting is failed." : "Parameter setting is failed.";
                                MessageBox.Show(strnote, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                            break;
                    }
                    break;
                // The group result comes from BMS, not from the local flags. When
                // AllParameterSetSuccess is false, the note embeds ParaSetFailDevice as its text
                // form, without adding one, unlike the Addr-based notes.
                case ParamSetStep.AfterGroupSet:
                    switch (language)
                    {
                        case Language.CHS:
                            // Success shows no dialog and names no unit.
                            if (BMS.AllParameterSetSuccess)
                            {
                                strnote = "所有电池组单元参数设置成功.";
                            }
                            else
                            {
                                // The failed-device value is inserted between fixed texts exactly
                                // as BMS reports it.
                                strnote = "电池组单元: " + BMS.ParaSetFailDevice + " 参数设置失败.";
                                MessageBox.Show(strnote, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                            break;
                        case Language.EN:
                            if (BMS.AllParameterSetSuccess)
                            {
                                strnote = "All Battery Modules Parameter setting is successful.";
                            }
                            else
                            {
                                strnote = "Battery Module: " + BMS.ParaSetFailDevice + " Parameter setting is failed.";
                                MessageBox.Show(strnote, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                            break;
                    }
                    break;
                // This is a nested conditional. Parallel true with IsOnline true gives the
                // per-unit refreshing text, Parallel true with IsOnline false gives the per-unit
                // offline text, and Parallel false gives the generic refreshing text whatever
                // IsOnline holds. For Addr 1 and an offline unit the English note is "Battery
                // Module2: is offline."
                case ParamSetStep.BeforeRefresh:
                    switch (language)
                    {
                        case Language.CHS:
                            strnote = _bparallel == true ? IsOnline == true ? "电池组单元" + (_addr + 1) + ": 正刷新参数列表..." : "电池组单元" + (_addr + 1) + ":不在线." : "电池组单元正刷新参数列表...";
                            break;
                        case Language.EN:
                            strnote = _bparallel == true ? IsOnline == true ? "Battery Module" + (_addr + 1) + ":parameter list is refreshing..." : "Battery Module" + (_addr + 1) + ": is offline." : "Parameter list is refreshing...";
                            break;
                    }
                    break;
                // There are four outcomes per language: Parallel chooses per-unit or generic
                // wording, and the Refresh flag chooses success or failure. Only the failure texts
                // raise the dialog.
                case ParamSetStep.Refresh:
                    switch (language)
                    {
                        case Language.CHS:
                            // Parallel is tested before the flag, so the same flag value yields
                            // different wording depending on the mode.
                            if (_bparallel)
                            {
                                if (_dictParamOperationResult[ParamOperationType.Refresh])
                                {
                                    strnote = "电池组单元" + (_addr + 1) + ":参数列表刷新成功.";
                                }
                                else
                                {
                                    // On failure the note for Addr 0 reads "电池组单元1:参数列表刷新失败." and
                                    // the dialog repeats it.
                                    strnote = "电池组单元" + (_addr + 1) + ":参数列表刷新失败.";
                                    MessageBox.Show(strnote, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                if (_dictParamOperationResult[ParamOperationType.Refresh])
                                {
                                    strnote = "电池组单元刷新参数列表成功.";
                                }
                                else
                                {
                                    strnote = "电池组单元刷新参数列表失败.";
                                    MessageBox.Show(strnote, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            break;
                        case Language.EN:
                            // English mirror of the Chinese branch above, with the same flag and
                            // mode tests.
                            if (_bparallel)
                            {
                                if (_dictParamOperationResult[ParamOperationType.Refresh])
                                {
                                    strnote = "Battery Module" + (_addr + 1) + ": Parameter list refreshes successfully.";
                                }
                                else
                                {
                                    strnote = "Battery Module" + (_addr + 1) + ": Fail to refresh parameter list.";
                                    MessageBox.Show(strnote, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                if (_dictParamOperationResult[ParamOperationType.Refresh])
                                {
                                    strnote = "Parameter list refresh successfully.";
                                }
                                else
                                {
                                    strnote = "Fail to refresh parameter list.";
                                    MessageBox.Show(strnote, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            break;
                    }
                    break;
                // Like the other before-steps this only announces the operation; no flag is read
                // and no dialog is shown.
                case ParamSetStep.BeforeSave:
                    switch (language)
                    {
                        case Language.CHS:
                            strnote = _bparallel == true ? "电池组单元" + (_addr + 1) + ": 正保存当前参数列表值..." : "电池组单元正保存当前参数列表值...";
                            break;
                        case Language.EN:
                            strnote = _bparallel == true ? "Battery Module" + (_addr + 1) + ": is saving current parameter list value..." : "Battery Module is saving current parameter list value......";
                            break;
                    }
                    break;
                // Same shape as Refresh but keyed on the Save flag: Parallel chooses the wording,
                // and only a false flag shows the dialog.
                case ParamSetStep.Save:
                    switch (language)
                    {
                        case Language.CHS:
                            if (_bparallel)
                            {
                                // A missing Save key throws KeyNotFoundException instead of being
                                // treated as failure.
                                if (_dictParamOperationResult[ParamOperationType.Save])
                                {
                                    strnote = "电池组单元" + (_addr + 1) + ": 已保存当前参数列表值.";
                                }
                                else
                                {
                                    strnote = "电池组单元" + (_addr + 1) + ": 保存当前参数列表值失败.";
                                    MessageBox.Show(strnote, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                if (_dictParamOperationResult[ParamOperationType.Save])
                                {
                                    strnote = "电池组单元已保存当前参数列表值.";
                                }
                                else
                                {
                                    strnote = "电池组单元保存当前参数列表值失败.";
                                    MessageBox.Show(strnote, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            break;
                        case Language.EN:
                            // English per-unit and generic branches follow the same flag test as
                            // the Chinese ones.
                            if (_bparallel)
                            {
                                if (_dictParamOperationResult[ParamOperationType.Save])
                                {
                                    strnote = "Battery Module" + (_addr + 1) + ": has saved current parameter list value.";
                                }
                                else
                                {
                                    strnote = "Battery Module" + (_addr + 1) + "Fail to save current parameter list value.";
                                    MessageBox.Show(strnote, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                if (_dictParamOperationResult[ParamOperationType.Save])
                                {
                                    strnote = "Battery Module has saved current parameter list value.";
                                }
                                else
                                {
                                    strnote = "Battery Module fail to save current parameter list value";
                                    MessageBox.Show(strnote, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            break;
                    }
                    break;
                // Announces the restore before it runs; Parallel alone chooses per-unit or generic
                // wording.
                case ParamSetStep.BeforeDefault:
                    switch (language)
                    {
                        case Language.CHS:
                            strnote = _bparallel == true ? "电池组单元" + (_addr + 1) + ": 正恢复默认参数列表..." : "电池组单元正恢复默认参数列表...";
                            break;
                        case Language.EN:
                            strnote = _bparallel == true ? "Battery Module" + (_addr + 1) + ": is restoring parameter list value..." : "Battery Module is restoring parameter list value...";
                            break;
                    }
                    break;
                // Reads the Default flag. Unlike its siblings, this inner switch has an explicit
                // default label, which still leaves the note empty for other languages.
                case ParamSetStep.Default:
                    switch (language)
                    {
                        case Language.CHS:
                            if (_bparallel)
                            {
                                // A false Default flag, including the initial seed value, leads to
                                // the failure dialog.
                                if (_dictParamOperationResult[ParamOperationType.Default])
                                {
                                    strnote = "电池组单元" + (_addr + 1) + ": 恢复默认参数成功.";
                                }
                                else
                                {
                                    strnote = "电池组单元" + (_addr + 1) + ": 恢复默认参数失败.";
                                    MessageBox.Show(strnote, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                if (_dictParamOperationResult[ParamOperationType.Default])
                                {
                                    strnote = "电池组单元恢复默认参数成功.";
                                }
                                else
                                {
                                    strnote = "电池组单元恢复默认参数失败.";
                                    MessageBox.Show(strnote, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            break;
                        case Language.EN:
                            // English counterpart, keyed on the same Default flag.
                            if (_bparallel)
                            {
                                if (_dictParamOperationResult[ParamOperationType.Default])
                                {
                                    strnote = "Battery Module" + (_addr + 1) + ": restores parameter list successful.";
                                }
                                else
                                {
                                    strnote = "Battery Module" + (_addr + 1) + "fail to restore parameter list.";
                                    MessageBox.Show(strnote, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                if (_dictParamOperationResult[ParamOperationType.Default])
                                {
                                    strnote = "Battery Module restores parameter list successful.";
                                }
                                else
                                {
                                    strnote = "Battery Module fail to restore parameter list.";
                                    MessageBox.Show(strnote, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                // Announcement before reading the list; no flag is read and no dialog is shown.
                case ParamSetStep.BeforeLoad:
                    switch (language)
                    {
                        case Language.CHS:
                            strnote = _bparallel == true ? "电池组单元" + (_addr + 1) + ": 正获取参数列表..." : "电池组单元正获取参数列表...";
                            break;
                        case Language.EN:
                            strnote = _bparallel == true ? "Battery Module" + (_addr + 1) + ": is getting parameter list..." : "Battery Module is getting parameter list...";
                            break;
                    }
                    break;
                // Load reads no result flag and never shows a dialog; it returns the success
                // wording in every case.
                case ParamSetStep.Load:
                    switch (language)
                    {
                        case Language.CHS:
                            // With Parallel false the address is omitted, even though a load
                            // command built by GetCmdString always carries it.
                            strnote = _bparallel == true ? "电池组单元" + (_addr + 1) + ": 获取参数列表成功." : "电池组单元获取参数列表成功.";
                            break;
                        case Language.EN:
                            strnote = _bparallel == true ? "Battery Module" + (_addr + 1) + ": gets parameter list successfully." : "Battery Module gets parameter list successfully.";
                            break;
                    }
                    break;
                // CurrLoad always names the unit by Addr + 1, even when Parallel is false; for
                // example, Addr 0 gives "Battery Module1: parameter list information."
                case ParamSetStep.CurrLoad:
                    switch (language)
                    {
                        case Language.CHS:
                            strnote = "电池组单元" + (_addr + 1) + ": 参数列表信息.";
                            break;
                        case Language.EN:
                            strnote = "Battery Module" + (_addr + 1) + ": parameter list information.";
                            break;
                    }
                    break;
            }
            // The returned note is the same text any dialog above displayed, and callers receive
            // it whether or not a dialog was shown.
            return strnote;
        } 
        #endregion

        #region 枚举 
        /// <summary>
        /// 设置提示 设置、刷新、保存、恢复默认
        /// </summary>
        public enum ParamSetStep
        {
            /// <summary>
            /// 就绪
            /// </summary>
            Ready = 0,
            /// <summary>
            /// 参数列表为空，无效设置
            /// </summary>
            Invalid = 1,
            /// <summary>
            /// 设备未连接
            /// </summary>
            Disconnect = 2,
            /// <summary>
            /// 设备不在线
            /// </summary>
            Offline = 3,
            /// <summary>
            /// 设置参数：当将要点击设置按钮，开始设置参数时
            /// </summary>
            Setting = 4,
            /// <summary>
            /// 设置参数：当点击设置按钮后，得到设置结果
            /// </summary>
            AfterSetting = 5,
            /// <summary>
            /// 刷新参数：当将要点击刷新按钮，开始刷新参数时
            /// </summary>
            BeforeRefresh = 6,
            /// <summary>
            /// 刷新参数：当点击刷新按钮后，得到刷新参数列表后
            /// </summary>
            Refresh = 7,
            /// <summary>
            /// 读取参数：当将要点击读取按钮，开始刷新参数时
            /// </summary>
            BeforeLoad = 8,
            /// <summary>
            /// 读取参数：当点击读取按钮后，得到读取参数列表后
            /// </summary>
            Load = 9,
            /// <summary>
            /// 保存参数：当将要点击保存按钮，开始保存参数时
            /// </summary>
            BeforeSave = 10,
            /// <summary>
            /// 保存参数，当点击保存按钮后，得到保存参数结果，获得结果
            /// </summary>
            Save = 11,
            /// <summary>
            /// 恢复默认参数，当将要点击恢复默认按钮，开始恢复默认参数时
            /// </summary>
            BeforeDefault = 12,
            /// <summary>
            /// 恢复默认参数，当点击恢复默认按钮后，获得恢复默认参数结果
            /// </summary>
            Default = 13,
            /// <summary>
            /// 读取参数后的当前提示
            /// </summary>
            CurrLoad = 14,
            /// <summary>
            /// 开始设置组参数
            /// </summary>
            GroupSetting = 15,
            /// <summary>
            /// 设置组参数后的结果提示
            /// </summary>
            AfterGroupSet = 16
        }
        /// <summary>
        /// 参数设置类型
        /// </summary>
        public enum ParamSetType
        {
            /// <summary>
            /// 设置
            /// </summary>
            Setting,
            /// <summary>
            /// 刷新
            /// </summary>
            Refresh,
            /// <summary>
            /// 读取
            /// </summary>
            Load,
            /// <summary>
            /// 保存
            /// </summary>
            Save,
            /// <summary>
            /// 恢复默认
            /// </summary>
            Default
        }
        #endregion
    }
}

/*
 * Defines the battery-monitoring display layer. It has an event-args type for one alarm, which
 * carries the alarm's level, source, module, name, description and creation time. It has a record
 * of one module's readings, held entirely as strings. It also has two static lookup classes.
 * BatDictionary fills fixed tables in its static constructor; its getters map status codes to
 * Chinese labels, alarm levels, event sources and sensor or source descriptions, and fall back to
 * the input, -1, UnKnown or "未知" when a key is missing. MultiLanguage maps keys to two-element
 * English/Chinese arrays chosen by a Language value. Each class fills its tables once on first use
 * and only reads them afterward, so no setup call is needed.
 */
using System;
using System.Collections.Generic;
using Ralnovex.Battery;

namespace Ralnovex.Battery
{
    /// <summary>
    /// Holds one alarm occurrence. Every field is public and writable, so a receiver can change the
    /// values after construction.
    /// </summary>
    public class BatteryEventArgs : EventArgs
    {
        public EventSource EventSource;

        public int Level ;
        public string ModuleIndex ;
        public string strEventName ;
        public string EventDescrib ;
        /// <summary>
        /// Set from DateTime.Now, so it holds local time, not UTC, at the moment the constructor
        /// ran.
        /// </summary>
        public DateTime dt;
		/// <summary>
		/// 新建实例
		/// </summary>
		/// <param name="level">告警级别</param>
		/// <param name="eSource">告警来源</param>
		/// <param name="ModuleIndex">告警模组编号</param>
		/// <param name="eventName">告警名称</param>
		/// <param name="eDescrib">告警描述</param>
		public BatteryEventArgs(int level, EventSource eSource, string ModuleIndex, string eventName, string eDescrib)
        {
            Level = level;
            // The parameter has the same name as the field, so the "this." qualifier is required;
            // without it the parameter would be assigned to itself and the field would stay null.
            this.ModuleIndex = ModuleIndex;
            EventSource=eSource;
            strEventName = eventName;
            EventDescrib = eDescrib;
            dt = DateTime.Now;
        }
    }

    /// <summary>
    /// Every reading is kept as a string, so placeholder text such as "-" can sit where a number
    /// will later appear.
    /// </summary>
    public class PwrsData
    {

        public string nIndex;            //序号  
        public string Voltage;	        //Unit: 0.001V
        public string Current;	        //Unit: 0.1A
        public string Temperature;      //Unit: 0.1C
        public string TempLow;
        public string TempHigh;
        public string VolLow;
        public string VolHigh;
        public string BaseStatus;       //高16位当前电流方向，低16位bit0~14Reserved，bit15(1放电)
        public string VolStatus;        //电压告警状态：高16位：电压具体过压情况,低16位：0正常，1高于上限，2低于下限，3过压，5高压告警，6低压告警
        public string CurrStatus;       //电流告警状态：高16位：电流具体过流情况；0 - 3 - DOC, 4 - 7 - DOC Alarm, 8 - 11 - COC, 12 - 15 - COC Alarm
        //                                  低16位：0正常，1高于上限，2低于下限，3过压，4过流，5高流告警，6低流告警
        public string TempStatus;       //温度告警状态：高16位：温度具体过温情况  低16位：0正常，1高于上限，2低于下限
        public string Percent;          //Unit: %
        public string CurrLimit;
        public string Time;
        public string B_V_St;
        public string B_T_St1;
        public string B_T_St2;
        /// <summary>
        /// Every field starts as "-" except BaseStatus, which starts as "Absent", so a fresh
        /// instance shows a module with no data yet.
        /// </summary>
        public PwrsData()
        {
            nIndex = "-";
            Voltage = "-";          
            Current = "-";
            Temperature = "-";
            TempLow = "-";
            TempHigh = "-";
            VolLow = "-";
            VolHigh = "-";
            BaseStatus = "Absent";
            VolStatus = "-";
            CurrStatus = "-";
            TempStatus = "-";
            Percent = "-";
            CurrLimit = "-";
            Time = "-";
            B_V_St = "-";
            B_T_St1 = "-";
            B_T_St2 = "-";
        }
    }
    // 数据字典 -- 用于进行信息显示
    public static class BatDictionary
    {
        /// <summary>
        /// Static field initializers run before this body even though the fields are declared below
        /// it, so every dictionary exists here. In each table row, column 0 is the key and column 1
        /// is the value. Dictionary.Add throws on a duplicate key, which would fail the type
        /// initializer and make every later use of BatDictionary throw TypeInitializationException.
        /// </summary>
        static BatDictionary()
        {
            // 系统电池组状态汉化对应表
            string[,] arryOfChsName = {	{"Idle", "搁置"}, {"Charge", "充电"},{"Dischg", "放电"},{"SysError","系统错误"},
									{"Normal","正常"},{"OV","过压保护"},{"High","高压告警"},{"Low","低压告警"},{"UV","欠压保护"},{"Sleep","关机电压"},{"SC","短路保护"},{"DOC","放电过流保护"},
									{"DOCAlm","放电过流告警"},{"COC","充电过流保护"}, {"COCAlm","充电过流告警"},{"ON","开"},{"OFF","关"},{"Unknown","未知状态"},
									{"Mon","周一"},{"Tue","周二"},{"Wed","周三"},{"Thu","周四"},{"Fri","周五"},{"Sat","周六"},{"Sun","周日"},{"day","按天"},{"week","按周"},{"month","按月"}};
            _batDictChsName.Clear();
            for (int i = 0; i < arryOfChsName.GetLength(0); i++)
            {
                // Keys use the default case-sensitive string comparison, so "idle" does not match
                // "Idle" and falls through to the raw-input fallback in GetChsName.
                _batDictChsName.Add(arryOfChsName[i, 0], arryOfChsName[i, 1]);
            }

            // 电池组容量状态汉化对应表
            string[,] arryOfSocDic = {			
									{"Normal","容量正常"},{"Low","容量低告警"},{"Full","容量正常"},{"Unknown","未知状态"}};
            // "Normal" and "Full" both map to "容量正常", so a caller cannot tell these two states
            // apart from the returned text alone.
            _batDictSoc.Clear();
            for (int i = 0; i < arryOfSocDic.GetLength(0); i++)
            {
                _batDictSoc.Add(arryOfSocDic[i, 0], arryOfSocDic[i, 1]);
            }

            // 电池组温度状态汉化对应表
            string[,] arryOfTemprName = {	{"OT","过温保护"}, {"UT","欠温保护"},{"High","高温告警"},{"Low","低温告警"},
										{"Normal","正常"},{"Unknown","未知状态"}};
            _batDictTmepr.Clear();
            for (int i = 0; i < arryOfTemprName.GetLength(0); i++)
            {
                _batDictTmepr.Add(arryOfTemprName[i, 0], arryOfTemprName[i, 1]);
            }

            // Note： 实际电池组的告警等级为特例，只针对内部遥信状态，此处为界面显示的告警级别，请勿变更
            object[,] arryOfEventLevel = {{"Idle",0}, {"Charge",0},{"Dischg",0},{"SysError",2},{"Normal",0},{"OV",2},
										{"High",1},{"Low",1},{"UV",2},{"Sleep",2},{"SC",2},{"DOC",2},{"DOCAlm",1},{"COC",2},
										{"COCAlm",1},{"OT",2},{"UT",2},{"LT",1},{"HT",1},{"Unknown",2}};
            // Names fall into three levels. Level 0 covers Idle, Charge, Dischg and Normal. Level
            // 1 covers High, Low, DOCAlm, COCAlm, LT and HT. Level 2 covers every other entry,
            // Unknown included. One level serves each name whatever table the name came from.
            _batDictEventLevel.Clear();
            for (int i = 0; i < arryOfEventLevel.GetLength(0); i++)
            {
                // The unboxing cast works only because every number literal in the table is boxed
                // as int; a row holding 1L or "1" would throw InvalidCastException here.
                _batDictEventLevel.Add((string)arryOfEventLevel[i, 0], (int)arryOfEventLevel[i, 1]);
            }


            // 模组告警来源对应表
            object[,] arryOfMdlEventSource = {{0,EventSource.ModuleSoc},{1,EventSource.ModuleBasic},
                                              {2,EventSource.ModuleCurrent},{3,EventSource.ModuleVoltage},
                                              {4,EventSource.ModuleTemperature}};
            // Indexes 0 to 4 map to the five module sources; GetMdlEventSource returns UnKnown for
            // any other index.
            _batDictEventSource.Clear();
            for (int i = 0; i < arryOfMdlEventSource.GetLength(0); i++)
            {
                _batDictEventSource.Add((int)arryOfMdlEventSource[i, 0], (EventSource)arryOfMdlEventSource[i, 1]);
            }


            // Keys are decimal text rather than ints, so lookup needs an exact string match: "32"
            // is found, but "032" or " 32" returns the input unchanged.
            string[,] arryOfMdlEventSensor = {{"0","Normal"},{"1","Input reverse"},{"2","Input over voltage"},
                                              {"32","temperature sensor"},{"64","voltage sensor"}};
            for (int i = 0; i < arryOfMdlEventSensor.GetLength(0); i++)
            {
                _batDictEventSensor.Add( arryOfMdlEventSensor[i, 0], arryOfMdlEventSensor[i, 1]);
            }

            // The numbering here differs from the event-source table. For example, 1 gives
            // ModuleBasic from GetMdlEventSource but "voltage state" from GetEventChsSource, so
            // callers must not reuse one index for both.
            object[,] arryOfChsSource = {
                                      {0,"basic state"}, {1,"voltage state"},
                                      { 2, "current state" }, { 3, "temperature state" }
                                  };
            for (int i = 0; i < arryOfChsSource.GetLength(0); i++)
            {
                _batDictchsSource.Add((int)arryOfChsSource[i, 0], (string)arryOfChsSource[i, 1]);
            }
        }

        static Dictionary<string, string> _batDictChsName = new Dictionary<string, string>();
        static Dictionary<string, string> _batDictSoc = new Dictionary<string, string>();
        static Dictionary<string, string> _batDictTmepr = new Dictionary<string, string>();
        static Dictionary<string, int> _batDictEventLevel = new Dictionary<string, int>();
        static Dictionary<int, EventSource> _batDictEventSource = new Dictionary<int, EventSource>();
        static Dictionary<string, string> _batDictEventSensor = new Dictionary<string, string>();
        static Dictionary<int, string> _batDictchsSource = new Dictionary<int, string>();


        /// <summary> 根据输入的name得到相应的中文名 </summary>
        public static string GetChsName(string str)
        {
            // On a miss TryGetValue writes null into strName, so the initial value does not
            // survive; the explicit else returns the input instead. A null argument makes
            // TryGetValue throw ArgumentNullException. For example, "DOC" gives "放电过流保护", while
            // "OT" comes back as "OT" because it appears only in the temperature table.
            string strName = str;

            if (_batDictChsName.TryGetValue(str, out strName))
            {
                return strName;
            }
            else
            {
                return str;
            }
        }

        /// <summary> 根据输入的name得到相应的中文名 </summary>
        public static string GetChsSocState(string str)
        {
            // The same key means different things per table: "Low" gives "容量低告警" here but "低压告警"
            // from GetChsName.
            string strName = str;

            if (_batDictSoc.TryGetValue(str, out strName))
            {
                return strName;
            }
            else
            {
                return str;
            }
        }


        /// <summary> 根据输入的name得到相应的中文名 </summary>
        public static string GetChsTemprName(string str)
        {
            // For example, "High" gives "高温告警" here, while GetChsName("High") gives "高压告警".
            string strName = str;

            if (_batDictTmepr.TryGetValue(str, out strName))
            {
                return strName;
            }
            else
            {
                return str;
            }
        }


        /// <summary> 根据输入的name得到相应的告警级别 </summary>
        public static int GetEventLevel(string str)
        {
            // -1 falls outside the 0 to 2 range the table uses, so callers can tell an unmapped
            // name apart. For example, "LT" gives 1, while "Full", present only in the capacity
            // table, gives -1.
            int level = 0;

            if (_batDictEventLevel.TryGetValue(str, out level))
            {
                return level;
            }
            else
            {
                return -1;
            }
        }

        /// <summary> 根据输入的编号得到相应的告警来源 </summary>
        public static EventSource GetMdlEventSource(int n)
        {
            // The out parameter overwrites this initial value on a miss, so the else branch is
            // what yields UnKnown.
            EventSource eSource = EventSource.UnKnown;

            if (_batDictEventSource.TryGetValue(n, out eSource))
            {
                return eSource;
            }
            else
            {
                return EventSource.UnKnown;
            }
        }


        /// <summary> 根据输入的编号得到相应的传感器描述 </summary>
        public static string GetEventSensor(string str)
        {
            // An unmatched sensor code is returned as given, so the raw number text is shown
            // instead of a description.
            string strName = str;

            if (_batDictEventSensor.TryGetValue(str, out strName))
            {
                return strName;
            }
            else
            {
                return str;
            }
        }
        /// <summary> 根据输入的编号得到相应的状态来源名称 </summary>
        public static string GetEventChsSource(int n)
        {
            // Unlike the string-keyed getters, a miss here returns the fixed text "未知" rather than
            // echoing the input, because the input is an int.
            string strName = "未知";

            if (_batDictchsSource.TryGetValue(n, out strName))
            {
                return strName;
            }
            else
            {
                return "未知";
            }
        }

    }

    /// <summary>
    /// 多语言支持类
    /// 提供对不同语言信息字符串的提供
    /// </summary>
    public static class MultiLanguage
    {
        /// <summary>
        /// 支持的语言数量
        /// </summary>
        public const int LanguageCount = 2;
        /// <summary>
        /// Each value array holds English text at index 0 and Chinese at index 1. Its length
        /// matches LanguageCount, but the getters select the index through a switch and do not read
        /// that constant.
        /// </summary>
        static Dictionary<string, string[]> _batDictName = new Dictionary<string, string[]>();
        static Dictionary<string, string[]> _batTemprDictName = new Dictionary<string, string[]>();

        /// <summary>
        /// Runs once before first use. Dictionary.Add makes any duplicate key fail the whole type
        /// initializer. Status names without an entry here, such as "COC" or "COCAlm", make GetName
        /// throw KeyNotFoundException instead of falling back.
        /// </summary>
        static MultiLanguage()
        {
            _batDictName.Add("cell", new string[] { "Cell", "电芯" });

            _batDictName.Add("tempr", new string[] { "Temperature", "温度" });

            _batDictName.Add("module", new string[] { "Module", "电池模组" });


            // 电池组名
            _batDictName.Add("Idle", new string[] { "Idle", "搁置" });
            _batDictName.Add("Charge", new string[] { "Charge", "充电" });
            _batDictName.Add("Dischg", new string[] { "Dischg", "放电" });
            _batDictName.Add("SysError", new string[] { "SysError", "系统错误" });

            _batDictName.Add("Normal", new string[] { "Normal", "正常" });
            _batDictName.Add("OV", new string[] { "OV", "过压保护" });
            _batDictName.Add("High", new string[] { "High", "高压告警" });
            _batDictName.Add("Low", new string[] { "Low", "低压告警" });
            _batDictName.Add("UV", new string[] { "UV", "欠压保护" });
            _batDictName.Add("Sleep", new string[] { "Sleep", "关机电压" });
            _batDictName.Add("SC", new string[] { "SC", "短路保护" });
            _batDictName.Add("DOC", new string[] { "DOC", "放电过流保护" });
            _batDictName.Add("DOCAlm", new string[] { "DOCAlm", "放电过流告警" });

            _batDictName.Add("connecting", new string[] { "Connecting to battery management system...", "正在连接到电池组管理系统...." });
            _batDictName.Add("connected", new string[] { "Connected to battery management system.", "已连接到电池组管理系统." });
            _batDictName.Add("disconnected", new string[] { "Disconnected from battery mangement system.", "已断开与电池组管理系统的连接." });
            _batDictName.Add("timeout", new string[] { "Timeout.", "超时." });
            _batDictName.Add("ready", new string[] { "Ready.", "就绪." });
            _batDictName.Add("busy", new string[] { "System is busy,please try it later.", "系统忙，请稍后再试." });
            _batDictName.Add("info", new string[] { "Information", "消息" });
            _batDictName.Add("warn", new string[] { "Warn", "告警" });
            _batDictName.Add("quit", new string[] { "Are you sure to quit?", "是否确定退出？" });
            _batDictName.Add("disconnect", new string[] { "Battery Module is disconnected", "设备未连接" });
            _batDictName.Add("offline", new string[] { "The selected module is offline", "所选电池组单元未在线" });
            _batDictName.Add("validinput", new string[] { "Please input valid value", "请输入合法的值" });
            _batDictName.Add("outrange", new string[] { "The input value is out of range", "输入值超出范围" });

            _batDictName.Add("ctrlwndname", new string[] { "Control Setting Window", "控制量设置窗口" });
            _batDictName.Add("functionname", new string[] { "Function Name", "功能名称" });
            _batDictName.Add("enablestate", new string[] { "Enable/Disable", "使能状态" });
            _batDictName.Add("dvlist_nodetip", new string[] { "Click to update module information.", "单击节点更新电池模组信息." });

            _batDictName.Add("paramwndname", new string[] { "Parameter Setting Window","参数设置窗口"});
            _batDictName.Add("paramname", new string[] { "Parameter Name", "参数名称" });
            _batDictName.Add("currentval", new string[] { "Current Value", "当前值" });
            _batDictName.Add("setval", new string[] { "Setting Value", "设置值" });
            _batDictName.Add("param_refreshtip", new string[] { "Click to refresh parameter list.", "单击刷新参数列表" });
            _batDictName.Add("param_defaulttip", new string[] { "Click to default parameter value.", "单击恢复默认参数." });
            _batDictName.Add("param_savetip", new string[] { "Click to save parameter value in Battery Module.", "单击保存参数以使得系统重启后仍然有效." });
            _batDictName.Add("param_rangetip", new string[] { "Select parameter range.", "选择参数设置范围" });
            _batDictName.Add("param_defaultrangetip", new string[] { "Use default parameter range.", "使用默认参数设置值范围" });
            _batDictName.Add("param_pylonrangetip", new string[] { "Use Ralnovex parameter range.", "使用Pylon参数设置值范围" });
            _batDictName.Add("param_defaultrange", new string[] { "Default parameter range.", "默认参数限值范围" });
            _batDictName.Add("param_pylonrange", new string[] { "Ralnovex parameter range.", "Pylon参数限值范围" });
            _batDictName.Add("setall", new string[] { "Set All", "设置所有" });
            _batDictName.Add("setbutton", new string[] { "Set Button", "设置按钮" });
            _batDictName.Add("setprogress", new string[] { "Setting Progress", "设置进度" });
            _batDictName.Add("settime", new string[] { "Time", "设置时间" });
            _batDictName.Add("note", new string[] { "Note", "说明" });
            _batDictName.Add("set", new string[] { "Set", "设置" });
            _batDictName.Add("moduleunit", new string[] { "Battery Module", "电池组单元" });
            _batDictName.Add("historydatasaved", new string[] { "History data is saved","历史数据已保存"});

            _batTemprDictName.Add("Normal", new string[] { "Normal", "正常" });
            _batTemprDictName.Add("High", new string[] { "High", "高温告警" });
            _batTemprDictName.Add("Low", new string[] { "Low", "低温告警" });
            _batTemprDictName.Add("UT", new string[] { "UT", "欠温保护" });
            _batTemprDictName.Add("OT", new string[] { "OT", "过温保护" });

            // The English and Chinese texts both end with a space, so whatever the caller appends
            // follows without extra spacing.
            _batDictName.Add("RS485setPass", new string[] { "The baudrate of RS485 is configurated to ", "波特率配置成功,波特率已配置为 " });
            _batDictName.Add("RS485setFail", new string[] { "Fail to configurate RS485 Port baudrate.", "波特率配置失败." });

        }

        /// <summary>
        /// 根据指定的语言得到相应的信息字符串
        /// </summary>
        /// <param name="language">语言种类</param>
        /// <param name="str">关键字字符串</param>
        /// <returns>指定语言的信息字符串</returns>
        public static string GetName(Language language, string str)
        {
            // Any Language value other than EN and CHS keeps n at 0 and gets English. A key that
            // is missing throws KeyNotFoundException, and a null key throws ArgumentNullException.
            // For example, GetName(Language.CHS, "ready") reaches index 1 and returns "就绪.".
            int n = 0;
            switch (language)
            {
                case Language.EN:
                    n = 0;
                    break;
                case Language.CHS:
                    n = 1;
                    break;
            }
            return _batDictName[str][n];
        }

        /// <summary>
        /// 根据指定的语言得到相应的信息字符串
        /// </summary>
        /// <param name="language">语言种类</param>
        /// <param name="str">关键字字符串</param>
        /// <returns>指定语言的信息字符串</returns>
        public static string GetTemprName(Language language, string str)
        {
            // Only five temperature keys exist. For "UT" and "OT" the English text equals the key,
            // and any other key throws KeyNotFoundException.
            int n = 0;
            switch (language)
            {
                case Language.EN:
                    n = 0;
                    break;
                case Language.CHS:
                    n = 1;
                    break;
            }
            return _batTemprDictName[str][n];
        }


    }

}

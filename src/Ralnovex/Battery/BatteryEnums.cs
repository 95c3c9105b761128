/*
 * Shared value sets for the battery console tool: firmware generation, interface language,
 * background task kinds, connection and update states, alarm sources, parameter and switch
 * operations, and the keys of switch and parameter items.
 */
namespace Ralnovex.Battery
{
    /// <summary>
    /// BMU固件版本：B49及之后/之前
    /// </summary>
    public enum VersionID
    {
        /// <summary>
        /// PostB49 is the default because it is the first member; PreB49 changes some built
        /// commands and lists, and for example a PreB49 BMUControls has no control items.
        /// </summary>
        PostB49,
        PreB49
    }

    /// <summary>
    /// 界面语言
    /// </summary>
    public enum Language
    {
        EN,
        CHS
    }

    /// <summary>
    /// 后台任务类型
    /// </summary>
    public enum TaskFlag
    {
        Connect,
        Disconnect,
        UpdateVersion,
        ReUpdateVersion,
        ScanModule,
        ConfigRS485Rate
    }

    /// <summary>
    /// 控制台连接状态
    /// </summary>
    public enum ConnectState
    {
        ConsoleDisconnected,
        ConsoleConnected,
        /// <summary>
        /// Set when an XModem transfer is abandoned; a finished transfer sets the state back to
        /// ConsoleConnected.
        /// </summary>
        LastUpdataError
    }

    /// <summary>
    /// 告警来源
    /// </summary>
    public enum EventSource
    {
        UnKnown,
        OnLine,
        OffLine,
        ModuleSoc,
        ModuleBasic,
        ModuleVoltage,
        ModuleCurrent,
        ModuleTemperature,
        CellVoltage,
        CellTemperature,
        Sensor,
        CycleAdded
    }

    /// <summary>
    /// 参数操作
    /// </summary>
    public enum ParamOperationType
    {
        Default,
        HasGot,
        Refresh,
        Save,
        Set
    }

    /// <summary>
    /// 开关量操作
    /// </summary>
    public enum ControlOperationType
    {
        CtrlHasGotten,
        ProtHasGotten,
        Default,
        Set,
        Refresh
    }

    /// <summary>
    /// 升级步骤
    /// </summary>
    public enum UpdateStep
    {
        /// <summary>
        /// Reported in this order through DoProcessOvertime: Start, DataClr, EEPRClr, one barcode
        /// step, Reset, then Complete and Disconnect; BacktoSystem, ErrorRetry and ConnectOvertime
        /// end a run early.
        /// </summary>
        Start,
        ConnectOvertime,
        BacktoSystem,
        ErrorRetry,
        DataClr,
        EEPRClr,
        WriteBarCode,
        WriteNoBarCode,
        Reset,
        Complete,
        Disconnect
    }

    /// <summary>
    /// 开关量项：顺序与BMUControls.InitializeBmuControls相同，C_CHG..C_CURRLIM为0..4
    /// </summary>
    public enum ControlType
    {
        /// <summary>
        /// Members serve as integer indexes: (int)P_POV is 5 and selects the pov protection, and
        /// index 1 selects the dfet control.
        /// </summary>
        C_CHG, C_DSG, C_BUZ, C_HET, C_CURRLIM,
        P_POV, P_PHV, P_PUV, P_PLV, P_POT, P_PHT, P_PUT, P_PLT,
        P_BOV, P_BHV, P_BUV, P_BLV, P_BOT, P_BHT, P_BUT, P_BLT,
        P_COC, P_COCA, P_DOC, P_DOCA, P_SC, P_BUZZ, P_SMARTRHG, P_SOCW
    }

    /// <summary>
    /// 参数项：顺序与BMUParameters.InitialBmuParams相同；英文名与中文名指向同一项
    /// </summary>
    public enum ParamType
    {
        电池组过压保护, 电池组过压保护解除, 电池组高压告警, 电池组高压告警解除, 电池组低压告警, 电池组低压告警解除,
        电池组欠压保护, 电池组欠压保护解除, 电池组关机电压,
        电芯过压保护, 电芯过压保护解除, 电芯高压告警, 电芯高压告警解除, 电芯低压告警, 电芯低压告警解除,
        电芯欠压保护, 电芯欠压保护解除, 电芯关机电压,
        充电过温保护, 充电过温保护解除, 充电高温告警, 充电高温告警解除, 充电低温告警, 充电低温告警解除,
        充电欠温保护, 充电欠温保护解除,
        放电过温保护, 放电过温保护解除, 放电高温告警, 放电高温告警解除, 放电低温告警, 放电低温告警解除,
        放电欠温保护, 放电欠温保护解除,
        充电过流保护, 充电过流告警, 充电过流告警解除, 放电过流保护, 放电过流告警, 放电过流告警解除,
        过流确认时间, 过流保护持续时间, 充电过流二级保护, 放电过流二级保护, 过流二级保护确认时间, 过流二级保护持续时间,
        短路保护, 短路确认时间, 短路保护持续时间, 最大限流充电电流,
        关机时间, 数据保存时间段, 数据保存间隔, 设备休眠时段, 设备休眠开启状态, 设备容量低告警值,
        /// <summary>
        /// These aliases share the numeric values of the Chinese items, so both spellings reach the
        /// same dictionary key.
        /// </summary>
        SHUTTIME = 关机时间,
        RECORD = 数据保存时间段,
        RECINV = 数据保存间隔,
        SLEEP = 设备休眠时段,
        SLEEPSW = 设备休眠开启状态,
        SOCW = 设备容量低告警值
    }
}

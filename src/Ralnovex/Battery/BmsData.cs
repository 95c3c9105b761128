/*
 * Plain data holders for battery management readings, with public fields and no behaviour.
 * DeviceInfo carries a device's identity and version text, ModuleData and CellData carry one
 * module's or one cell's readings with state text, CellSoh holds per-row SOH counts, HistoryData
 * holds one logged record, and RgxInfo has no members. Nothing here fills or checks these fields,
 * so each object is only as consistent as the code that sets it.
 */
namespace Ralnovex.Battery
{
    public class DeviceInfo
    {
        public string strModuleProducer = null; //设备厂家
        public string strDeviceName = null; //设备名称
        public string strBoardVersion = null;   //PCB板版本号
        public string strMainSoftVersion = null; //主板软件版本
        public string strSoftVersion = null; //模块软件版本
        public string strBootloaderVersion = null;  //Bootloader版本
        public string strCommVersion = null; //模块通讯协议版本
        public string strReleaseDate = null; //软件发布日期
        public string strBarcode = null;     //条码信息
        public string strSpecification = null; //电池规格信息
        public int nCellNumber = 0; //串数
        public string MaxDischgCurrent;     //最大放电电流
        public string MaxChgCurrent;        //最大充电电流
        /// <summary>
        /// Starts at -1 while the other numeric defaults are 0, so an address that was never set
        /// differs from address 0.
        /// </summary>
        public int ModuleAddress = -1;
    }

    public class ModuleData
    {
        public int Voltage;
        public int Current;
        public int Temperature;
        /// <summary>
        /// Kept as text here, whereas CellData.Soc is an int.
        /// </summary>
        public string Soc;
        public int Capacity;
        public string strBasicState;
        public string strVoltageState;
        public string strCurrentState;
        public string strTemperatureState;
        public string strSocState;
    }

    public class CellData
    {
        public int Voltage;
        public int Current;
        public int Temperature;
        public string Capacity;
        public int Soc;
        public string strVoltageState;
        public string strTemperatureState;
    }

    /// <summary>
    /// 电芯SOH计数：每一行SOH信息的计数，任一非零即为异常
    /// </summary>
    public class CellSoh
    {
        /// <summary>
        /// Not allocated here, so it stays null until assigned.
        /// </summary>
        public int[] SohCount;
        /// <summary>
        /// Not derived from SohCount by this class; whoever fills both must keep them in step with
        /// the rule in the summary.
        /// </summary>
        public bool IsUnNormal;
    }

    /// <summary>
    /// 一条历史数据记录
    /// </summary>
    public class HistoryData
    {
        public int nIndex;
        public string strTime;
        public int Voltage;
        public int Current;
        public int Temperature;
        public int TempLow;
        public int TempHigh;
        public uint VolLow;
        public uint VolHigh;
        public string BaseStatus;
        public string VolStatus;
        public string CurrStatus;
        public string TempStatus;
        public string Percent;
        public string strEvent;
    }

    /// <summary>
    /// 任务消息附带的电池信息（TaskMessage.RgxBatInfo）
    /// </summary>
    public class RgxInfo
    {
    }
}

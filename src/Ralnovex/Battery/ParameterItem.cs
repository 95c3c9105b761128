/*
 * Describes one settable parameter: its type, display name, command frame header and body, current
 * value, optional numeric limits and localized labels. The constructor sets everything except the
 * value, which starts as an empty string. Afterwards every property except MultiLanguage can be
 * reassigned, and the type has no accessor at all.
 */
namespace Ralnovex.Battery
{
    /// <summary>
    /// 参数项文本
    /// </summary>
    public class ParameterItem
    {
        /// <summary>
        /// Set only in the constructor and never exposed, so it cannot be read or changed from
        /// outside.
        /// </summary>
        private ParamType _paramtype;
        private string _itemName;  //项目名称
        private string _cmdHeader; //命令帧头信息
        private string _cmdBody;  //命令包信息
        private string _itemvalue;  //参数值
        /// <summary>
        /// The limits are only stored; this class neither checks Itemvalue against them nor
        /// requires LowLimit to be at most HighLimit.
        /// </summary>
        private bool _hasLimits;   //有没有上下网格数域
        private int _lowLimit;     //判断上下网格数值
        private int _highLimit;
        private string[] _multilanguage;    //多语言支持

        /// <summary>
        /// Passing no trailing strings gives multilanguage an empty array, not null; passing an
        /// existing array stores that same array.
        /// </summary>
        public ParameterItem(ParamType paramtype, string itemname, string cmdheader, string cmdbody, bool haslimits, int lowlimit, int highlimit, params string[] multilanguage)
        {
            _paramtype = paramtype;
            _itemName = itemname;
            _cmdHeader = cmdheader;
            _cmdBody = cmdbody;
            _itemvalue = string.Empty;
            _hasLimits = haslimits;
            _lowLimit = lowlimit;
            _highLimit = highlimit;
            _multilanguage = multilanguage;
        }
        public string Itemvalue
        {
            set { _itemvalue = value; }
            get { return _itemvalue; }
        }
        public string CmdHeader
        {
            set { _cmdHeader = value; }
            get { return _cmdHeader; }
        }
        public string CmdBody
        {
            set { _cmdBody = value; }
            get { return _cmdBody; }
        }
        public string ItemName
        {
            set { _itemName = value; }
            get { return _itemName; }
        }
        public bool HasLimits
        {
            set { _hasLimits = value; }
            get { return _hasLimits; }
        }
        public int LowLimit
        {
            set { _lowLimit = value; }
            get { return _lowLimit; }
        }

        public int HighLimit
        {
            set { _highLimit = value; }
            get { return _highLimit; }
        }

        /// <summary>
        /// Returns the stored array itself, so callers can overwrite its elements even though there
        /// is no setter.
        /// </summary>
        public string[] MultiLanguage
        {
            get { return _multilanguage; }
        }
    }
}

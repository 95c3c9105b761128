using System;
using System.IO;

namespace Ralnovex.Battery
{
    /// <summary>
    /// 数据存储：在后台线程写文件，写完后调用回调
    /// </summary>
    public class DataStorage
    {
        public IAsyncResult SaveTextData(string text, string path, AsyncCallback callback)
        {
            Action<string, string> write = File.WriteAllText;
            return write.BeginInvoke(path, text, callback, null);
        }
    }
}

using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Ralnovex.Battery
{
    /// <summary>
    /// 数据存储：在后台线程写文件，写完后调用回调
    /// </summary>
    public class DataStorage
    {
        /// <summary>
        /// The callback is posted to the caller's context (the window's thread), so it runs after
        /// the caller has stored the returned IAsyncResult.
        /// </summary>
        public IAsyncResult SaveTextData(string text, string path, AsyncCallback callback)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            Task task = Task.Run(() => File.WriteAllText(path, text));
            task.ContinueWith(t =>
            {
                if (context != null)
                    context.Post(state => callback(t), null);
                else
                    callback(t);
            });
            return task;
        }
    }
}

/*
 * Checks that SaveTextData writes the text to the given path in the background and then calls back
 * with the same IAsyncResult it returned, already completed.
 */
using System;
using System.IO;
using System.Threading;
using Ralnovex.Battery;
using Xunit;

namespace BmsUpdate.Tests
{
    public class DataStorageTests
    {
        [Fact]
        public void SaveTextDataWritesTheFileThenCallsBack()
        {
            string path = Path.GetTempFileName();
            using (ManualResetEvent called = new ManualResetEvent(false))
            {
                IAsyncResult result = null;
                // With no synchronization context the callback runs directly on the continuation
                // thread, so the wait below is needed before checking.
                SynchronizationContext.SetSynchronizationContext(null);
                IAsyncResult returned = new DataStorage().SaveTextData("log\r\nline", path, r => { result = r; called.Set(); });
                Assert.True(called.WaitOne(5000));
                Assert.Same(returned, result);
                Assert.True(returned.IsCompleted);
                Assert.Equal("log\r\nline", File.ReadAllText(path));
            }
            File.Delete(path);
        }
    }
}

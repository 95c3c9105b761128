using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace BmsUpdate.Tests
{
    /// <summary>
    /// Update_Window as Program.Main opens it, driven through its own controls. Connecting through
    /// the window would reach GetUpdatefile's MessageBox (no firmware folder beside the test host),
    /// so the serial jobs are tested on the worker.
    /// </summary>
    public class WindowTests
    {
        static T Field<T>(Form window, string name)
        {
            return (T) typeof(Update_Window).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
        }

        [Fact]
        public void WindowOpensWithItsTextsAndChecksThePort()
        {
            using (Update_Window window = new Update_Window())
            {
                window.Show();
                Application.DoEvents();
                TabControl tabs = Field<TabControl>(window, "tabControl1");
                Assert.Equal(new[] { "Update", "RS485" }, new[] { tabs.TabPages[0].Text, tabs.TabPages[1].Text });
                ComboBox port = Field<ComboBox>(window, "comboBox1"), rate = Field<ComboBox>(window, "comboBox2");
                Assert.Equal("115200", rate.Text);
                Assert.Equal(3, Field<ComboBox>(window, "comboBox3").Items.Count);
                Button connect = Field<Button>(window, "bn_Connect"), update = Field<Button>(window, "BnProgram");
                TextBox log = Field<TextBox>(window, "txb_log");

                port.Text = "";
                connect.PerformClick();
                Assert.Contains("Serialport parameter is invalid.", log.Text);

                Assert.False(update.Enabled);
                Assert.Equal("Connect", connect.Text);
            }
        }
    }
}

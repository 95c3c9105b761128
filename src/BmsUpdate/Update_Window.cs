/*
 * Runs a serial-port dialog that connects to a battery management system, sends it a firmware .bin
 * file and can poll module and cell readings. Each user action builds a TaskMessage that names a
 * TaskFlag and its callbacks, and hands it to the single MsgBackgroundWorker. The callbacks wrap
 * their control changes in Invoke so they run on the UI thread. The shared m_bms object carries
 * settings into tasks (port, rate, file path, RS485 rate) and results back out (connect state,
 * device info, cell data). Button captions act as state: the Connect/Disconnect and
 * Update/Retry/Complete texts decide which branch a click takes, and most actions first require a
 * successful connect.
 */
namespace BmsUpdate
{
    #region 使用的命名空间
    using System; //必须引用的一个命名空间
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data; //使用数据库相关的命名空间
    using System.Drawing;
    using System.Globalization;
    using System.IO; //使用输入输出相关的命名空间
    using System.Linq;
    using System.Resources;
    using System.Threading;
    using System.Windows.Forms;
    using Ralnovex.Battery;
    using Microsoft.Win32; //使用读取注册表相关的命名空间
    #endregion

    public class Update_Window : System.Windows.Forms.Form
    {
        // 定义了两个按钮，一个连接，一个是打开文件等按钮
        private System.Windows.Forms.Button bn_Connect;
        private System.Windows.Forms.ComboBox comboBox1;
        private ComboBox comboBox2;
        private System.Windows.Forms.Label lbl_portname;
        private Label label4;

        //定义了一个机器名称等的choose box
        private SplitContainer splitContainer1;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TextBox txb_log;
        private System.Windows.Forms.Button BnProgram;
        private TextBox tbxCheck;
        private Label label1;
        private TextBox tbxPktNum;
        private Button BnBrowse;
        private TextBox textBox2;
        private ProgressBar progressBar1;
        private Label label2;
        private TextBox tbxPath;
        private Label label6;
        private TabPage tabPage2;
        /// <summary>
        /// WinForms timer that ticks on the UI thread; Load sets it to 2000 ms, and num_Interval
        /// later sets it to its value in seconds times 1000.
        /// </summary>
        private System.Windows.Forms.Timer scan_timer;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripStatusLabel tlsStatuslbl;
        private Button bn_SetRS485Baudrate;
        private ComboBox comboBox3;
        private Label label10;
        private SplitContainer splitContainer2;
        private Label label8;
        private Label label7;
        private Label label5;
        private Label label3;
        private TextBox txb_volt;
        private TextBox txb_Capacity;
        private TextBox txb_Tempr;
        private TextBox txb_Curr;
        private DataGridView dataGridView1;
        private Label label9;
        private Button bn_startScan;
        private NumericUpDown num_Interval;
        private TabPage tabPage3;

        //后台任务处理
        private MsgBackgroundWorker m_bgWorker;

        //多语言资源
        private ResourceManager rm;
     

        /// <summary>
        /// Disposing components also disposes scan_timer, because the timer was created with
        /// this.components as its container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region 界面设计相关的组件
        /// <summary>
        /// Layout, captions and sizes come from the form's resources through ApplyResources; this
        /// method also wires every event handler the form relies on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Update_Window));
            this.bn_Connect = new System.Windows.Forms.Button();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.lbl_portname = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.txb_log = new System.Windows.Forms.TextBox();
            this.BnProgram = new System.Windows.Forms.Button();
            this.tbxCheck = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tbxPktNum = new System.Windows.Forms.TextBox();
            this.BnBrowse = new System.Windows.Forms.Button();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label2 = new System.Windows.Forms.Label();
            this.tbxPath = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.num_Interval = new System.Windows.Forms.NumericUpDown();
            this.label9 = new System.Windows.Forms.Label();
            this.bn_startScan = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txb_volt = new System.Windows.Forms.TextBox();
            this.txb_Capacity = new System.Windows.Forms.TextBox();
            this.txb_Tempr = new System.Windows.Forms.TextBox();
            this.txb_Curr = new System.Windows.Forms.TextBox();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.label10 = new System.Windows.Forms.Label();
            this.comboBox3 = new System.Windows.Forms.ComboBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.tlsStatuslbl = new System.Windows.Forms.ToolStripStatusLabel();
            this.bn_SetRS485Baudrate = new System.Windows.Forms.Button();
            this.scan_timer = new System.Windows.Forms.Timer(this.components);
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.num_Interval)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.tabPage3.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // bn_Connect
            // 
            resources.ApplyResources(this.bn_Connect, "bn_Connect");
            this.bn_Connect.Name = "bn_Connect";
            this.bn_Connect.UseVisualStyleBackColor = true;
            this.bn_Connect.Click += new System.EventHandler(this.bn_Connect_Click);
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.Name = "comboBox1";
            // 
            // comboBox2
            // 
            this.comboBox2.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox2, "comboBox2");
            this.comboBox2.Name = "comboBox2";
            // 
            // lbl_portname
            // 
            resources.ApplyResources(this.lbl_portname, "lbl_portname");
            this.lbl_portname.Name = "lbl_portname";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.bn_Connect);
            this.splitContainer1.Panel1.Controls.Add(this.label4);
            this.splitContainer1.Panel1.Controls.Add(this.comboBox1);
            this.splitContainer1.Panel1.Controls.Add(this.lbl_portname);
            this.splitContainer1.Panel1.Controls.Add(this.comboBox2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.BackColor = System.Drawing.SystemColors.Control;
            this.tabPage1.Controls.Add(this.txb_log);
            this.tabPage1.Controls.Add(this.BnProgram);
            this.tabPage1.Controls.Add(this.tbxCheck);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.tbxPktNum);
            this.tabPage1.Controls.Add(this.BnBrowse);
            this.tabPage1.Controls.Add(this.textBox2);
            this.tabPage1.Controls.Add(this.progressBar1);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.tbxPath);
            this.tabPage1.Controls.Add(this.label6);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            // 
            // txb_log
            // 
            resources.ApplyResources(this.txb_log, "txb_log");
            this.txb_log.Name = "txb_log";
            this.txb_log.ReadOnly = true;
            // 
            // BnProgram
            // 
            resources.ApplyResources(this.BnProgram, "BnProgram");
            this.BnProgram.Name = "BnProgram";
            this.BnProgram.UseVisualStyleBackColor = true;
            this.BnProgram.Click += new System.EventHandler(this.BnProgram_Click);
            // 
            // tbxCheck
            // 
            resources.ApplyResources(this.tbxCheck, "tbxCheck");
            this.tbxCheck.Name = "tbxCheck";
            this.tbxCheck.ReadOnly = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tbxPktNum
            // 
            resources.ApplyResources(this.tbxPktNum, "tbxPktNum");
            this.tbxPktNum.Name = "tbxPktNum";
            this.tbxPktNum.ReadOnly = true;
            // 
            // BnBrowse
            // 
            resources.ApplyResources(this.BnBrowse, "BnBrowse");
            this.BnBrowse.Name = "BnBrowse";
            this.BnBrowse.UseVisualStyleBackColor = true;
            this.BnBrowse.Click += new System.EventHandler(this.BnBrowse_Click);
            // 
            // textBox2
            // 
            resources.ApplyResources(this.textBox2, "textBox2");
            this.textBox2.Name = "textBox2";
            this.textBox2.ReadOnly = true;
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tbxPath
            // 
            resources.ApplyResources(this.tbxPath, "tbxPath");
            this.tbxPath.Name = "tbxPath";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // tabPage2
            // 
            this.tabPage2.BackColor = System.Drawing.Color.Transparent;
            this.tabPage2.Controls.Add(this.splitContainer2);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // splitContainer2
            // 
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer2.Panel1.Controls.Add(this.num_Interval);
            this.splitContainer2.Panel1.Controls.Add(this.label9);
            this.splitContainer2.Panel1.Controls.Add(this.bn_startScan);
            this.splitContainer2.Panel1.Controls.Add(this.label8);
            this.splitContainer2.Panel1.Controls.Add(this.label7);
            this.splitContainer2.Panel1.Controls.Add(this.label5);
            this.splitContainer2.Panel1.Controls.Add(this.label3);
            this.splitContainer2.Panel1.Controls.Add(this.txb_volt);
            this.splitContainer2.Panel1.Controls.Add(this.txb_Capacity);
            this.splitContainer2.Panel1.Controls.Add(this.txb_Tempr);
            this.splitContainer2.Panel1.Controls.Add(this.txb_Curr);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.dataGridView1);
            // 
            // num_Interval
            // 
            resources.ApplyResources(this.num_Interval, "num_Interval");
            this.num_Interval.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.num_Interval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.num_Interval.Name = "num_Interval";
            this.num_Interval.ReadOnly = true;
            this.num_Interval.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.num_Interval.ValueChanged += new System.EventHandler(this.num_Interval_ValueChanged);
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // bn_startScan
            // 
            resources.ApplyResources(this.bn_startScan, "bn_startScan");
            this.bn_startScan.Name = "bn_startScan";
            this.bn_startScan.UseVisualStyleBackColor = true;
            this.bn_startScan.Click += new System.EventHandler(this.bn_startScan_Click);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // txb_volt
            // 
            resources.ApplyResources(this.txb_volt, "txb_volt");
            this.txb_volt.Name = "txb_volt";
            this.txb_volt.ReadOnly = true;
            // 
            // txb_Capacity
            // 
            resources.ApplyResources(this.txb_Capacity, "txb_Capacity");
            this.txb_Capacity.Name = "txb_Capacity";
            this.txb_Capacity.ReadOnly = true;
            // 
            // txb_Tempr
            // 
            resources.ApplyResources(this.txb_Tempr, "txb_Tempr");
            this.txb_Tempr.Name = "txb_Tempr";
            this.txb_Tempr.ReadOnly = true;
            // 
            // txb_Curr
            // 
            resources.ApplyResources(this.txb_Curr, "txb_Curr");
            this.txb_Curr.Name = "txb_Curr";
            this.txb_Curr.ReadOnly = true;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowTemplate.Height = 23;
            // 
            // tabPage3
            // 
            this.tabPage3.BackColor = System.Drawing.SystemColors.Control;
            this.tabPage3.Controls.Add(this.label10);
            this.tabPage3.Controls.Add(this.comboBox3);
            this.tabPage3.Controls.Add(this.statusStrip1);
            this.tabPage3.Controls.Add(this.bn_SetRS485Baudrate);
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Name = "tabPage3";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // comboBox3
            // 
            this.comboBox3.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox3, "comboBox3");
            this.comboBox3.Name = "comboBox3";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.tlsStatuslbl});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
            // 
            // tlsStatuslbl
            // 
            this.tlsStatuslbl.Name = "tlsStatuslbl";
            resources.ApplyResources(this.tlsStatuslbl, "tlsStatuslbl");
            // 
            // bn_SetRS485Baudrate
            // 
            resources.ApplyResources(this.bn_SetRS485Baudrate, "bn_SetRS485Baudrate");
            this.bn_SetRS485Baudrate.Name = "bn_SetRS485Baudrate";
            this.bn_SetRS485Baudrate.UseVisualStyleBackColor = true;
            this.bn_SetRS485Baudrate.Click += new System.EventHandler(this.bn_SetRS485Baudrate_Click);
            // 
            // scan_timer
            // 
            this.scan_timer.Tick += new System.EventHandler(this.scan_timer_Tick);
            // 
            // Update_Window
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "Update_Window";
            this.Load += new System.EventHandler(this.Update_Window_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel1.PerformLayout();
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.num_Interval)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        #region 定义在本例使用的组件
        /// <summary>
        /// Owns scan_timer, so Dispose can release it together with the form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion

        //BMS实例化
        private BatManageSystem m_bms = new BatManageSystem();

        //语言，默认为中文
        private Language m_language = Language.CHS;

        //记录文件的文件名
        private string filename = String.Empty; //用于记录更新日志存储的名字

        //记录文件完整的存储路径
        private string path = String.Empty;

        //定义了一个数据库 ，方便后面查询使用
        private DataTable m_cellDataTable = new DataTable();

        /// <summary>
        /// rm must exist before Load runs, because every caption and every button-text comparison
        /// reads from it.
        /// </summary>
        public Update_Window()
        {
            //屏蔽了窗口的最大化
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            WindowState = FormWindowState.Normal;

            //加载不同语言的选择器
            rm = new ResourceManager(typeof(Update_Window));

            //创建后台的连接
            m_bgWorker =
                new MsgBackgroundWorker(DebugOut);
            // Only connect timeouts are acted on; see the handler below.
            m_bgWorker.RaisebkgWorkerTimeoutEvent +=
                new EventHandler<BkgWorkerTimeoutArgs>(m_bgWorker_RaisebkgWorkerTimeoutEvent);
            //初始化界面的组建
            InitializeComponent();
            // Index 1 is tabPage2, the supervisory page, because the pages were added in the order
            // 1, 2, 3; its controls still exist but cannot be reached. After removal tabPage3
            // moves to index 1.
            tabControl1.TabPages.RemoveAt(1); //屏蔽第二个界面
        }

        #region 连接系列
        /// <summary>
        /// Ignores timeouts for every flag other than Connect; Invoke runs the reset on the UI
        /// thread whatever thread raises the event.
        /// </summary>
        void m_bgWorker_RaisebkgWorkerTimeoutEvent(object sender, BkgWorkerTimeoutArgs e)
        {
            if (e.MsgFlag == TaskFlag.Connect)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    ConnectionTimeout();
                }));
            }
        }
        /// <summary>
        /// Undoes what bn_Connect_Click disabled and puts the caption back to "connect", so the
        /// next click takes the connect branch again.
        /// </summary>
        private void ConnectionTimeout()
        {
            comboBox1.Enabled = true;
            comboBox2.Enabled = true;
            BnBrowse.Enabled = true;
            tbxPath.Enabled = true;
            bn_Connect.Text = rm.GetString("connect");
            this.SetText("Connect timeout.");
            bn_Connect.Enabled = true;
        }
        #endregion

        #region 在界面中实现打开文件功能
        /// <summary>
        /// The dialog starts from the current path text, so browsing again reopens near the last
        /// chosen file.
        /// </summary>
        private void BnBrowse_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog openfiledlg = new OpenFileDialog();
            openfiledlg.Filter = "bin files (*.bin)|*.bin|All files (*.*)|*.*"; //限制只能打开的是bin格式的文档
            openfiledlg.FileName = tbxPath.Text;
            openfiledlg.RestoreDirectory = true; //对话框不改变当前目录，升级日志仍写在启动时的目录下

            if (DialogResult.OK == openfiledlg.ShowDialog() && openfiledlg.FileName != null) //打开指定的文件
            {
                tbxPath.Text = openfiledlg.FileName;
            }
        }
        #endregion

        #region 程序升级界面，包含工装升级和设备升级
        /// <summary>
        /// The caption decides the action: "update" sends UpdateVersion, "retry" sends
        /// ReUpdateVersion, and "complete" offers to close the form instead of sending anything.
        /// </summary>
        private void BnProgram_Click(object sender, System.EventArgs e)
        {
            if (m_bms.Parallel)
                return;
            if (String.IsNullOrEmpty(tbxPath.Text))
                return;

            // Polling is stopped first so that scan tasks are not queued alongside the update
            // task.
            if (scan_timer.Enabled)
            {
                scan_timer.Stop();
                scan_timer.Enabled = false;
            }

            TaskFlag flag = TaskFlag.UpdateVersion;

            //升级
            if (BnProgram.Text == rm.GetString("update"))
            {
                // A fresh update is allowed only while connected or after a failed previous
                // update; any other state makes the click do nothing.
                if (ConnectState.ConsoleConnected != m_bms.ConnectState &&
                    ConnectState.LastUpdataError != m_bms.ConnectState)
                    return;
                flag = TaskFlag.UpdateVersion;
                tbxPath.Enabled = false;
                BnBrowse.Enabled = false;
                BnProgram.Enabled = false;
                // Connect/Disconnect is locked only on the first attempt; the retry branch leaves
                // it as it is.
                bn_Connect.Enabled = false;
                SetText(rm.GetString("log_start")); //前期准备工作
            }

            //重试
            else if (BnProgram.Text == rm.GetString("retry"))
            {
                flag = TaskFlag.ReUpdateVersion;
                tbxPath.Enabled = false;
                BnBrowse.Enabled = false;
                BnProgram.Enabled = false;
                SetText(rm.GetString("log_retry"));
            }

            //完成。界面关闭---退出
            else if (BnProgram.Text == rm.GetString("complete"))
            {
                if (DialogResult.Yes ==
                    MessageBox.Show(this, "Are you sure to quit？", "Information", MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Information))
                {
                    Close();
                }
                return;
            }

            else
            {
                BnProgram.Enabled = true;
                BnProgram.Text = rm.GetString("update");
            }

            // The task receives m_bms as its argument, so the file path travels to it through this
            // field.
            m_bms.updataFilePath = tbxPath.Text;
            // Callback roles: UpDateComplete on completion, UpdateOutput for text, UpdateProgress
            // for percent, UpdateOvertime for each UpdateStep notification.
            TaskMessage msg = new TaskMessage(flag, m_bms, "设备升级",
                                              UpDateComplete, UpdateOutput, UpdateProgress,
                                              UpdateOvertime);
            m_bgWorker.SendMessage(msg, false);
        }

        /// <summary>
        /// The controls for the finished state are restored by the Disconnect case in UpdateStep,
        /// not here.
        /// </summary>
        private void UpDateComplete(TaskMessage msg)
        {
            this.Invoke(new MethodInvoker(() =>
            {
            }));
        }

        #region 发送和接受有关系
        //相应，打印数据？
        private void UpdateOutput(TaskMessage msg, string text)
        {
        }

        /// <summary>
        /// Text sink handed to MsgBackgroundWorker in the constructor; it writes nothing to the log
        /// box.
        /// </summary>
        private void DebugOut(string text)
        {
        
        }
        #endregion

        //更新完成之后的进度条显示了多少
        private void UpdateProgress(TaskMessage msg, int progress)
        {
            // MsgArg is the m_bms passed in BnProgram_Click, so the cast gives back the same
            // shared object.
            BatManageSystem bms = (BatManageSystem) msg.MsgArg;
            var updateinfo = bms.UpdateInfo;
            this.Invoke(new MethodInvoker(() =>
            {
                tbxCheck.Text = UpdateInfo.CheckType;
                // The packet count is filled in only at progress 0, so it appears once, at the
                // start of the transfer.
                if (progress == 0) //刚开始进度条和 升级数据包展示出来，
                    tbxPktNum.Text = updateinfo.pktNum.ToString();
                // Progress is treated as a percent: 45 moves the bar to 45 and shows "45%". The
                // bar's range is not changed in code, so it keeps the ProgressBar default of 0 to
                // 100.
                progressBar1.Value = progress;
                
                textBox2.Text = progress.ToString() + "%";

            }));
        }

        /// <summary>
        /// Receives every step notification for update, connect and disconnect tasks, not only
        /// timeouts; obj must be an UpdateStep value or the cast throws.
        /// </summary>
        private void UpdateOvertime(object obj, TaskMessage msg)
        {
            UpdateStep updatestep = (UpdateStep) obj;

            this.Invoke(new MethodInvoker(() => { UpdateStep(updatestep); }));
        }

        /// <summary>
        /// Maps each worker step to a log line and to the control state the next click depends on;
        /// steps with no case are ignored.
        /// </summary>
        private void UpdateStep(UpdateStep updatestep)
        {
            switch (updatestep)
            {
                //准备工作以及传输数据
                case Ralnovex.Battery.UpdateStep.Start:
                    SetText(rm.GetString("log_transmit"));
                    BnProgram.Enabled = false;
                    break;
                //连接超时
                case Ralnovex.Battery.UpdateStep.ConnectOvertime:
                    bn_Connect.Enabled = true;
                    comboBox1.Enabled = true;
                    comboBox2.Enabled = true;
                    SetText("connect is overtime.");
                    bn_Connect.Text = "Connect";
                    break;
                //返回基准状态
                case Ralnovex.Battery.UpdateStep.BacktoSystem:
                    SetText(rm.GetString("log_fail"));
                    BnProgram.Enabled = true;
                    BnProgram.Text = rm.GetString("update");
                    BnBrowse.Enabled = true;
                    break;
                //升级失败，一再尝试重新升级
                case Ralnovex.Battery.UpdateStep.ErrorRetry:
                    SetText(rm.GetString("log_retry"));
                    BnProgram.Enabled = true;
                    BnProgram.Text = rm.GetString("retry");
                    BnBrowse.Enabled = true;
                    break;
                //清除数据记录
                case Ralnovex.Battery.UpdateStep.DataClr:
                    SetText("Clear System data log.");
                    break;
                //清除EEPROM
                case Ralnovex.Battery.UpdateStep.EEPRClr:
                    SetText(rm.GetString("log_eepr"));
                    break;
                case Ralnovex.Battery.UpdateStep.Reset:
                    SetText(rm.GetString("log_reset"));
                    break;
                case Ralnovex.Battery.UpdateStep.WriteBarCode:
                    SetText(rm.GetString("log_writebar"));
                    break;
                case Ralnovex.Battery.UpdateStep.WriteNoBarCode:
                    SetText(rm.GetString("log_nobar"));
                    break;
                //升级成功
                case Ralnovex.Battery.UpdateStep.Complete:
                    SetText(rm.GetString("log_finish"));
                    break;
                // End of an update session: the caption becomes "complete", so the next click
                // offers to close, and connection controls are unlocked for a new device.
                case Ralnovex.Battery.UpdateStep.Disconnect:
                    {
                        BnProgram.Enabled = true;
                        BnProgram.Text = rm.GetString("complete");
                        comboBox1.Enabled = true;
                        comboBox2.Enabled = true;
                        BnBrowse.Enabled = true;
                        tbxPath.Enabled = true;
                        bn_Connect.Text = rm.GetString("connect");
                        bn_Connect.Enabled = true;
                        SetText(rm.GetString("log_disconnect"));

                        //存储日志文件
                        string tempPath = Directory.GetCurrentDirectory();
                        tempPath += "\\Update log\\";
                        if (!Directory.Exists(tempPath))
                        {
                            Directory.CreateDirectory(tempPath);
                        }
                        tempPath += filename+".txt" ;
                        path = tempPath;

                        SetText("Log file is recorded in: " + path + ".");

                        DataStorage datastorage = new DataStorage();
                        // The save runs asynchronously; its IAsyncResult is kept in iar so
                        // SaveLogFinish can check it.
                        iar = datastorage.SaveTextData(txb_log.Text, tempPath, SaveLogFinish);
                        break;
                    }
            }
        }

        /// <summary>
        /// Set in the Disconnect case and read by SaveLogFinish; it is overwritten each time a log
        /// is saved.
        /// </summary>
        IAsyncResult iar;

        /// <summary>
        /// Logs success only when the stored save result reports completion; SetText marshals the
        /// write itself, so this may be called from any thread.
        /// </summary>
        private void SaveLogFinish(object obj)
        {
            if (iar.IsCompleted)
                SetText("Log file is recorded  sucessfully");
        }

        //得到最新的文件
        private string GetUpdatefile()
        {
            // Picks the newest .bin, by creation time, from a subfolder of "Update file" beside
            // the executable. The subfolder is chosen by the 7th character (index 6) of the board
            // version: 'D' or 'C'. It returns null when the folder is missing, the device is not
            // connected, the string has fewer than 7 characters, the character is neither letter,
            // or no file is found.
            Dictionary<string, DateTime> dic = new Dictionary<string, DateTime>();
            
            string p = Application.StartupPath + @"\Update file";
            if (!Directory.Exists(p))
            {
                MessageBox.Show("Folder: " + p + " does not exist.");
                return null;
            }

            if (m_bms.ConnectState == ConnectState.ConsoleConnected)
            {
                string boardVersion = m_bms.CurrScaningBmu.DeviceInfo.strBoardVersion;
                // The length check guarantees that index 6 exists before Substring reads it.
                if (boardVersion.Length > 6 && boardVersion.Substring(6, 1) == "D")
                {
                    dic.Clear();
                    p += @"\US2000A+";
                    // A missing subfolder yields an empty array, so it ends in the "no update bin
                    // file" message rather than an exception.
                    foreach (string filepath in Directory.Exists(p) ? Directory.GetFiles(p, "*.bin") : new string[0])
                    {
                        dic.Add(filepath, File.GetCreationTime(filepath));
                    }
                    if (!(dic.Count > 0))
                    {
                        MessageBox.Show("The target file Folder does not contain update bin file");
                        return null;
                    }
                    // Sorting by creation time, newest first, and taking the first key returns the
                    // most recently created file; for example, of two files, the one created later
                    // wins.
                    var dicSort = from objDic in dic orderby objDic.Value descending select objDic;
                    return dicSort.First().Key;
                }
                else if (boardVersion.Length > 6 && boardVersion.Substring(6, 1) == "C")
                {
                    dic.Clear();
                    p += @"\US2000A";
                    foreach (string filepath in Directory.Exists(p) ? Directory.GetFiles(p, "*.bin") : new string[0])
                    {
                        dic.Add(filepath, File.GetCreationTime(filepath));
                    }
                    if (!(dic.Count > 0))
                    {
                        MessageBox.Show("The target file Folder does not contain update bin file");
                        return null;
                    }
                    var dicSort = from objDic in dic orderby objDic.Value descending select objDic;
                    return dicSort.First().Key;
                }
            }
            return null;
        }
        #endregion

        #region 界面辅助操作
        /*--------------------辅助设置系列----------------------*/
        private void Update_Window_Load(object sender, EventArgs e)
        {
            // The port and baud lists are filled before the captions are set, so the first entry
            // is already selected when the form appears.
            InitialPortName();
            InitialPortRate();

            tbxPath.Enabled = true;
            BnBrowse.Enabled = true;
            // Update stays disabled until ConnectionFunction reports a successful connect.
            BnProgram.Enabled = false;
            progressBar1.Value = 0;

            //设置英语语言
            System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("EN");

            // These lookups run after the UI culture is set to English, so rm returns English
            // strings. Later rm lookups on this thread, including the caption comparisons in the
            // click handlers, use the same culture; the values applied earlier in
            // InitializeComponent were read under the previous culture.
            lbl_portname.Text = rm.GetString("portname");
            label4.Text = rm.GetString("baudrate");
            bn_Connect.Text = rm.GetString("connect");
            BnBrowse.Text = rm.GetString("browse");
            label2.Text = rm.GetString("datapkg");
            label1.Text = rm.GetString("errorchk");
            label6.Text = rm.GetString("progress");
            BnProgram.Text = rm.GetString("update");

            //设置主动的间隔为2000
            scan_timer.Interval = 2000;
            // Must run once only: adding the same column names a second time makes DataTable throw
            // DuplicateNameException.
            InitilizeCelldataGridView();
        }

        //初始化串口号
        private void InitialPortName()
        {
            // That registry key holds one value per serial port present; the value data, not the
            // value name, is the port name placed in the list.
            RegistryKey keyCom = Registry.LocalMachine.OpenSubKey("Hardware\\DeviceMap\\SerialComm");
            if (keyCom != null)
            {
                string[] sSubKeys = keyCom.GetValueNames();
                foreach (string sName in sSubKeys)
                {
                    string sValue = (string) keyCom.GetValue(sName);

                    comboBox1.Items.Add(sValue);
                }
                // With no ports the list stays empty, and bn_Connect_Click then refuses to connect
                // because the port text is blank.
                if ((comboBox1.Items.Count > 0))
                    comboBox1.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Index 4 selects "115200" for the console link; comboBox3 (RS485) starts at index 0,
        /// "9600".
        /// </summary>
        private void InitialPortRate()
        {
            comboBox2.Items.Clear();
            comboBox2.Items.Add("1200");
            comboBox2.Items.Add("9600");
            comboBox2.Items.Add("19200");
            comboBox2.Items.Add("57600");
            comboBox2.Items.Add("115200");
            comboBox2.SelectedIndex = 4;

            comboBox3.Items.Clear();     //485波特率设置
            comboBox3.Items.Add("9600");
            comboBox3.Items.Add("115200");
            comboBox3.Items.Add("500000");
            comboBox3.SelectedIndex = 0;
        }

        //连接之后显示最新的版本信息
        private void UpdatelogInfoAfterConnect()
        {
            // Called only after a successful connect; it unlocks update, logs device identity and
            // pre-fills the firmware path.
            BnProgram.Enabled = true;
            BnProgram.Text = rm.GetString("update");
            BnBrowse.Enabled = true;
            tbxPath.Enabled = true;

            SetText(rm.GetString("log_connect"));
            SetText(rm.GetString("devicename") + m_bms.CurrScaningBmu.DeviceInfo.strDeviceName + ".");
            SetText(rm.GetString("devicebar") + m_bms.CurrScaningBmu.DeviceInfo.strBarcode + ".");
            SetText(rm.GetString("currversion") + m_bms.CurrScaningBmu.DeviceInfo.strMainSoftVersion + ".");
            // The barcode becomes the log file name used by the Disconnect step; an empty barcode
            // falls back to "nobarcode".
            filename = m_bms.CurrScaningBmu.DeviceInfo.strBarcode;          //改文件名字
            if (filename == "")
                filename = "nobarcode";
            // A null result leaves the path text empty, and BnProgram_Click then returns without
            // doing anything.
            tbxPath.Text = GetUpdatefile();
        }

        //重新设置状态
        public void ReSetDialog()
        {
            // Returns the update controls to their pre-update state and restores the window title
            // from resources.
            tbxPath.Enabled = true;
            BnBrowse.Enabled = true;
            progressBar1.Value = 0;
            BnProgram.Text = rm.GetString("update");
            WindowState = FormWindowState.Normal;
            this.Text = rm.GetString("wndname");
        }

        //加载实时输出信息
        private void SetText(string text)
        {
            // Invoke blocks the caller until the UI thread has appended the line, so log order
            // follows call order. Each line starts with a two-digit-year, 24-hour timestamp and
            // "->".
            this.Invoke(new MethodInvoker(() =>
            {
                txb_log.AppendText(DateTime.Now.ToString("yy-MM-dd HH:mm:ss") + "->" + text + "\r\n");
            }));
        }

        public void UpdateUILanguage()
        {
            // Puts label6 just left of the progress bar: for example, a bar at X 200 and a label
            // 60 wide gives the label X 140.
            this.Text = rm.GetString("wndname");
            label6.Location = new Point(progressBar1.Location.X - label6.Width, label6.Location.Y);
        }

        #endregion

        #region 监视点击之后显示信息
        /// <summary>
        /// Each click clears the log and progress display before acting; the caption picks connect
        /// or disconnect.
        /// </summary>
        private void bn_Connect_Click(object sender, EventArgs e)
        {
            //每次点击之前都要清空数据
            txb_log.Clear();
            progressBar1.Value = 0;
            textBox2.Text = "";

            if (bn_Connect.Text == rm.GetString("connect")) //表示连接状态
            {
                if (comboBox1.Text.Trim() == String.Empty || comboBox2.Text.Trim() == String.Empty)
                {
                    SetText("Serialport parameter is invalid.");
                    return;
                }
                else
                {
                    m_bms.CommPortName = comboBox1.Text;
                    // int.Parse throws FormatException if the baud text typed into the box is not
                    // a whole number.
                    m_bms.CommRate = int.Parse(comboBox2.Text);


                    comboBox1.Enabled = false;
                    comboBox2.Enabled = false;

                    bn_Connect.Enabled = false;
                    SetText("Connectting to BMS...");

                    TaskMessage msg = new TaskMessage(TaskFlag.Connect, m_bms,
                                                      "连接", DoConnectionComplete, UpdateOutput,
                                                      null,
                                                      UpdateOvertime);

                    // Order matters: the port is set up and the worker started before the connect
                    // task is queued to it.
                    m_bgWorker.InitialSerialPort(comboBox1.Text);
                    m_bgWorker.RunBackgroundWorkerAsync();
                    m_bgWorker.SendMessage(msg, false);
                }
            }
            else if (bn_Connect.Text == rm.GetString("disconnect"))
            {
                // Stops polling so no new scan is queued before the disconnect task.
                scan_timer.Stop();
                Thread.Sleep(500);
                bn_Connect.Enabled = false;
                TaskMessage msg = new TaskMessage(TaskFlag.Disconnect, m_bms,
                                                  "断开", DoDisConnectionComplete, UpdateOutput, null,
                                                  UpdateOvertime);
                m_bgWorker.SendMessage(msg, false);
            }
        }

        private void DoDisConnectionComplete(TaskMessage msg)
        {
            this.Invoke(new MethodInvoker(() => { DisConnectionFunction(msg); }));
        }

        /// <summary>
        /// Controls are unlocked only when the state is actually ConsoleDisconnected; otherwise the
        /// connect button stays disabled.
        /// </summary>
        private void DisConnectionFunction(TaskMessage msg)
        {
            if (m_bms.ConnectState == ConnectState.ConsoleDisconnected)
            {
                comboBox1.Enabled = true;
                comboBox2.Enabled = true;
                bn_Connect.Enabled = true;
                bn_Connect.Text = rm.GetString("connect");
                SetText("Disconnected from BMS.");
            }
        }

        //监测连接状态是否完成
        private void DoConnectionComplete(TaskMessage msg)
        {
            this.Invoke(new MethodInvoker(() => { ConnectionFunction(msg); }));
        }

        /// <summary>
        /// On success the caption flips to "disconnect"; on failure it was never changed, so it
        /// still reads "connect" for another try. Status-strip text comes from MultiLanguage keyed
        /// by m_language (CHS), not from rm.
        /// </summary>
        private void ConnectionFunction(TaskMessage msg)
        {
            if (m_bms.ConnectState == ConnectState.ConsoleConnected) //连接状态
            {
                UpdatelogInfoAfterConnect();
                bn_Connect.Enabled = true; //连接
                bn_Connect.Text = rm.GetString("disconnect");
                tlsStatuslbl.Text = MultiLanguage.GetName(m_language, "ready");
            }
            else
            {
                SetText("Failed to connect.");
                comboBox1.Enabled = true;
                comboBox2.Enabled = true;
                bn_Connect.Enabled = true;
                tlsStatuslbl.Text = MultiLanguage.GetName(m_language, "disconnected");
                
            }
        }

        //定时器触发获得电池状态和单体状态
        private void scan_timer_Tick(object sender, EventArgs e)
        {
            // Each tick queues one ScanModule task with no progress or step callbacks; ticks keep
            // queuing even if an earlier scan has not yet finished.
            TaskMessage msg = new TaskMessage(TaskFlag.ScanModule, m_bms,
                                              "获取单台电池组信息", DoScanComplete, DoOutput,
                                              null, null);

            m_bgWorker.SendMessage(msg, false);
        }

        private void DoScanComplete(TaskMessage msg)
        {
            this.Invoke(new MethodInvoker(() => { UpdateCellVolt((msg.MsgArg as BatManageSystem)); }));
        }

        //更新数据后的界面
        private void UpdateCellVolt(BatManageSystem bms)
        {
            // Returns until a scan has produced both a current module and its cell array.
            if ((bms.CurrScaningBmu == null) || (bms.CurrScaningBmu.cellData == null))
                return;

            //更新电池包的具体参数
            txb_volt.Text = Math.Round(bms.CurrScaningBmu.moduleData.Voltage / 1000.0, 3).ToString("0.000");
            // Module readings are in thousandths of the displayed unit: 3312 becomes 3.312, shown
            // as "3.312".
            txb_Curr.Text = Math.Round(bms.CurrScaningBmu.moduleData.Current / 1000.0, 3).ToString("0.000");
            txb_Tempr.Text = Math.Round(bms.CurrScaningBmu.moduleData.Temperature / 1000.0, 3).ToString("0.000");
            txb_Capacity.Text = Math.Round(bms.CurrScaningBmu.moduleData.Capacity / 1000.0, 3).ToString("0.000");

            //进入下面环节，首先清空数据表格
            m_cellDataTable.Clear();
            // cellData has one row per cell; column 0 holds voltage, 1 temperature, and 2 and 3
            // the voltage and temperature state keys. The table is cleared first, so the bound
            // grid shows only the latest scan.
            for (int i = 0; i < bms.CurrScaningBmu.cellData.GetLength(0); i++)
            {
                //从ComProtocol获得的单体状态数据
                Double tempVolt = Convert.ToDouble(bms.CurrScaningBmu.cellData[i, 0]);
                Double tempTmp = Convert.ToDouble(bms.CurrScaningBmu.cellData[i, 1]);

                //更新到表格中
                DataRow dr = m_cellDataTable.NewRow();
                // Row labels join the localized "cell" text with a zero-based index, so the first
                // row ends in "0".
                dr["Index"] = MultiLanguage.GetName(m_language, "cell") + i.ToString();
                dr["Voltage(V)"] = Math.Round(tempVolt / 1000.0, 3).ToString("0.000");
                // The state entry must be a string key; MultiLanguage turns it into the displayed
                // text.
                dr["Voltage State"] = MultiLanguage.GetName(m_language, (string) bms.CurrScaningBmu.cellData[i, 2]);
                dr["Temperature(C)"] = Math.Round(tempTmp / 1000.0, 3).ToString("0.000");
                dr["Temperature State"] = MultiLanguage.GetName(m_language, (string) bms.CurrScaningBmu.cellData[i, 3]);
                m_cellDataTable.Rows.Add(dr);
            }
        }

        private void DoOutput(TaskMessage msg, string text)
        {
        }

        //实时主动检测设备
        private void InitilizeCelldataGridView()
        {
            // These column names must match the keys used in UpdateCellVolt exactly. Columns added
            // by name alone hold strings, which is why the values are stored as formatted text.
            m_cellDataTable.Columns.Add("Index");
            m_cellDataTable.Columns.Add("Voltage(V)");
            m_cellDataTable.Columns.Add("Voltage State");
            m_cellDataTable.Columns.Add("Temperature(C)");
            m_cellDataTable.Columns.Add("Temperature State");

            // The grid creates its columns when DataSource is set, so the style loop has to come
            // after this line.
            dataGridView1.DataSource = m_cellDataTable;
            for (int ix = 0; ix < dataGridView1.Columns.Count; ix++)
            {
                dataGridView1.Columns[ix].SortMode = DataGridViewColumnSortMode.NotSortable;
                dataGridView1.Columns[ix].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                dataGridView1.Columns[ix].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }
            dataGridView1.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridView1.DefaultCellStyle.BackColor = dataGridView1.BackgroundColor;
            dataGridView1.DefaultCellStyle.SelectionForeColor = Color.Black;
        }

        //启动定时器
        private void bn_startScan_Click(object sender, EventArgs e)
        {
            // Polling requires a live connection and, below, an idle update button that is not
            // showing "Complete".
            if (m_bms.ConnectState != ConnectState.ConsoleConnected)
            {
                MessageBox.Show("The device is disconnected.");
                return;
            }
            //如果不允许，退出
            if (!BnProgram.Enabled || (BnProgram.Text == "Complete"))
            {
                return;
            }

            // The caption toggles between start and pause using literal English text, not resource
            // strings.
            if (bn_startScan.Text == "Start Supervisory")
            {
                scan_timer.Enabled = true;
                scan_timer.Start(); //方便主动工作的命令，每个地方都用
                bn_startScan.Text = "Pause Supervisory";
            }
            else if (bn_startScan.Text == "Pause Supervisory")
            {
                scan_timer.Stop();
                bn_startScan.Text = "Start Supervisory";
            }
        }

        /// <summary>
        /// Converts seconds to milliseconds: the allowed range 1 to 1000 gives 1000 to 1,000,000
        /// ms. The control starts at 2, matching the 2000 ms set in Load, because this handler is
        /// attached only after that value is set.
        /// </summary>
        private void num_Interval_ValueChanged(object sender, EventArgs e)
        {
            scan_timer.Interval = (int) num_Interval.Value*1000;
        }

        /// <summary>
        /// Allowed only while connected and while the update button is enabled, which is how this
        /// dialog tells that no update is running.
        /// </summary>
        private void bn_SetRS485Baudrate_Click(object sender, EventArgs e)
        {
            if (ConnectState.ConsoleConnected != m_bms.ConnectState)
            {
                tlsStatuslbl.Text = MultiLanguage.GetName(m_language, "disconnected");
                return;
            }
            //如果不允许，退出
            if (!BnProgram.Enabled)
            {
                tlsStatuslbl.Text = "Please wait, BMS is updating.";
                return;
            }

            if (comboBox3.Text == "") return;
            // Both controls stay locked until SetRS485BaudrateComplete unlocks them.
            comboBox3.Enabled = false;
            bn_SetRS485Baudrate.Enabled = false;
            // The selected rate is passed to the task as text through m_bms.
            m_bms.Rs485Rate = comboBox3.Text;
            TaskMessage msg = new TaskMessage(TaskFlag.ConfigRS485Rate, m_bms,
                                                "设置rs485波特率", SetRS485BaudrateComplete, UpdateOutput,
                                                null,
                                                null);
            m_bgWorker.SendMessage(msg, false);
        }

        private void SetRS485BaudrateComplete(TaskMessage msg)
        {
            this.Invoke(new MethodInvoker(() => { SetRS485Baudrate(msg.MsgArg as BatManageSystem); }));
        }

        /// <summary>
        /// Unlocks the controls and reports the result in the status strip; on success the rate is
        /// appended, for example the "RS485setPass" text followed by "500000".
        /// </summary>
        private void SetRS485Baudrate(BatManageSystem bms)
        {
            comboBox3.Enabled = true;
            bn_SetRS485Baudrate.Enabled = true;
            tlsStatuslbl.Text = bms.Rs485SetPass
                                    ? MultiLanguage.GetName(m_language, "RS485setPass") + bms.Rs485Rate
                                    : MultiLanguage.GetName(m_language, "RS485setFail");
        }
        #endregion
    }
}

/*
 * Runs a Windows Forms serial test tool: up to 99 lines are sent over one SerialPort as protocol 0
 * text frames, Modbus RTU or Modbus ASCII, with each reply and check value shown beside its line.
 * Handlers pick a SENDMODE and a line, and OneLineSend starts the Comfunc worker, whose
 * SendRequest writes the frame and polls the reply into the shared fields RxdText, RxdBcc,
 * ErrorMessage, TimeOutFlg and Comsts. ReceiveCompleted then runs on the UI thread, shows the
 * result and sends the next checked line or ends the pass. In repeat and logging modes
 * IntervalTimer starts further passes, logging one CSV row each. Settings persist in two key=value
 * files under Documents.
 */
using System;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.IO.Ports;
using System.Collections.Generic;
using Microsoft.VisualBasic.FileIO;

namespace ComSamp
{
    public partial class MainWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// Shown as a toggle button; its Checked state and caption are set by the Goto*Mode
        /// methods, which also undo the toggle a click applies on its own.
        /// </summary>
        private System.Windows.Forms.CheckBox SendButton;
        private System.Windows.Forms.CheckBox RepeatButton;
        private System.Windows.Forms.GroupBox MainWindowGroup;
        private System.Windows.Forms.MenuStrip Menu;
        private System.Windows.Forms.ToolStripMenuItem MenuFile;
        private System.Windows.Forms.ToolStripMenuItem MenuOpenFile;
        private System.Windows.Forms.ToolStripMenuItem MenuSaveFile;
        private System.Windows.Forms.ToolStripMenuItem MenuSaveAsFile;
        private System.Windows.Forms.ToolStripMenuItem MenuClose;
        private System.Windows.Forms.ToolStripMenuItem MenuEtc;
        private System.Windows.Forms.ToolStripMenuItem MenuComSetting;
        private System.Windows.Forms.ToolStripMenuItem MenuVersion;
        /// <summary>
        /// The one port every frame goes through. ComPortSetup closes and reopens it whenever
        /// settings change, and the worker thread writes and reads it during a pass.
        /// </summary>
        private System.IO.Ports.SerialPort serialPort1;
        private System.Windows.Forms.GroupBox SendGroup;
        private System.Windows.Forms.CheckBox StartStop;
        /// <summary>
        /// Runs on the UI thread; its Interval is set from IntervalTime in ComSampSetup, and it is
        /// enabled only in repeat and logging modes to start each pass after the first.
        /// </summary>
        private System.Windows.Forms.Timer IntervalTimer;
        private System.Windows.Forms.Label IntervalTimerDsp;
        private System.Windows.Forms.Label IntervalTimerlabel;
        private System.Windows.Forms.Label AccessTimerDsp;
        private System.Windows.Forms.Label AccessTimerLabel;
        private System.Windows.Forms.Label ComSetLabel;
        private System.Windows.Forms.Label BaudRateLabel;
        private System.Windows.Forms.Label ProtocolLabel;
        private System.Windows.Forms.Label ComLabel;
        /// <summary>
        /// DoWork runs SendRequest off the UI thread for one line; RunWorkerCompleted brings
        /// control back to ReceiveCompleted on the UI thread.
        /// </summary>
        private System.ComponentModel.BackgroundWorker Comfunc;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox LogGroup;
        private System.Windows.Forms.ToolStripMenuItem MenuInitSetting;
        private System.Windows.Forms.GroupBox TimerGroup;
        /// <summary>
        /// Created once in ComSettingWindowSetup and reused for every showing, so its lists are
        /// filled only once, apart from Port, which GetSerialPort refills.
        /// </summary>
        private ComSetting ComSettingWindow;
        private InitSetting InitSettingWindow;

        /// <summary>
        /// Transmit frame buffer of ReceiveDataMAX bytes, filled by the protocol send methods and
        /// written by TxdControl; a frame must fit in it.
        /// </summary>
        byte[] TxdBuff;
        /// <summary>
        /// The last byte RxdControl read; the protocol receive loops inspect it after each
        /// successful RxdWait.
        /// </summary>
        byte RB;
        /// <summary>
        /// Reply text for the line being sent, built on the worker thread and copied into
        /// ReceiveData by ReceiveCompleted.
        /// </summary>
        string RxdText;
        /// <summary>
        /// Copy of the line's send text, taken on the UI thread in OneLineSend so the worker reads
        /// this string instead of the text box.
        /// </summary>
        string TxdText;
        /// <summary>
        /// Check characters split off the reply: the last two characters for protocol 0 with BCC on
        /// and for Modbus ASCII, the CRC bytes in hex for Modbus RTU.
        /// </summary>
        string RxdBcc;
        private System.Windows.Forms.Label SendLampLabel;
        private System.Windows.Forms.Label TimeOutLampLabel;
        private System.Windows.Forms.Label SendLampSample;
        private System.Windows.Forms.Label TimeOutLampSample;
        /// <summary>
        /// Upper bound for LineSize and for the line numbers OpenFile accepts; line number 99 maps
        /// to row index 98.
        /// </summary>
        const Int32 LineSizeMax = 99;
        /// <summary>
        /// Rows per logging file; LogingSize 0 means the file is never split.
        /// </summary>
        const Int32 LogingSizeMax = 99999;
        /// <summary>
        /// TimeOutTime bounds in milliseconds; with 0 the wait ends as soon as no byte is waiting.
        /// </summary>
        const Int32 TimeOutTimeMax = 9999;
        const Int32 TimeOutTimeMin = 0;
        /// <summary>
        /// IntervalTime bounds in milliseconds, applied to the ComSetting dialog and to values read
        /// from ComSetting.ini.
        /// </summary>
        const Int32 IntervalTimeMax = 99999;
        const Int32 IntervalTimeMin = 100;
        const Int32 DelayTimeMax = 9999;
        const Int32 DelayTimeMin = 0;
        /// <summary>
        /// Highest row index, so every per-row array has numberTbl_ubound + 1 = 99 entries, indexes
        /// 0 to 98.
        /// </summary>
        const Int32 numberTbl_ubound = 98;
        const Int32 LineSizeMin = 1;
        const Int32 LogingSizeMin = 0;
        /// <summary>
        /// Size of TxdBuff and of the Modbus ASCII work buffer, and the cap on reply characters
        /// kept for protocol 0 and Modbus ASCII.
        /// </summary>
        const Int32 ReceiveDataMAX = 1024;

        //ＵＩの配置
        private System.Windows.Forms.Label[] Number;
        /// <summary>
        /// Per-row send switch; a pass sends only rows whose box is checked and whose text is not
        /// empty.
        /// </summary>
        private System.Windows.Forms.CheckBox[] SendSw;
        /// <summary>
        /// Per-row send text boxes; each carries its row Index, which OneDataSend reads to know
        /// which line was double-clicked or entered.
        /// </summary>
        private SendData[] SendData;
        /// <summary>
        /// Per-row read-only reply boxes, written by ReceiveCompleted and cleared by
        /// ReceiveDataClear or, with AutoClear on, before each send.
        /// </summary>
        private System.Windows.Forms.TextBox[] ReceiveData;
        /// <summary>
        /// Per-row labels for the check characters separated from the reply.
        /// </summary>
        private System.Windows.Forms.Label[] BccData;
        /// <summary>
        /// Per-row lamps: control colour while a line is in progress, red after a timeout, lime
        /// otherwise.
        /// </summary>
        private System.Windows.Forms.Label[] SendLamp;
        private System.Windows.Forms.Label SendLabel;
        private System.Windows.Forms.Label ReceiveLabel;
        private System.Windows.Forms.Label BccLabel;
        private System.Windows.Forms.Label StatusLabel;
        private System.Windows.Forms.Button SendClear;
        private System.Windows.Forms.Button ReceiveClear;
        /// <summary>
        /// Current send state, read by the click handlers to decide whether a click starts or
        /// stops, and by ReceiveCompleted and OneLoopEnd to decide what follows a line.
        /// </summary>
        SENDMODE SendMode;
        /// <summary>
        /// Receive state; the protocol loops move it through their Rx states on the worker thread,
        /// and SendRequest returns it to TxWait, which IntervalTimer_Tick checks before starting a
        /// pass.
        /// </summary>
        COMSTS Comsts;
        //ファイル
        string InitSettingFile;
        /// <summary>
        /// Full path of ComSetting.ini, set in InitialFileOpen.
        /// </summary>
        string ComSettingFile;
        /// <summary>
        /// Path of the send-line file last opened or saved; empty means Save must ask for a name.
        /// </summary>
        string SettingFileName;
        /// <summary>
        /// Last error text. File methods and the worker both set it, and the worker clears it at
        /// the start of each line, so a non-empty value after a line marks a failed send or read.
        /// </summary>
        string ErrorMessage;
        
        //２進数対応表（ビットプレーン用)
        string[] BinStr ;
        //２進数対応表（元の値の上位４Bit,下位４Bit作成用)
        byte[] BinAsc ;

        //Asc変換用
        byte[] AscBin = {
        255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 
        255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 
        255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 
        255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 
        255, 255, 255, 255, 255, 255, 255, 255,  0,  1, 
         2,  3,  4,  5,  6,  7,  8,  9, 255, 255, 
        255, 255, 255, 255, 255, 10, 11, 12, 13, 14, 
        15, 255, 255, 255, 255, 255, 255, 255, 255, 255, 
        255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 
        255, 255, 255, 255, 255, 255, 255, 10, 11, 12, 
        13, 14, 15, 255, 255, 255, 255, 255, 255, 255, 
        255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 
        255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 
        255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 
        255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 
        255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 
        255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 
        255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 
        255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 
        255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 
        255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 
        255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 
        255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 
        255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 
        255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 
        255, 255, 255, 255, 255, 255
    };
        //ストップウォッチ
        QueryPerfCounter AccessTimer;
        /// <summary>
        /// Times the pause before each frame is written.
        /// </summary>
        QueryPerfCounter DelayTimer;
        /// <summary>
        /// Started once after a frame is written, so TimeOutTime bounds the whole reply, not the
        /// gap between bytes.
        /// </summary>
        QueryPerfCounter TimeOutTimer;
        /// <summary>
        /// Set by RxdWait when the reply time runs out; ReceiveCompleted turns the row's lamp red
        /// when it is set.
        /// </summary>
        bool TimeOutFlg;
        /// <summary>
        /// Set when a tick finds the previous pass still running; each Goto*Mode method clears it.
        /// </summary>
        bool IntervalTimerOverhead;
        /// <summary>
        /// Row index being sent; equals LineSize once a pass has no more lines, which
        /// IntervalTimer_Tick uses as the sign that the pass has ended.
        /// </summary>
        Int32 RequestLineNumber;
        //ダイアログの設定内容
        string Port;
        /// <summary>
        /// Index into ProtocolStrTbl: 0 for the text protocol, 1 for Modbus RTU, 2 for Modbus
        /// ASCII; it also selects the send method in SendRequest.
        /// </summary>
        Int32 Protocol;
        /// <summary>
        /// 0 or 1; only protocol 0 uses it, to add and split the two BCC characters.
        /// </summary>
        Int32 Bcc;
        Int32 DataBits;
        Int32 Parity;
        Int32 StopBits;
        /// <summary>
        /// Index into BaudRateTbl and BaudRateStrTbl, 0 to 8; 3 is 9600.
        /// </summary>
        Int32 BaudRate;
        /// <summary>
        /// 1 clears a row's reply and check cells before the row is sent; 0 leaves the old reply
        /// until the new one arrives.
        /// </summary>
        Int32 AutoClear;
        /// <summary>
        /// Logging rows per file, 0 to 99999; 0 means no split.
        /// </summary>
        Int32 LogingSize;
        /// <summary>
        /// Reply timeout in milliseconds.
        /// </summary>
        Int32 TimeOutTime;
        Int32 IntervalTime;
        Int32 DelayTime;
        /// <summary>
        /// 0 gives a fixed-size window without a maximize box, 1 a sizable one.
        /// </summary>
        Int32 WindowStyle;
        /// <summary>
        /// Number of rows shown, sent and logged, 1 to 99.
        /// </summary>
        Int32 LineSize;
        //文字列対応表
        string[] NumberTbl;
        /// <summary>
        /// Row top edges in panel coordinates, indexed by row.
        /// </summary>
        Int32[] PointYTbl;
        string[] COMStrTbl;
        string[] ProtocolStrTbl;
        string[] BaudRateStrTbl;
        /// <summary>
        /// Baud rates in the same order as BaudRateStrTbl and the ComSetting BaudRate list, so one
        /// index serves all three.
        /// </summary>
        Int32[] BaudRateTbl;
        Int32[] DataBitsTbl;
        System.IO.Ports.Parity[] ParityTbl;
        System.IO.Ports.StopBits[] StopBitsTbl;

        /// <summary>
        /// Elapsed logging time in milliseconds, advanced by IntervalTime on every tick, and
        /// written into each row as seconds.
        /// </summary>
        ulong LogingTimer;
        /// <summary>
        /// Data rows written to the current logging file; headers are not counted.
        /// </summary>
        Int32 LogingSizeNow;
        System.IO.StreamWriter LogingFile;
        /// <summary>
        /// Three parts of the logging file name: path without extension, a ".N" suffix that is
        /// empty for the first file, and the extension without its dot.
        /// </summary>
        string[] LogingFileName;
        /// <summary>
        /// Suffix number of the current logging file; 0 for the first file.
        /// </summary>
        Int32 LogingFileNumber;

        #region "MainWindow()"

		/// <summary>
		/// The call order matters: DataInitial creates the port, timer, worker and tables;
		/// InitialFileOpen loads LineSize and WindowStyle, which MainWindowSetup needs, and matches
		/// ComPort against COMStrTbl, which DataInitial filled; the setting windows come next;
		/// ComSampSetup finally opens the port with the loaded settings.
		/// </summary>
		public MainWindow():base()
		{
            DataInitial();				    //変数初期化
            InitialFileOpen();              //初期ファイルのオープン
            MainWindowSetup();              //メインウインドウ配置
            InitSettingWindowSetup();       //初期設定ウインドウ準備
            ComSettingWindowSetup();        //通信設定ウインドウ準備
            ComSampSetup();                 //通信ポート準備
		}

        #endregion


        #region "Dispose(ByVal disposing As Boolean)"

        /// <summary>
		/// コンポーネントを破棄します。
		/// </summary>
		private void DisposeComponents()
		{
			if( components != null )
				components.Dispose();
		}
		#endregion

        #region "メインウインドウ処理準備"

        void DataInitial()
        {
            // The container owns serialPort1 and IntervalTimer, so disposing it in Dispose
            // releases both.
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            // Created unopened; ComPortSetup sets its name and opens it.
            serialPort1 = new System.IO.Ports.SerialPort(this.components);
            SetCOMStrTbl();
            // Placeholder interval; ComSampSetup replaces it with IntervalTime before the timer
            // can be enabled.
            IntervalTimer = new System.Windows.Forms.Timer(this.components);
            IntervalTimer.Interval = 1000;
            IntervalTimer.Tick += new System.EventHandler(IntervalTimer_Tick);

            //送受信処理
            Comfunc = new System.ComponentModel.BackgroundWorker();
            // DoWork runs on a pool thread; RunWorkerCompleted is raised on the UI thread because
            // the worker is created there.
            Comfunc.DoWork += new System.ComponentModel.DoWorkEventHandler(SendRequest);
            Comfunc.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(ReceiveCompleted);
            //ストップウォッチ準備
            AccessTimer = new QueryPerfCounter();
            DelayTimer = new QueryPerfCounter();
            TimeOutTimer = new QueryPerfCounter();
            // One buffer is reused for every frame; each send method writes from index 0 and
            // passes the length to TxdControl.
            TxdBuff = new byte[ReceiveDataMAX];
            // Start idle, with the receive state at TxWait so the first interval tick may start a
            // pass.
            SendMode = SENDMODE.WaitMode;
            Comsts = COMSTS.TxWait;
            ErrorMessage = "";
            SettingFileName = "";
            // Three empty parts until LogingSaveAsFile fills them from the chosen file name.
            LogingFileName = new string[]{"","","" };

            //２進数対応表（ビットプレーン用)
            BinStr = new string[]{
            "0","1","2","3","4","5","6","7","8","9",
            "A","B","C","D","E","F"};
            //２進数対応表（元の値の上位４Bit,下位４Bit作成用)
            BinAsc = new byte[]{
            48,49,50,51,52,53,54,55,56,57,
            65,66,67,68,69,70};
            //行番号対応表
            NumberTbl = new string[]{
            "01","02","03","04","05","06","07","08","09","10",
            "11","12","13","14","15","16","17","18","19","20",
            "21","22","23","24","25","26","27","28","29","30",
            "31","32","33","34","35","36","37","38","39","40",
            "41","42","43","44","45","46","47","48","49","50",
            "51","52","53","54","55","56","57","58","59","60",
            "61","62","63","64","65","66","67","68","69","70",
            "71","72","73","74","75","76","77","78","79","80",
            "81","82","83","84","85","86","87","88","89","90",
            "91","92","93","94","95","96","97","98","99","00"};
            //Y座標対応表
            PointYTbl = new Int32[]{
            0,17,34,51,68,92,109,126,143,160,
            184,201,218,235,252,276,293,310,327,344,
            368,385,402,419,436,460,477,494,511,528,
            552,569,586,603,620,644,661,678,695,712,
            736,753,770,787,804,828,845,862,879,896,
            920,937,954,971,988,1012,1029,1046,1063,1080,
            1104,1121,1138,1155,1172,1196,1213,1230,1247,1264,
            1288,1305,1322,1339,1356,1380,1397,1414,1431,1448,
            1472,1489,1506,1523,1540,1564,1581,1598,1615,1632,
            1656,1673,1690,1707,1724,1748,1765,1782,1799,1816};
            //PR通信プロトコルの名称
            ProtocolStrTbl = new string[]{"Alrelia", "Modbus(RTU)", "Modbus(ASCII)"};
            //通信速度（文字列対応表）
            BaudRateStrTbl = new string[]{"1200","2400","4800","9600","19200","38400","57600","76800","115200"};
            //通信速度（数値対応表）
            BaudRateTbl = new Int32[]{ 1200, 2400, 4800, 9600, 19200, 38400, 57600, 76800, 115200};

            //データ長
            DataBitsTbl = new Int32[]{ 7, 8};
            //パリティ
            ParityTbl = new System.IO.Ports.Parity[]{ System.IO.Ports.Parity.None, System.IO.Ports.Parity.Odd, System.IO.Ports.Parity.Even};
            //ストップビット
            StopBitsTbl = new System.IO.Ports.StopBits[]{ System.IO.Ports.StopBits.One, System.IO.Ports.StopBits.Two};
        }

        //ウインドウ配置
        void MainWindowSetup()
        {
            //メインメニュー
            this.Menu = new System.Windows.Forms.MenuStrip();
            // All items are created before any is configured because the AddRange calls below
            // refer to later items.
            this.MenuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuOpenFile = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuSaveFile = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuSaveAsFile = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuClose = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuEtc = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuComSetting = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuInitSetting = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuVersion = new System.Windows.Forms.ToolStripMenuItem();
            //送信ボタン＆オートチェック
            this.SendButton = new System.Windows.Forms.CheckBox();
            this.RepeatButton = new System.Windows.Forms.CheckBox();
            //ロギングボタン
            this.StartStop = new System.Windows.Forms.CheckBox();
            //メインウインドウ（全体のグループボックス）
            MainWindowGroup = new System.Windows.Forms.GroupBox();
            //送信データ、受信データのスクロールバー付きパネル
            this.panel1 = new System.Windows.Forms.Panel();
            
            //インターバルタイマー
            this.IntervalTimerDsp = new System.Windows.Forms.Label();
            this.IntervalTimerlabel = new System.Windows.Forms.Label();
            //アクセスタイマー
            this.AccessTimerDsp = new System.Windows.Forms.Label();
            this.AccessTimerLabel = new System.Windows.Forms.Label();
            //送受信フレーム
            this.SendGroup = new System.Windows.Forms.GroupBox();
            //ロギングフレーム
            this.LogGroup = new System.Windows.Forms.GroupBox();
            //通信設定フレーム
            this.ProtocolLabel = new System.Windows.Forms.Label();
            this.BaudRateLabel = new System.Windows.Forms.Label();
            this.ComSetLabel = new System.Windows.Forms.Label();
            this.ComLabel = new System.Windows.Forms.Label();
            //タイマーフレーム
            this.TimerGroup = new System.Windows.Forms.GroupBox();
            //送信データラベル,受信データラベル,ステータスラベル
            this.SendLabel = new System.Windows.Forms.Label();
            //送信データクリアボタン
            this.SendClear = new System.Windows.Forms.Button();
            this.ReceiveLabel = new System.Windows.Forms.Label();
            //受信データクリアボタン
            this.ReceiveClear = new System.Windows.Forms.Button();
            //送信ランプ色見本
            this.SendLampSample = new System.Windows.Forms.Label();
            //送信ランプラベル
            this.SendLampLabel = new System.Windows.Forms.Label();
            //タイムアウトランプ色見本
            this.TimeOutLampSample = new System.Windows.Forms.Label();
            //タイムアウトランプラベル
            this.TimeOutLampLabel = new System.Windows.Forms.Label();
            //ＢＣＣラベル
            this.BccLabel = new System.Windows.Forms.Label();
            //ステータスラベル
            this.StatusLabel = new System.Windows.Forms.Label();
            
            //メインメニュー
            Menu.BackColor = SystemColors.Control;
            // The strip holds the two top menus; each submenu item gets its own Click handler
            // below.
            Menu.Items.AddRange(new ToolStripItem[] { this.MenuFile, this.MenuEtc });
            Menu.Location = new System.Drawing.Point(0, 0);
            Menu.Size = new System.Drawing.Size(482, 26);
            Menu.TabStop = false;
            Menu.Text = "Menu";

            //メインメニュー（ファイル）
            MenuFile.DropDownItems.AddRange(new ToolStripItem[] { this.MenuOpenFile, this.MenuSaveFile, this.MenuSaveAsFile, this.MenuClose });
            MenuFile.Size = new System.Drawing.Size(85, 22);
            MenuFile.Text = "File";
            MenuOpenFile.Size = new System.Drawing.Size(190, 22);
            MenuOpenFile.Text = "Open...";
            // Opening is also reachable by dropping a file; both routes end in OpenFile.
            MenuOpenFile.Click += new System.EventHandler(MenuOpenFile_Click);
            MenuSaveFile.Size = new System.Drawing.Size(190, 22);
            MenuSaveFile.Text = "Save";
            MenuSaveFile.Click += new System.EventHandler(MenuSaveFile_Click);
            MenuSaveAsFile.Size = new System.Drawing.Size(190, 22);
            MenuSaveAsFile.Text = "Save as...";
            MenuSaveAsFile.Click += new System.EventHandler(MenuSaveAsFile_Click);
            MenuClose.Size = new System.Drawing.Size(190, 22);
            MenuClose.Text = "Close";
            MenuClose.Click += new System.EventHandler(MenuClose_Click);
            //メインメニュー（その他）
            MenuEtc.DropDownItems.AddRange(new ToolStripItem[] { this.MenuComSetting, this.MenuInitSetting, this.MenuVersion });
            MenuEtc.Size = new System.Drawing.Size(75, 22);
            MenuEtc.Text = "Others";
            MenuComSetting.Size = new System.Drawing.Size(154, 22);
            MenuComSetting.Text = "ComSetting";
            MenuComSetting.Click += new System.EventHandler(MenuComSetting_Click);
            MenuInitSetting.Size = new System.Drawing.Size(154, 22);
            MenuInitSetting.Text = "InitSetting";
            MenuInitSetting.Click += new System.EventHandler(MenuInitSetting_Click);
            MenuVersion.Size = new System.Drawing.Size(154, 22);
            MenuVersion.Text = "Version";
            MenuVersion.Click += new System.EventHandler(MenuVersion_Click);

            //ProtocolType
            //・右合わせ
            ProtocolLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            ProtocolLabel.BorderStyle = BorderStyle.Fixed3D;
            ProtocolLabel.Location = new System.Drawing.Point(235, 8);
            ProtocolLabel.Size = new System.Drawing.Size(87, 18);
            ProtocolLabel.TabStop = false;
            ProtocolLabel.TextAlign = ContentAlignment.MiddleCenter;

            //ComPort
            //・右合わせ
            ComLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            ComLabel.BorderStyle = BorderStyle.Fixed3D;
            ComLabel.Location = new System.Drawing.Point(323, 8);
            ComLabel.Size = new System.Drawing.Size(51, 18);
            ComLabel.TabStop = false;
            ComLabel.TextAlign = ContentAlignment.MiddleCenter;

            //BaudRate
            //・右合わせ
            BaudRateLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            BaudRateLabel.BorderStyle = BorderStyle.Fixed3D;
            BaudRateLabel.Location = new System.Drawing.Point(375, 8);
            BaudRateLabel.Size = new System.Drawing.Size(61, 18);
            BaudRateLabel.TabStop = false;
            BaudRateLabel.TextAlign = ContentAlignment.MiddleCenter;

            //データビット
            //・右合わせ
            ComSetLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            ComSetLabel.BorderStyle = BorderStyle.Fixed3D;
            ComSetLabel.Location = new System.Drawing.Point(437, 8);
            ComSetLabel.Size = new System.Drawing.Size(40, 18);
            ComSetLabel.TabStop = false;
            ComSetLabel.TextAlign = ContentAlignment.MiddleCenter;

            //グループ箱
            //・上左右下合わせ
            MainWindowGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // Column headers, lamp legends and the scrolling row panel share this group, which
            // stretches with the window.
            MainWindowGroup.Controls.Add(SendLabel);
            MainWindowGroup.Controls.Add(SendClear);
            MainWindowGroup.Controls.Add(ReceiveLabel);
            MainWindowGroup.Controls.Add(ReceiveClear);
            MainWindowGroup.Controls.Add(SendLampSample);
            MainWindowGroup.Controls.Add(SendLampLabel);
            MainWindowGroup.Controls.Add(TimeOutLampSample);
            MainWindowGroup.Controls.Add(TimeOutLampLabel);
            MainWindowGroup.Controls.Add(BccLabel);
            MainWindowGroup.Controls.Add(StatusLabel);
            MainWindowGroup.Controls.Add(this.panel1);
            MainWindowGroup.Location = new System.Drawing.Point(4, 27);
            MainWindowGroup.Size = new System.Drawing.Size(474, 415);
            MainWindowGroup.TabStop = false;
            MainWindowGroup.Text = "Send Data Set";
            SendLabel.AutoSize = true;
            SendLabel.Text = "Send";
            SendLabel.Location = new System.Drawing.Point(42, 30);
            SendLabel.TabStop = false;
            SendClear.UseVisualStyleBackColor = true;
            SendClear.Text = "Clear";
            SendClear.Location = new System.Drawing.Point(88, 20);
            SendClear.Size = new System.Drawing.Size(60, 23);
            SendClear.TabStop = false;
            SendClear.Click += new System.EventHandler(SendClear_Click);
            ReceiveLabel.AutoSize = true;
            ReceiveLabel.Text = "Receive";
            ReceiveLabel.Location = new System.Drawing.Point(216, 30);
            ReceiveLabel.TabStop = false;
            ReceiveClear.UseVisualStyleBackColor = true;
            ReceiveClear.Text = "Clear";
            ReceiveClear.Location = new System.Drawing.Point(262, 20);
            ReceiveClear.Size = new System.Drawing.Size(60, 23);
            ReceiveClear.TabStop = false;
            ReceiveClear.Click += new System.EventHandler(ReceiveClear_Click);
            //・右合わせ
            SendLampSample.AutoSize = false;
            SendLampSample.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            SendLampSample.BackColor = Color.Lime;
            SendLampSample.BorderStyle = BorderStyle.FixedSingle;
            SendLampSample.Location = new System.Drawing.Point(346, 16);
            SendLampSample.Size = new System.Drawing.Size(9, 9);
            SendLampSample.TabStop = false;
            //・右合わせ
            SendLampLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            SendLampLabel.AutoSize = true;
            SendLampLabel.Text = "Send";
            SendLampLabel.Location = new System.Drawing.Point(359, 15);
            SendLampLabel.TabStop = false;
            //・右合わせ
            TimeOutLampSample.AutoSize = false;
            TimeOutLampSample.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            TimeOutLampSample.BackColor = Color.Red;
            TimeOutLampSample.BorderStyle = BorderStyle.FixedSingle;
            TimeOutLampSample.Location = new System.Drawing.Point(395, 16);
            TimeOutLampSample.Size = new System.Drawing.Size(9, 9);
            TimeOutLampSample.TabStop = false;
            //・右合わせ
            TimeOutLampLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            TimeOutLampLabel.AutoSize = true;
            TimeOutLampLabel.Text = "Time Out";
            TimeOutLampLabel.Location = new System.Drawing.Point(406, 15);
            TimeOutLampLabel.TabStop = false;
            //・右合わせ
            BccLabel.AutoSize = true;
            BccLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            BccLabel.Location = new System.Drawing.Point(390, 30);
            BccLabel.TabStop = false;
            //・右合わせ
            StatusLabel.AutoSize = true;
            StatusLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            StatusLabel.Text = "Status";
            StatusLabel.Location = new System.Drawing.Point(424, 30);
            StatusLabel.TabStop = false;
            //・上左右下合わせ
            panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // The panel sits under the header line and stretches with the group; the rows are its
            // children, so they scroll inside it.
            panel1.Location = new System.Drawing.Point(2, 44);
            panel1.Size = new System.Drawing.Size(470, 361);
            panel1.TabStop = false;
            // The three bottom groups anchor to the bottom edge, so they stay below the row area
            // when a sizable window grows.
            SendGroup.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            SendGroup.Controls.Add(RepeatButton);
            SendGroup.Controls.Add(SendButton);
            SendGroup.Location = new System.Drawing.Point(4, 447);
            SendGroup.Size = new System.Drawing.Size(210, 55);
            SendGroup.TabStop = false;
            SendGroup.Text = "Sending";
            RepeatButton.Appearance = System.Windows.Forms.Appearance.Button;
            RepeatButton.Location = new System.Drawing.Point(112, 19);
            RepeatButton.Size = new System.Drawing.Size(85, 25);
            RepeatButton.TabStop = false;
            RepeatButton.Text = "Repeat";
            RepeatButton.TextAlign = ContentAlignment.MiddleCenter;
            RepeatButton.UseVisualStyleBackColor = true;
            RepeatButton.Click += new System.EventHandler(RepeatButton_Click);
            SendButton.Appearance = System.Windows.Forms.Appearance.Button;
            SendButton.Location = new System.Drawing.Point(13, 19);
            SendButton.Size = new System.Drawing.Size(85, 25);
            SendButton.TabStop = false;
            SendButton.Text = "Send";
            SendButton.TextAlign = ContentAlignment.MiddleCenter;
            SendButton.UseVisualStyleBackColor = true;
            SendButton.Click += new System.EventHandler(SendButton_Click);
            LogGroup.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            LogGroup.Controls.Add(StartStop);
            LogGroup.Location = new System.Drawing.Point(226, 447);
            LogGroup.Size = new System.Drawing.Size(108, 55);
            LogGroup.TabStop = false;
            LogGroup.Text = "Logging";
            StartStop.Appearance = System.Windows.Forms.Appearance.Button;
            StartStop.Location = new System.Drawing.Point(12, 19);
            StartStop.Size = new System.Drawing.Size(85, 25);
            StartStop.TabStop = false;
            StartStop.Text = "Start";
            StartStop.TextAlign = ContentAlignment.MiddleCenter;
            StartStop.UseVisualStyleBackColor = true;
            StartStop.Click += new System.EventHandler(StartStop_Click);
            //・右合わせ
            TimerGroup.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            TimerGroup.Controls.Add(IntervalTimerDsp);
            TimerGroup.Controls.Add(IntervalTimerlabel);
            TimerGroup.Controls.Add(AccessTimerDsp);
            TimerGroup.Controls.Add(AccessTimerLabel);
            TimerGroup.Location = new System.Drawing.Point(355, 447);
            TimerGroup.Size = new System.Drawing.Size(123, 55);
            TimerGroup.TabStop = false;
            TimerGroup.Text = "Timer";
            IntervalTimerDsp.BorderStyle = BorderStyle.Fixed3D;
            IntervalTimerDsp.Location = new System.Drawing.Point(17, 32);
            IntervalTimerDsp.Size = new System.Drawing.Size(60, 16);
            IntervalTimerDsp.TabStop = false;
            IntervalTimerDsp.TextAlign = ContentAlignment.MiddleRight;
            IntervalTimerlabel.AutoSize = true;
            IntervalTimerlabel.Location = new System.Drawing.Point(78, 35);
            IntervalTimerlabel.TabStop = false;
            IntervalTimerlabel.Text = "msec";
            AccessTimerDsp.BorderStyle = BorderStyle.Fixed3D;
            AccessTimerDsp.Location = new System.Drawing.Point(17, 15);
            AccessTimerDsp.Size = new System.Drawing.Size(60, 16);
            AccessTimerDsp.TabStop = false;
            AccessTimerDsp.TextAlign = ContentAlignment.MiddleRight;
            AccessTimerLabel.AutoSize = true;
            AccessTimerLabel.Location = new System.Drawing.Point(78, 18);
            AccessTimerLabel.TabStop = false;
            AccessTimerLabel.Text = "msec";

            //ラベル,テキストボックス,ラベル
            Number = new System.Windows.Forms.Label[numberTbl_ubound + 1];
            // Arrays cover all 99 rows whatever LineSize is, so later changes to LineSize only
            // change which rows are placed on the panel.
            SendSw = new System.Windows.Forms.CheckBox[numberTbl_ubound + 1];
            SendData = new SendData[numberTbl_ubound + 1];
            ReceiveData = new System.Windows.Forms.TextBox[numberTbl_ubound + 1];
            BccData = new System.Windows.Forms.Label[numberTbl_ubound + 1];
            SendLamp = new System.Windows.Forms.Label[numberTbl_ubound + 1];

            //1行目以下
            for (Int32 i = 0; i <= numberTbl_ubound; i++)
            {
                // PointYTbl steps 17 pixels per row with a 24-pixel step after every fifth row, so
                // rows 0 to 5 sit at 0, 17, 34, 51, 68 and 92.
                Int32 pointY = PointYTbl[i];

                //ラベル
                Number[i] = new System.Windows.Forms.Label();
                Number[i].AutoSize = true;
                Number[i].Font = new System.Drawing.Font("MS Gothic", 9, FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
                Number[i].Text = NumberTbl[i];
                Number[i].TabStop = false;
                // Number labels and check boxes sit 2 pixels below the text boxes' top edge to
                // line up with the text.
                Int32 labelY = pointY + 2;
                Number[i].Location = new System.Drawing.Point(0, labelY);

                //チェックボックス
                SendSw[i] = new System.Windows.Forms.CheckBox();
                SendSw[i].AutoSize = false;
                SendSw[i].UseVisualStyleBackColor = true;
                SendSw[i].TabStop = false;
                SendSw[i].Location = new System.Drawing.Point(17, labelY);
                SendSw[i].Size = new System.Drawing.Size(13, 13);

                //テキストボックス
                SendData[i] = new SendData();
                SendData[i].AutoSize = false;
                SendData[i].Font = new System.Drawing.Font("MS Gothic", 9, FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
                // The row index travels with the control so OneDataSend can find the row from the
                // event sender alone.
                SendData[i].Index = i;
                SendData[i].TabStop = true;
                // Tab order follows row order, and only the send boxes are tab stops, so Tab moves
                // from one send line to the next.
                SendData[i].TabIndex = i;
                SendData[i].Location = new System.Drawing.Point(38, pointY);
                SendData[i].Size = new System.Drawing.Size(167, 16);
                // Enter in a send box sends that one row when the window is idle.
                SendData[i].KeyDown += new System.Windows.Forms.KeyEventHandler(SendData_KeyDown);
                // Double-click sends that one row when the window is idle.
                SendData[i].MouseDoubleClick += SendData_MouseClick;

                ReceiveData[i] = new System.Windows.Forms.TextBox();
                ReceiveData[i].AutoSize = false;
                ReceiveData[i].Font = new System.Drawing.Font("MS Gothic", 9, FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
                // Replies are filled only by code.
                ReceiveData[i].ReadOnly = true;
                ReceiveData[i].TabStop = false;
                ReceiveData[i].Location = new System.Drawing.Point(212, pointY);
                ReceiveData[i].Size = new System.Drawing.Size(167, 16);

                //ラベル
                BccData[i] = new System.Windows.Forms.Label();
                BccData[i].AutoSize = false;
                BccData[i].Font = new System.Drawing.Font("MS Gothic", 9, FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
                BccData[i].BorderStyle = BorderStyle.Fixed3D;
                BccData[i].TabStop = false;
                BccData[i].TextAlign = ContentAlignment.MiddleLeft;
                BccData[i].Location = new System.Drawing.Point(386, pointY);
                BccData[i].Size = new System.Drawing.Size(33, 16);

                //ラベル
                SendLamp[i] = new System.Windows.Forms.Label();
                SendLamp[i].AutoSize = false;
                SendLamp[i].BackColor = Color.Lime;
                SendLamp[i].BorderStyle = BorderStyle.FixedSingle;
                SendLamp[i].TabStop = false;
                // The 9-pixel lamp is pushed 4 pixels down to centre it on the 16-pixel row.
                SendLamp[i].Location = new System.Drawing.Point(434, pointY + 4);
                SendLamp[i].Size = new System.Drawing.Size(9, 9);

                // Only the first LineSize rows are added here; PanelReflesh re-adds rows from the
                // same arrays when LineSize changes later.
                if (i < LineSize)
                {
                    panel1.Controls.Add(Number[i]);
                    panel1.Controls.Add(SendSw[i]);
                    panel1.Controls.Add(SendData[i]);
                    panel1.Controls.Add(ReceiveData[i]);
                    panel1.Controls.Add(BccData[i]);
                    panel1.Controls.Add(SendLamp[i]);
                }
            }

            //mainwindow
            this.AllowDrop = true;//ドラッグアンドドロップを有効

            // Font-based scaling against a 6 by 12 base size lets the layout scale on systems with
            // a different font size.
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;

            // WindowStyle comes from InitSetting.ini, loaded earlier in the constructor.
            if (WindowStyle == 0)
            {
                FormBorderStyle = FormBorderStyle.FixedSingle;//最大化ボタンなし
                MaximizeBox = false;
            }
            else
            {
                FormBorderStyle = FormBorderStyle.Sizable;
                MaximizeBox = true;
            }

            WindowState = System.Windows.Forms.FormWindowState.Normal;
            // The fixed layout size; the hard-coded positions above assume this client area.
            ClientSize = new System.Drawing.Size(482, 508);
            Controls.Add(this.ComLabel);
            Controls.Add(this.ComSetLabel);
            Controls.Add(this.BaudRateLabel);
            Controls.Add(this.ProtocolLabel);
            Controls.Add(this.MainWindowGroup);
            Controls.Add(this.Menu);
            Controls.Add(this.SendGroup);
            Controls.Add(this.LogGroup);
            Controls.Add(this.TimerGroup);
            MainMenuStrip = Menu;
            // Width stays at the fixed layout width so the columns never overlap; height may
            // shrink down to the menu.
            MinimumSize = new System.Drawing.Size(488, 38);
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "ComSamp3";

            // Resize handlers are attached only once the window is shown, so MainWindow_Resize
            // does not run while ClientSize and controls are being set up.
            this.Shown += new System.EventHandler(MainWindow_Shown);
          
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(MainWindow_FormClosing);
            
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(MainWindow_FormClosed);
            
            // Only file drops are accepted; see MainWindow_DragEnter.
            this.DragDrop += new System.Windows.Forms.DragEventHandler(MainWindow_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(MainWindow_DragEnter);

            // Turned on last, after every row is on the panel, so the scroll range covers all
            // placed rows.
            panel1.AutoScroll = true;
        }

        //送信データ+受信データラインが少ない時はウインドウサイズに合した表示
        void PanelReflesh()
        {
            // Scrolling is off while rows are removed and re-added, then restored at the end.
            panel1.AutoScroll = false;

            // Clear only detaches the controls; they stay in the row arrays, keeping their text
            // and check state, so hidden rows reappear unchanged if LineSize grows.
            panel1.Controls.Clear();
            if (WindowStyle == 0)
            {
                //固定窓
                FormBorderStyle = FormBorderStyle.FixedSingle;
                // Switching back to fixed also restores the normal state and original client size,
                // since the fixed layout does not follow resizing.
                WindowState = System.Windows.Forms.FormWindowState.Normal;
                ClientSize = new System.Drawing.Size(482, 508);
                MaximizeBox = false;
            }
            else
            {
                //可変窓
                FormBorderStyle = FormBorderStyle.Sizable;
                MaximizeBox = true;
            }

            // Rows 0 to LineSize - 1; with LineSize 20 that is rows 0 to 19.
            for (Int32 i = 0; i <= LineSize - 1; i++)
            {
                panel1.Controls.Add(Number[i]);
                panel1.Controls.Add(SendSw[i]);
                panel1.Controls.Add(SendData[i]);
                panel1.Controls.Add(ReceiveData[i]);
                panel1.Controls.Add(BccData[i]);
                panel1.Controls.Add(SendLamp[i]);
            }

            // Re-enabled so the new row count sets the scroll range.
            panel1.AutoScroll = true;
        }

        #endregion

        #region "イニシャルデータ"

        void InitSettingWindowSetup()
        {
            // Each item list is filled once here; MenuInitSetting_Click sets the selections from
            // the current fields before each showing.
            InitSettingWindow = new InitSetting();//初期設定ウインドウ
            InitSettingWindow.Text = "ComSamp3";
            // Item order must match the WindowStyle values 0 and 1, because SelectedIndex is
            // stored directly.
            InitSettingWindow.WindowStyle.Items.Add("Fixed");//固定
            InitSettingWindow.WindowStyle.Items.Add("Sizable");//可変
            // The limits keep the Value assignments in MenuInitSetting_Click valid, since LineSize
            // and LogingSize are range-checked against the same constants when read from file.
            InitSettingWindow.LineSize.Maximum = LineSizeMax;
            InitSettingWindow.LineSize.Minimum = LineSizeMin;
            InitSettingWindow.AutoClear.Items.Add("off");//オフ
            InitSettingWindow.AutoClear.Items.Add("on");//オン
            InitSettingWindow.LogingSize.Maximum = LogingSizeMax;
            InitSettingWindow.LogingSize.Minimum = LogingSizeMin;
        }

        void ComSettingWindowSetup()
        {
            //通信パラメータ
            ComSettingWindow = new ComSetting();//通信設定ウインドウ
            ComSettingWindow.Text = "ComSamp3";
            //全クラスポートを読み込む
            GetSerialPort();
            // Each list's item order equals its stored index and its table order, because
            // MenuComSetting_Click copies SelectedIndex straight into the field.
            ComSettingWindow.DataBits.Items.Add("7");//7Bit
            ComSettingWindow.DataBits.Items.Add("8");//8Bit
            ComSettingWindow.Parity.Items.Add("none");//なし
            ComSettingWindow.Parity.Items.Add("odd");//奇数
            ComSettingWindow.Parity.Items.Add("even");//偶数
            ComSettingWindow.StopBits.Items.Add("1");//1Bit
            ComSettingWindow.StopBits.Items.Add("2");//2Bit
            // Same order as BaudRateTbl, so index 3 is 9600.
            ComSettingWindow.BaudRate.Items.Add("1200");//1200
            ComSettingWindow.BaudRate.Items.Add("2400");//2400
            ComSettingWindow.BaudRate.Items.Add("4800");//4800
            ComSettingWindow.BaudRate.Items.Add("9600");//9600
            ComSettingWindow.BaudRate.Items.Add("19200");//19200
            ComSettingWindow.BaudRate.Items.Add("38400");//38400
            ComSettingWindow.BaudRate.Items.Add("57600");//57600
            ComSettingWindow.BaudRate.Items.Add("76800");//76800
            ComSettingWindow.BaudRate.Items.Add("115200");//115200
            // Order matches ProtocolStrTbl and the Protocol switch in SendRequest.
            ComSettingWindow.Protocol.Items.Add("Alrelia");
            ComSettingWindow.Protocol.Items.Add("Modbus(RTU)");//Modbus(RTU)
            ComSettingWindow.Protocol.Items.Add("Modbus(ASCII)");//Modbus(ASCII)
            ComSettingWindow.Bcc.Items.Add("off");//オフ
            ComSettingWindow.Bcc.Items.Add("on");//オン
            // Limits match the range checks in ComSettingFileOpen, so loaded values can be
            // assigned to the controls.
            ComSettingWindow.TimeOutTime.Maximum = TimeOutTimeMax;
            ComSettingWindow.TimeOutTime.Minimum = TimeOutTimeMin;
            ComSettingWindow.IntervalTime.Maximum = IntervalTimeMax;
            ComSettingWindow.IntervalTime.Minimum = IntervalTimeMin;
            ComSettingWindow.DelayTime.Maximum = DelayTimeMax;
            ComSettingWindow.DelayTime.Minimum = DelayTimeMin;
        }

        #endregion

        #region "オリジナルサブルーチン"

        void GetSerialPort()
        {
            //全クラスポートを読み込む
            string[] strPortList;
            // Stays "---" unless the current Port is among the ports found now.
            string oldport = "---";

            SetCOMStrTbl();
            // The port list is rebuilt each call, so ports added or removed since start appear the
            // next time the dialog opens.
            ComSettingWindow.Port.Items.Clear();
            strPortList = COMStrTbl;

            if (strPortList.Length == 0)
            {
                // With no ports, "---" is the only entry, and MenuComSetting_Click selects it by
                // index 0.
                ComSettingWindow.Port.Items.Add("---");//なし
            }
            else
            {
                for (Int32 i = 0; i <= strPortList.Length - 1; i++)
                {
                    // Port keeps its value only if still present. For example, with Port "COM3"
                    // and ports COM1 and COM4 found, Port becomes "---".
                    if (Port == strPortList[i])
                    {
                        oldport = COMStrTbl[i];
                    }
                    ComSettingWindow.Port.Items.Add(COMStrTbl[i]);
                }
            }
            // Port is "---" or a name in the current list, so ComPortSetup never opens a port that
            // was not enumerated.
            Port = oldport;
        }

        void SetCOMStrTbl()
        {
            // Names are read from the system at each call.
            string[] coms = System.IO.Ports.SerialPort.GetPortNames();
            // Default string order, so "COM10" sorts before "COM2".
            Array.Sort(coms);
            COMStrTbl = coms;
        }

        /// <summary>
        /// Reopens the port, refreshes the status labels and applies the interval; called at start
        /// and after the ComSetting dialog is accepted.
        /// </summary>
        void ComSampSetup()
        {
            //ポートチェンジ
            ComPortSetup();
            //その他の通信表示部をセットする
            ComParaDspSetup();
            //インターバルタイマーの値をセット
            IntervalTimer.Interval = IntervalTime;
        }

        /// <summary>
        /// The short code label is built in pieces. For example, protocol 0 with Bcc 1, DataBits 1,
        /// Parity 0 and StopBits 1 gives "B8N2"; Modbus with DataBits 1, Parity 2 and StopBits 0
        /// gives "8E1".
        /// </summary>
        void ComParaDspSetup()
        {
            //COMポートをセットする
            ComLabel.Text = Port;
            //プロトコルをセットする
            ProtocolLabel.Text = ProtocolStrTbl[Protocol];
            //ボーレート
            BaudRateLabel.Text = BaudRateStrTbl[BaudRate] + "bps";
            //データビット・パリティ等
            switch (Protocol)
            {
                // Only protocol 0 shows the BCC flag; the Modbus protocols start the label empty.
                case 0:
                    switch (Bcc)
                    {
                        case 0:
                            //なし
                            ComSetLabel.Text = "N";
                            break;
                        case 1:
                            //あり
                            ComSetLabel.Text = "B";
                            break;
                    }
                    break;
                default:
                    ComSetLabel.Text = "";
                    break;
            }

            // Data bits index 0 is 7 bits and 1 is 8 bits.
            switch (DataBits)
            {
                //「データ長」bit
                case 0:
                    //7bit
                    ComSetLabel.Text = ComSetLabel.Text + "7";
                    break;
                case 1:
                    //8bit
                    ComSetLabel.Text = ComSetLabel.Text + "8";
                    break;
            }

            switch (Parity)
            {
                //「パリティ」
                case 0:
                    //なし
                    ComSetLabel.Text = ComSetLabel.Text + "N";
                    break;
                case 1:
                    //奇数
                    ComSetLabel.Text = ComSetLabel.Text + "O";
                    break;
                case 2:
                    //偶数
                    ComSetLabel.Text = ComSetLabel.Text + "E";
                    break;
            }

            // Stop bits index 0 is one bit and 1 is two bits, so the default 1 means two stop
            // bits.
            switch (StopBits)
            {
                //「ストップビット」bit
                case 0:
                    //1bit
                    ComSetLabel.Text = ComSetLabel.Text + "1";
                    break;
                case 1:
                    //2bit
                    ComSetLabel.Text = ComSetLabel.Text + "2";
                    break;
            }

            // The check column header names the check used by each protocol.
            switch (Protocol)
            {
                //プロトコルによる変更
                case 0:
                    BccLabel.Text = "BCC";
                    break;
                case 1:
                    //Modbus(RTU)
                    BccLabel.Text = "CRC";
                    break;
                case 2:
                    //Modbus(ASCII)
                    BccLabel.Text = "LRC";
                    break;
            }

            // Shows the interval the timer was just given.
            IntervalTimerDsp.Text = Convert.ToString(IntervalTime);
        }

        /// <summary>
        /// Port settings are applied one at a time; a failing setting shows an error and falls back
        /// to the same defaults InitialFileOpen uses, without saving them to ComSetting.ini.
        /// </summary>
        void ComPortSetup()
        {
            //既存のオープンしているポートを閉じる
            serialPort1.Close();
            // With "---" the port stays closed, and a later send fails in TxdControl with the
            // error the closed port raises.
            if (Port != "---")
            {
                //ポートを開く（オープン）
                try
                {
                    //初期ポート設定
                    serialPort1.PortName = Port;
                    // The port name can only be set on a closed port, which is why the port is
                    // closed first.
                    serialPort1.Open();
                }
                catch (Exception ex)
                {
                    // On a failed open, Port becomes "---", but the remaining settings are still
                    // applied to the closed port.
                    ErrorMessageBox(ex.Message);
                    Port = "---";
                }

                //ボーレート設定
                try
                {
                    // An index outside the table throws here and falls back to index 3, which is
                    // 9600.
                    serialPort1.BaudRate = BaudRateTbl[BaudRate];
                }
                catch (Exception ex)
                {
                    ErrorMessageBox(ex.Message + "Baud rate setting is out of range.");
                    // The fallback also updates the field, so the status labels and a later
                    // settings save show the value in use.
                    BaudRate = 3;
                    serialPort1.BaudRate = BaudRateTbl[3];
                }

                //データビット
                try
                {
                    serialPort1.DataBits = DataBitsTbl[DataBits];
                }
                catch (Exception ex)
                {
                    ErrorMessageBox(ex.Message + "Data bit setting is out of range.");//データビット設定が不適切
                    // Fallback index 1 is 8 data bits.
                    DataBits = 1;
                    serialPort1.DataBits = DataBitsTbl[1];
                }

                //パリティビット
                try
                {
                    serialPort1.Parity = ParityTbl[Parity];
                }
                catch (Exception ex)
                {
                    ErrorMessageBox(ex.Message + "Parity bit setting is out of range.");//パリティビット設定が不適切
                    Parity = 0;
                    serialPort1.Parity = ParityTbl[0];
                }

                //ストップビット
                try
                {
                    serialPort1.StopBits = StopBitsTbl[StopBits];
                }
                catch (Exception ex)
                {
                    ErrorMessageBox(ex.Message + "Stop bit setting is out of range.");//ストップビット設定が不適切
                    // Fallback index 1 is two stop bits, matching the default in InitialFileOpen.
                    StopBits = 1;
                    serialPort1.StopBits = StopBitsTbl[1];
                }
            }
        }


        #endregion

        #region "メインウインドウイベント"

        /// <summary>
        /// Attached here, after the window is shown, so layout during construction does not trigger
        /// them.
        /// </summary>
        private void MainWindow_Shown(object sender, System.EventArgs e)
        {
            this.ResizeBegin +=new EventHandler(MainWindow_ResizeBegin);
            this.Resize += new System.EventHandler(MainWindow_Resize);
            this.ResizeEnd += new EventHandler(MainWindow_ResizeEnd);
        }

        /// <summary>
        /// Runs for every close, including File &gt; Close and the title-bar button.
        /// </summary>
        private void MainWindow_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            switch (QuestionMessageBox("Is it okay to finish?"))
            {
                // Cancel keeps the window open; OK, or closing the box, which MessageBox reports
                // as Cancel for OKCancel, decides as shown.
                case System.Windows.Forms.DialogResult.Cancel:
                    e.Cancel = true;
                    break;
            }
        }

        /// <summary>
        /// Runs only after closing was not cancelled; an open logging file is closed first so its
        /// buffered rows are written.
        /// </summary>
        private void MainWindow_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // Only logging mode holds an open file.
            if (SendMode == SENDMODE.LogingMode)
            {
                CloseLogingFile();
            }
            //ポートを閉じる
            serialPort1.Close();
        }

        /// <summary>
        /// Scrolling is suspended during a drag-resize and restored in MainWindow_ResizeEnd, so the
        /// panel does not recompute its scroll range on every step.
        /// </summary>
        private void MainWindow_ResizeBegin(object sender, System.EventArgs e)
        {
            panel1.AutoScroll = false;
        }

        /// <summary>
        /// Splits the panel width between send and reply columns and moves the columns to its
        /// right.
        /// </summary>
        private void MainWindow_Resize(object sender, System.EventArgs e)
        {
            Int32 No;
            Int32 MoveX, LampX, Kiriage, BccX, Chx, Lineh;
            Size SdCoWd;
            Point pt;
            // With the initial panel width 470: Chx = (470 - 136) / 2 = 167, MoveX = 212, BccX =
            // 386 and LampX = 434, the same positions and width MainWindowSetup gives.
            Chx = (panel1.Size.Width - 136) / 2;
            MoveX = Chx + 45;
            BccX = Chx + MoveX + 7;
            LampX = BccX + 48;
            // Kiriage shifts the Receive header 4 pixels right of its column, as the initial 216
            // against 212 shows.
            Kiriage = 4;
            Lineh = 16;
            SdCoWd = new Size(Chx, Lineh);
            //ラベル
            pt = ReceiveLabel.Location;
            ReceiveLabel.Location = new Point(MoveX + Kiriage, pt.Y);
            pt = ReceiveClear.Location;
            ReceiveClear.Location = new Point(MoveX + 50, pt.Y);
            // All 99 rows are moved, hidden ones too, so rows added back later by PanelReflesh
            // match the current width.
            for (No = 0; No <= numberTbl_ubound; No++)
            {
                pt = ReceiveData[No].Location;
                ReceiveData[No].Location = new Point(MoveX, pt.Y);
                pt = BccData[No].Location;
                BccData[No].Location = new Point(BccX, pt.Y);
                pt = SendLamp[No].Location;
                SendLamp[No].Location = new Point(LampX, pt.Y);
                SendData[No].Size = SdCoWd;
                ReceiveData[No].Size = SdCoWd;
            }
        }
        /// <summary>
        /// Restores scrolling after the drag, with the final layout.
        /// </summary>
        private void MainWindow_ResizeEnd(object sender, System.EventArgs e)
        {
            panel1.AutoScroll = true;
        }

        private void MenuOpenFile_Click(object sender, System.EventArgs e)
        {
            //開くファイルダイアログを表示
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            // The filter offers text files first; files of any extension can be chosen.
            dialog.Filter = "text file(*.txt)|*.txt" + "|" + "all file(*.*)|*.*";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                OpenFile(dialog.FileName);
            }
        }

        /// <summary>
        /// Saves the send lines to the file last opened or saved.
        /// </summary>
        private void MenuSaveFile_Click(object sender, System.EventArgs e)
        {
            //データの保存
            if (SettingFileName.Equals("") == true)
            {
                // With no file name yet, Save behaves as Save As.
                MenuSaveAsFile_Click(sender, e);
            }
            else if (SaveSettingFile(SettingFileName) == false)
            {
                ErrorMessageBox(ErrorMessage);
            }
        }

        /// <summary>
        /// The remembered file name changes only when the write succeeds.
        /// </summary>
        private void MenuSaveAsFile_Click(object sender, System.EventArgs e)
        {
            //名前を付けて保存ダイアログを表示
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            dialog.Filter = "text file(*.txt)|*.txt" + "|" + "all file(*.*)|*.*";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (SaveSettingFile(dialog.FileName) == true)
                {
                    // Later plain Saves go to this file.
                    SettingFileName = dialog.FileName;
                }
                else
                {
                    ErrorMessageBox(ErrorMessage);
                }
            }
        }

        private void MenuClose_Click(object sender, System.EventArgs e)
        {
            //このプログラムを終了
            Close();
        }

        /// <summary>
        /// Loads the current values into the dialog, shows it modally, and applies the values only
        /// when the dialog leaves SaveRequest true.
        /// </summary>
        private void MenuInitSetting_Click(object sender, System.EventArgs e)
        {
            // Cleared first so closing the dialog any other way changes nothing.
            InitSettingWindow.SaveRequest = false;
            InitSettingWindow.WindowStyle.SelectedIndex = WindowStyle;
            InitSettingWindow.AutoClear.SelectedIndex = AutoClear;
            InitSettingWindow.LineSize.Value = LineSize;
            InitSettingWindow.LogingSize.Value = LogingSize;
            //モーダル
            InitSettingWindow.ShowDialog();

            // The dialog's controls are read after it closes.
            if (InitSettingWindow.SaveRequest == true)
            {
                WindowStyle = InitSettingWindow.WindowStyle.SelectedIndex;
                LineSize = (Int32)InitSettingWindow.LineSize.Value;
                AutoClear = InitSettingWindow.AutoClear.SelectedIndex;
                LogingSize = (Int32)InitSettingWindow.LogingSize.Value;
                // The panel is rebuilt before saving, so the new LineSize and WindowStyle take
                // effect even if the file write fails.
                PanelReflesh();
                if (InitSettingFileSave() == false)
                {
                    ErrorMessageBox(ErrorMessage);
                }
            }
        }

        /// <summary>
        /// Same pattern as MenuInitSetting_Click; on accept the port is reopened and ComSetting.ini
        /// is rewritten.
        /// </summary>
        private void MenuComSetting_Click(object sender, System.EventArgs e)
        {
            ComSettingWindow.SaveRequest = false;
            // Refreshing first lists ports added since start, and resets Port to "---" if its port
            // has gone.
            GetSerialPort();//全クラスポートを読み込む
            if (Port == "---")
            {
                // Index 0 is "---" when no ports exist, otherwise the first port found.
                ComSettingWindow.Port.SelectedIndex = 0;
            }
            else
            {
                // Setting Text selects the list entry with that name.
                ComSettingWindow.Port.Text = Port;
            }
            ComSettingWindow.DataBits.SelectedIndex = DataBits;
            ComSettingWindow.Parity.SelectedIndex = Parity;
            ComSettingWindow.StopBits.SelectedIndex = StopBits;
            ComSettingWindow.BaudRate.SelectedIndex = BaudRate;
            ComSettingWindow.Protocol.SelectedIndex = Protocol;
            ComSettingWindow.Bcc.SelectedIndex = Bcc;
            ComSettingWindow.TimeOutTime.Value = TimeOutTime;
            ComSettingWindow.IntervalTime.Value = IntervalTime;
            ComSettingWindow.DelayTime.Value = DelayTime;
            ComSettingWindow.ShowDialog();
            if (ComSettingWindow.SaveRequest == true)
            {
                // All values are copied before ComSampSetup, which reads them to reopen the port
                // and relabel the display.
                Port = ComSettingWindow.Port.Text;
                DataBits = ComSettingWindow.DataBits.SelectedIndex;
                Parity = ComSettingWindow.Parity.SelectedIndex;
                StopBits = ComSettingWindow.StopBits.SelectedIndex;
                BaudRate = ComSettingWindow.BaudRate.SelectedIndex;
                Protocol = ComSettingWindow.Protocol.SelectedIndex;
                Bcc = ComSettingWindow.Bcc.SelectedIndex;
                TimeOutTime = (Int32)ComSettingWindow.TimeOutTime.Value;
                IntervalTime = (Int32)ComSettingWindow.IntervalTime.Value;
                DelayTime = (Int32)ComSettingWindow.DelayTime.Value;
                //その他の通信表示部をセットする
                ComSampSetup();
                //設定ファイルに保存する
                if (ComSettingFileSave() == false)
                {
                    ErrorMessageBox(ErrorMessage);
                }
            }
        }

        private void MenuVersion_Click(object sender, System.EventArgs e)
        {
            // A new modal window is created for each showing.
            VersionWindow VerWnd = new VersionWindow();//バージョンウインドウ
            VerWnd.Text = "ComSamp3";
            VerWnd.VersionNumber.Text = "ComSamp3" + " " + "Ver.01.02";
            VerWnd.Copyright.Text = "Copyright(C) 2006-2012 Contoso Devices Ltd. All Rights Reserved.";
            VerWnd.URL.Text = "http://www.vendor.example/";
            VerWnd.ShowDialog();
        }

        private void MainWindow_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // Effect stays None for anything other than files, so other drops are refused.
            if (e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop) == true)
            {
                e.Effect = System.Windows.Forms.DragDropEffects.All;
            }
        }

        private void MainWindow_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            //パスの構造体配列を取得する
            string[] path = e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop) as string[];
            // Only the first dropped file is opened, and any others are ignored. As with File >
            // Open, nothing is opened while a pass is running.
            if (MenuOpenFile.Enabled == true)
            {
                // Items disabled by the Goto*Mode methods block drops the same way they block the
                // menu.
                OpenFile(path[0]);
            }
        }

        /// <summary>
        /// Only an idle window sends a single line; during a pass, or while a single line is in
        /// flight, the double-click is ignored.
        /// </summary>
        private void SendData_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if(SendMode == SENDMODE.WaitMode)
            {
                // The mode is set before sending so ReceiveCompleted returns to wait mode after
                // this one line instead of moving on.
                SendMode = SENDMODE.OneDataMode;
                OneDataSend(sender);
            }
        }

        private void SendData_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if(e.KeyCode == Keys.Return )
            {
                if(SendMode == SENDMODE.WaitMode)
                {
                    SendMode = SENDMODE.OneDataMode;
                    OneDataSend(sender);
                }
            }
        }

        /// <summary>
        /// One click starts a single pass; a second click, while the pass runs, stops it.
        /// </summary>
        private void SendButton_Click(object sender, System.EventArgs e)
        {
            switch (SendMode)
            {
                case SENDMODE.WaitMode:
                    GotoOneLoopMode();
                    OneLoopSend();
                    break;
                case SENDMODE.OneLoopMode:
                    // Stopping only changes the mode; a line already in flight finishes, and
                    // ReceiveCompleted then sends no further line.
                    GotoWaitMode();
                    break;
            }
        }

        /// <summary>
        /// Starts repeated passes; stopping asks first.
        /// </summary>
        private void RepeatButton_Click(object sender, System.EventArgs e)
        {
            switch (SendMode)
            {
                case SENDMODE.WaitMode:
                    GotoRepeatMode();
                    OneLoopSend();
                    break;
                case SENDMODE.RepeatMode:
                    // Cancel keeps repeat mode running.
                    if (QuestionMessageBox("Is it okay to stop?") == System.Windows.Forms.DialogResult.OK)
                    {
                        GotoWaitMode();
                        //中止
                    }
                    break;
            }
        }

        /// <summary>
        /// Starts logging after a file is chosen and its header written; stopping asks first and
        /// closes the file.
        /// </summary>
        private void StartStop_Click(object sender, System.EventArgs e)
        {
            switch (SendMode)
            {
                case SENDMODE.WaitMode:
                    // Counters restart for each logging session.
                    LogingTimer = 0;
                    LogingSizeNow = 0;
                    LogingFileNumber = 0;
                    if (LogingSaveAsFile() == true)
                    {
                        GotoLogingMode();
                        OneLoopSend();
                    }
                    else
                    {
                        // Also undoes the Checked state the click put on the Start button.
                        GotoWaitMode();
                    }
                    break;
                case SENDMODE.LogingMode:
                    if (QuestionMessageBox("Is it okay to stop?") == System.Windows.Forms.DialogResult.OK)
                    {
                        // The file is closed before returning to wait mode, so its buffered rows
                        // are written.
                        CloseLogingFile();
                        GotoWaitMode();
                        //中止
                    }
                    break;
            }
        }

        /// <summary>
        /// Clears all 99 send lines and check boxes after asking.
        /// </summary>
        private void SendClear_Click(object sender, System.EventArgs e)
        {
            if (QuestionMessageBox("Is it okay to delete?") == System.Windows.Forms.DialogResult.OK)
            {
                //送信データ削除
                SendDataClear();
            }
        }

        private void ReceiveClear_Click(object sender, System.EventArgs e)
        {
            if (QuestionMessageBox("Is it okay to delete?") == System.Windows.Forms.DialogResult.OK)
            {
                //受信データ削除
                ReceiveDataClear();
            }
        }

        /// <summary>
        /// One tick per IntervalTime; a pass starts only when the last one has finished.
        /// </summary>
        private void IntervalTimer_Tick(object sender, System.EventArgs e)
        {
            // Added on every tick, even when the pass is skipped, so logged times follow the timer
            // rather than the count of passes.
            LogingTimer = (ulong)IntervalTime + LogingTimer;
            // RequestLineNumber equals LineSize once the previous pass reached its end, and TxWait
            // means the worker has finished its line.
            if (RequestLineNumber == LineSize && Comsts == COMSTS.TxWait)
            {
                OneLoopSend();
            }
            else
            {
                // The tick is skipped; the next tick tries again.
                IntervalTimerOverhead = true;
            }
        }
        #endregion

        #region "ファイル入出力"

        /// <summary>
        /// Reads send lines from a UTF-32 text file into the rows. Lines not starting with the
        /// SendData field, such as the ";" comment lines SaveSettingFile writes, are ignored.
        /// </summary>
        void OpenFile(string FileName)
        {
            Int32 i;

            string[] Temp;
            string Message;
            System.IO.StreamReader FileNo = null;

            Message = "";

            // The name is remembered before reading, so a later Save writes back to this file even
            // if reading it failed.
            SettingFileName = FileName;
            // All rows are cleared first, so rows missing from the file end up empty and
            // unchecked.
            SendDataClear();
            ReceiveDataClear();
            try
            {
                // Must match the UTF-32 encoding FileSave writes.
                FileNo = new System.IO.StreamReader(FileName, System.Text.Encoding.GetEncoding("utf-32"));
                while (true)
                {
                    string str;
                    str = FileNo.ReadLine();
                    // ReadLine returns null at the end of the file.
                    if (str == null)
                    {
                        break;
                    }
                    // A SendData line is split on commas. Send text may hold commas itself, so the
                    // text is every field between the line number and the check-box flag, the last.
                    Temp = str.Split(',');
                    //送信データ行
                    if (Temp[0] == "SendData")
                    {
                        i = Convert.ToInt32(Temp[1]);
                        // Line numbers 1 to 99 are accepted; an out-of-range line is skipped and
                        // reported after the whole file is read.
                        if (i >= LineSizeMin && i <= LineSizeMax)
                        {
                            // File line numbers start at 1, row indexes at 0.
                            i = i - 1;
                            SendData[i].Text = string.Join(",", Temp, 2, Temp.Length - 3);
                            // For "SendData,05,AB,CD,1": Temp has 5 fields, the text is fields 2
                            // to 3 joined, "AB,CD", into row 4, and the last field "1" checks the
                            // box. Any flag other than "0" or "1" leaves the box unchecked.
                            if (Temp[Temp.Length - 1] == "0")
                            {
                                SendSw[i].Checked = false;
                            }
                            else if (Temp[Temp.Length - 1] == "1")
                            {
                                SendSw[i].Checked = true;
                            }
                        }
                        else
                        {
                            // Only the last message is kept; it is shown once after reading ends.
                            Message = "Transmission data No. is out of range.";
                        }
                    }
                }
                // Scrolls back to the first row after loading.
                panel1.AutoScrollPosition = new Point(0,0);
            }
            catch (Exception ex)
            {
                // An exception, such as a non-numeric line number or a line with too few fields,
                // ends reading; rows read before it keep their values.
                Message = ex.Message;
                
            }

            //オープン動作を失敗したら
            if (Message != "")
            {
                //エラーメッセージ
                ErrorMessage = "There is an error with the configuration file.";
                ErrorMessage = ErrorMessage + "\n";
                ErrorMessage = ErrorMessage + Message;
                ErrorMessageBox(ErrorMessage);
            }
            // Closed on every path, including after an exception.
            if (FileNo != null)
            {
                FileNo.Close();
            }
        }

        /// <summary>
        /// Writes all 99 rows, not just the first LineSize, so hidden rows survive a save; the file
        /// is UTF-32 via FileSave.
        /// </summary>
        bool SaveSettingFile(string FileName)
        {
            string SaveData = "";

            SaveData = SaveData + ";=============================================" + "\n";
            SaveData = SaveData + ";           ComSamp Setting File              " + "\n";
            SaveData = SaveData + ";=============================================" + "\n";
            SaveData = SaveData + "\n";
            SaveData = SaveData + ";SendData: Line Number(01~99) , Send Data , CheckBox 0=off/1=on" + "\n";

            // One "SendData,NN,text,flag" line per row, the format OpenFile reads back.
            for (Int32 i = 0; i <= numberTbl_ubound; i++)
            {
                SaveData = SaveData + "SendData";
                SaveData = SaveData + ",";
                // Two-digit numbers "01" to "99"; OpenFile converts them back, so "05" reads as 5.
                SaveData = SaveData + NumberTbl[i];
                SaveData = SaveData + ",";
                SaveData = SaveData + SendData[i].Text;
                SaveData = SaveData + ",";
                if (SendSw[i].Checked == false)
                {
                    SaveData = SaveData + "0";
                }
                else
                {
                    SaveData = SaveData + "1";
                }
                SaveData = SaveData + "\n";
            }
            //設定、連続送信データファイル
            return FileSave(FileName, SaveData);
        }

        /// <summary>
        /// Asks for the logging file name, splits it into path and extension, then opens the first
        /// file and writes its header.
        /// </summary>
        bool LogingSaveAsFile()
        {
            bool bYesNo = false;
            string[] FileNameCut;
            //名前を付けて保存ダイアログを表示
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            // The filter offers CSV first; any name is accepted.
            dialog.Filter = "csv file(*.csv)|*.csv" + "|" + "all file(*.*)|*.*";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                //hoge.log → hoge.*.log (cut at the file name's last dot only)
                FileNameCut = new string[] { System.IO.Path.ChangeExtension(dialog.FileName, null), System.IO.Path.GetExtension(dialog.FileName).TrimStart('.') };
                //hoge.0.log
                LogingFileName[0] = FileNameCut[0];
                // The first file has no number suffix.
                LogingFileName[1] = "";
                LogingFileName[2] = FileNameCut[1];

                // Returns false on a cancelled dialog or a failed header, and StartStop_Click then
                // stays in wait mode.
                bYesNo = SaveLogingHeader();
                if (bYesNo == false)
                {
                    ErrorMessageBox(ErrorMessage);
                }
            }
            return bYesNo;
        }

        /// <summary>
        /// Opens the current logging file and writes three header lines; also used when LogingSize
        /// splits the log into a new file.
        /// </summary>
        bool SaveLogingHeader()
        {
            string SaveData;
            bool bYesNo = true;

            SaveData = "";
            // Uses the current culture's date and time format.
            SaveData = SaveData + Convert.ToString(System.DateTime.Now);
            SaveData = SaveData + " ";
            SaveData = SaveData + "Interval time";
            SaveData = SaveData + " ";
            SaveData = SaveData + Convert.ToString(IntervalTime);
            SaveData = SaveData + " ";
            SaveData = SaveData + "msec";
            SaveData = SaveData + "\n";

            // Two leading commas plus the comma before each channel give three empty cells, so
            // "ch01" lands in the fourth column, above the first value column of the data rows.
            SaveData = SaveData + ",";
            SaveData = SaveData + ",";
            // Uses LineSize when logging starts; InitSetting is disabled in logging mode, so the
            // column count cannot change mid-log.
            for (Int32 i = 0; i <= (LineSize - 1); i++)
            {
                SaveData = SaveData + ",";
                SaveData = SaveData + "ch";
                SaveData = SaveData + NumberTbl[i];

            }
            SaveData = SaveData + "\n";

            // The third line puts each row's send text under its channel, so the log records what
            // was sent.
            SaveData = SaveData + "data";
            SaveData = SaveData + ",";
            SaveData = SaveData + "time";
            SaveData = SaveData + ",";
            SaveData = SaveData + "hour(sec)";
            for (Int32 i = 0; i <= (LineSize - 1); i++)
            {
                SaveData = SaveData + ",";
                SaveData = SaveData + SendData[i].Text;
            }
            // No line end is added here; SaveLogingFile's WriteLine ends this last header line.
            SaveData = SaveData + ",";
            SaveData = SaveData + "Access Time(msec)";

            // The header is written only if the file opened.
            bYesNo = OpenLogingFile();
            if (bYesNo == true)
            {
                bYesNo = SaveLogingFile(SaveData);
            }

            return bYesNo;
        }

        /// <summary>
        /// Builds the name from the three parts: "C:\x\hoge" + "" + "." + "csv" gives
        /// "C:\x\hoge.csv", and with suffix ".1" gives "C:\x\hoge.1.csv".
        /// </summary>
        bool OpenLogingFile()
        {
            string FileName;
            bool bYesNo= true;

            FileName = LogingFileName[0];
            FileName = FileName + LogingFileName[1];
            FileName = FileName + ".";
            FileName = FileName + LogingFileName[2];
            try
            {
                // Opened for overwrite, so an existing file of the same name is replaced; UTF-32
                // like the other files.
                LogingFile = new System.IO.StreamWriter(FileName, false, System.Text.Encoding.GetEncoding("utf-32"));
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                bYesNo = false;
            }
            return bYesNo;
        }

        /// <summary>
        /// WriteLine adds the line end; StreamWriter buffers, so rows reach the disk when the
        /// buffer fills or CloseLogingFile runs.
        /// </summary>
        bool SaveLogingFile(string SaveData)
        {
            bool bYesNo = true;
            try
            {
                LogingFile.WriteLine(SaveData);
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                bYesNo = false;
            }
            return bYesNo;
        }

        /// <summary>
        /// Closing writes out rows still buffered.
        /// </summary>
        bool CloseLogingFile()
        {
            bool bYesNo = true;
            try
            {
                LogingFile.Close();
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                bYesNo = false;
            }
            return bYesNo;
        }

        /// <summary>
        /// Writes one data row per finished pass: local date, time, elapsed seconds, one cell per
        /// shown row, and the pass time.
        /// </summary>
        bool SaveLogingData()
        {
            string SaveData = "";
            Int32 i;
            string ReadMessage;
            bool bYesNo = true;
            System.DateTime Now;

            // Counted before writing, so OneLoopEnd compares the number of rows including this one
            // against LogingSize.
            LogingSizeNow = LogingSizeNow + 1;

            Now = System.DateTime.Now;
            SaveData = "";
            // Date and time parts are written without leading zeros, so 9 hours, 5 minutes and 3
            // seconds is written "9:5:3".
            SaveData = SaveData + Convert.ToString(Now.Year);
            SaveData = SaveData + "/";
            SaveData = SaveData + Convert.ToString(Now.Month);
            SaveData = SaveData + "/";
            SaveData = SaveData + Convert.ToString(Now.Day);
            SaveData = SaveData + ",";
            SaveData = SaveData + Convert.ToString(Now.Hour);
            SaveData = SaveData + ":";
            SaveData = SaveData + Convert.ToString(Now.Minute);
            SaveData = SaveData + ":";
            SaveData = SaveData + Convert.ToString(Now.Second);
            SaveData = SaveData + ",";
            // The elapsed time is written as seconds, a dot, and the millisecond remainder in three
            // digits, so 12005 ms is written as "12.005".
            SaveData = SaveData + Convert.ToString(LogingTimer / 1000);
            SaveData = SaveData + ".";
            SaveData = SaveData + (LogingTimer % 1000).ToString("000");

            // Protocol 0 may trim each reply, and the Modbus protocols log reply text as it
            // stands.
            switch (Protocol)
            {
                case 0:
                    for (i = 0; i <= LineSize - 1; i++)
                    {
                        SaveData = SaveData + ",";
                        // Unchecked rows, and for protocol 0 rows with empty send text, give an
                        // empty cell, so columns keep their places.
                        if (SendSw[i].Checked == true)
                        {
                            if (SendData[i].Text != "")
                            {
                                ReadMessage = ReceiveData[i].Text;
                                // Shorter replies are logged whole.
                                if (ReadMessage.Length >= 8)
                                {
                                    // For protocol 0, a reply with 'a' at index 3 is logged as the
                                    // text from index 7 up to the first ')' after it. A reply with
                                    // no such ')' is logged as it stands.
                                    if (ReadMessage[3] == 'a' && ReadMessage.IndexOf(')', 7) >= 0)
                                    {
                                        SaveData = SaveData + ReadMessage.Substring(7, ReadMessage.IndexOf(')', 7) - 7);
                                    }
                                    else
                                    {
                                        SaveData = SaveData + ReadMessage;
                                    }
                                }
                                else
                                {
                                    SaveData = SaveData + ReadMessage;
                                }
                            }
                        }
                    }
                    break;
                case 1:
                case 2:
                    // Checked rows log their reply even when their send text is empty.
                    for (i = 0; i <= LineSize - 1; i++)
                    {
                        SaveData = SaveData + ",";
                        if (SendSw[i].Checked == true)
                        {
                            SaveData = SaveData + ReceiveData[i].Text;
                        }
                    }
                    break;
            }

            // Ends with the pass time OneLoopEnd has just displayed.
            SaveData = SaveData + ",";
            SaveData = SaveData + AccessTimerDsp.Text;
            bYesNo = SaveLogingFile(SaveData);

            return bYesNo;
        }

        /// <summary>
        /// Writes the whole text in one go; on failure returns false with ErrorMessage set.
        /// </summary>
        bool FileSave(string FileName, string SaveData)
        {
            System.IO.StreamWriter FileNo = null;
            bool bSaveStatus = true;
            try
            {
                // Overwrites any existing file; the readers open these files as UTF-32 too.
                FileNo = new System.IO.StreamWriter(FileName, false, System.Text.Encoding.GetEncoding("utf-32"));
                FileNo.Write(SaveData);
            }
            catch (Exception ex)
            {
                //エラーメッセージ
                ErrorMessage = ex.Message;
                bSaveStatus = false;
            }
            // Closed on every path, so a partly written file is not left open.
            if (FileNo != null)
            {
                FileNo.Close();
            }
            return bSaveStatus;
        }

        #endregion

        #region "初期ファイルのオープンとセットアップ"

        void InitialFileOpen()
        {
            //変数初期化
            Port = "---";
            // Defaults are set first, so a missing key, a bad value or a missing file leaves these
            // in force.
            DataBits = 1;
            Parity = 0;
            StopBits = 1;
            BaudRate = 3;
            Protocol = 0;
            Bcc = 1;
            TimeOutTime = 1000;
            IntervalTime = 1000;
            DelayTime = 2;
            WindowStyle = 0;
            LineSize = 20;
            AutoClear = 0;
            LogingSize = 0;
            //ファイルパス
            string DataFolder;
            // Settings live in a ComSamp3 folder under the user's Documents.
            DataFolder = SpecialDirectories.MyDocuments + "\\" + "ComSamp3";
            InitSettingFile = DataFolder + "\\" + "InitSetting.ini";
            ComSettingFile = DataFolder + "\\" + "ComSetting.ini";

            // The folder is created if needed before any settings file is written.
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(DataFolder);
            if (di.Exists == false)
            {
                // ディレクトリが存在しない場合
                System.IO.Directory.CreateDirectory(DataFolder);
            }
            // A missing file is written with the defaults above, then read back below like an
            // existing one.
            if (System.IO.File.Exists(InitSettingFile) == false)
            {
                InitSettingFileSave();
            }
            if (System.IO.File.Exists(ComSettingFile) == false)
            {
                ComSettingFileSave();
            }
            // Both readers run after the defaults and any new files are in place.
            InitSettingFileOpen();
            ComSettingFileOpen();
        }

        /// <summary>
        /// Reads InitSetting.ini as key=value lines; unknown keys and ";" comment lines match
        /// nothing and are skipped.
        /// </summary>
        void InitSettingFileOpen()
        {
            Int32 i;
            string[] Temp;
            string Message;
            System.IO.StreamReader FileNo = null;
            Message = "";
            try
            {
                FileNo = new System.IO.StreamReader(InitSettingFile, System.Text.Encoding.GetEncoding("utf-32"));
                while (true)
                {
                    string str;
                    str = FileNo.ReadLine();
                    if (str == null)
                    {
                        break;
                    }

                    // For "LineSize=20", Temp[0] is "LineSize" and Temp[1] is "20".
                    Temp = str.Split('=');
                    //ウインドウスタイル
                    if (Temp[0] == "WindowStyle")
                    {
                        //文字列を数値に変換
                        i = Convert.ToInt32(Temp[1]);
                        //データの有効性を判断
                        if (i >= 0 && i <= 1)
                        {
                            WindowStyle = i;
                        }
                        else
                        {
                            // An out-of-range value keeps the current setting; only the last
                            // message is reported, once, after reading.
                            Message = "Window style settings are out of range.";
                        }
                    }
                    //ライン数
                    if (Temp[0] == "LineSize")
                    {
                        // A non-numeric value, or a key line without "=", throws; the catch ends
                        // reading, keeping values read so far.
                        i = Convert.ToInt32(Temp[1]);
                        if (i >= LineSizeMin && i <= LineSizeMax)
                        {
                            LineSize = i;
                        }
                        else
                        {
                            Message = "Line size setting is out of range.";
                        }
                    }
                    //受信データ自動削除設定
                    if (Temp[0] == "AutoClear")
                    {
                        i = Convert.ToInt32(Temp[1]);
                        if (i >= 0 && i <= 1)
                        {
                            AutoClear = i;
                        }
                        else
                        {
                            Message = "Received data automatic deletion setting is out ofrange.";
                        }
                    }
                    if (Temp[0] == "LogingSize")
                    {
                        i = Convert.ToInt32(Temp[1]);
                        if (i >= LogingSizeMin && i <= LogingSizeMax)
                        {
                            LogingSize = i;
                        }
                        else
                        {
                            Message = "Logging data line size setting is out of range.";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reading stops at the first exception.
                Message = ex.Message;
            }

            //オープン動作を失敗したら
            if (Message != "")
            {
                //エラーメッセージ
                ErrorMessage = "InitSetting.ini";
                ErrorMessage = ErrorMessage + " File Format Error";
                ErrorMessage = ErrorMessage + "\n";
                ErrorMessage = ErrorMessage + Message;
                ErrorMessageBox(ErrorMessage);
            }
            // Closed on every path.
            if (FileNo != null)
            {
                FileNo.Close();
            }
        }

        /// <summary>
        /// Reads ComSetting.ini the same way as InitSettingFileOpen; its keys match those
        /// ComSettingFileSave writes.
        /// </summary>
        void ComSettingFileOpen()
        {
            Int32 i;
            string[] Temp;
            string Message;
            System.IO.StreamReader FileNo = null;
            Message = "";
            try
            {
                FileNo = new System.IO.StreamReader(ComSettingFile, System.Text.Encoding.GetEncoding("utf-32"));
                while (true)
                {
                    string str;
                    str = FileNo.ReadLine();
                    if (str == null)
                    {
                        break;
                    }

                    Temp = str.Split('=');
                    //通信ポート
                    if (Temp[0] == "ComPort")
                    {
                        // A saved port that is not among the ports found now, in COMStrTbl, is
                        // replaced by "---" without a message.
                        Port = "---";
                        // COMStrTbl was filled by DataInitial, before this runs.
                        for (i = 0; i <= COMStrTbl.Length - 1; i++)
                        {
                            if (Temp[1] == COMStrTbl[i])
                            {
                                Port = COMStrTbl[i];
                            }
                        }
                    }
                    // Index ranges match the tables: 0 to 1 for data bits, 0 to 2 for parity, 0 to
                    // 1 for stop bits, 0 to 8 for baud rate.
                    if (Temp[0] == "DataBits")
                    {
                        //文字列を数値に変換
                        i = Convert.ToInt32(Temp[1]);
                        //データの有効性を判断
                        if (i >= 0 && i <= 1)
                        {
                            DataBits = i;
                        }
                        else
                        {
                            Message = "Data bit setting is out of range.";
                        }
                    }
                    if (Temp[0] == "Parity")
                    {
                        i = Convert.ToInt32(Temp[1]);
                        if (i >= 0 && i <= 2)
                        {
                            Parity = i;
                        }
                        else
                        {
                            Message = "Parity bit setting is out of range.";
                        }
                    }
                    if (Temp[0] == "StopBits")
                    {
                        i = Convert.ToInt32(Temp[1]);
                        if (i >= 0 && i <= 1)
                        {
                            StopBits = i;
                        }
                        else
                        {
                            Message = "Stop bit setting is out of range.";
                        }
                    }
                    if (Temp[0] == "BaudRate")
                    {
                        i = Convert.ToInt32(Temp[1]);
                        if (i >= 0 && i <= 8)
                        {
                            BaudRate = i;
                        }
                        else
                        {
                            Message = "Baud rate setting is out of range.";
                        }
                    }
                    if (Temp[0] == "Protocol")
                    {
                        i = Convert.ToInt32(Temp[1]);
                        if (i >= 0 && i <= 2)
                        {
                            Protocol = i;
                        }
                        else
                        {
                            Message = "Protocol setting is out of range.";
                        }
                    }
                    // The file key is BccCheck, while the field is Bcc.
                    if (Temp[0] == "BccCheck")
                    {
                        i = Convert.ToInt32(Temp[1]);
                        if (i >= 0 && i <= 1)
                        {
                            Bcc = i;
                        }
                        else
                        {
                            Message = "BCC setting is out of range.";
                        }
                    }
                    if (Temp[0] == "TimeOutTime")
                    {
                        i = Convert.ToInt32(Temp[1]);
                        if (i >= TimeOutTimeMin && i <= TimeOutTimeMax)
                        {
                            TimeOutTime = i;
                        }
                        else
                        {
                            Message = "Time-out timer setting is out of range.";
                        }
                    }
                    // IntervalTime must be 100 to 99999, the same limits the dialog enforces.
                    if (Temp[0] == "IntervalTime")
                    {
                        i = Convert.ToInt32(Temp[1]);
                        if (i >= IntervalTimeMin && i <= IntervalTimeMax)
                        {
                            IntervalTime = i;
                        }
                        else
                        {
                            Message = "Interval timer setting is out of range.";
                        }
                    }
                    if (Temp[0] == "DelayTime")
                    {
                        i = Convert.ToInt32(Temp[1]);
                        if (i >= DelayTimeMin && i <= DelayTimeMax)
                        {
                            DelayTime = i;
                        }
                        else
                        {
                            Message = "Delay timer setting is out of range.";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As in InitSettingFileOpen, an exception stops reading and its text is reported.
                Message = ex.Message;
            }

            //オープン動作を失敗したら
            if (Message != "")
            {
                //エラーメッセージ
                ErrorMessage = "ComSetting.ini";
                ErrorMessage = ErrorMessage + " File Format Error";
                ErrorMessage = ErrorMessage + "\n";
                ErrorMessage = ErrorMessage + Message;
                ErrorMessageBox(ErrorMessage);
            }
            if (FileNo != null)
            {
                FileNo.Close();
            }
        }

        /// <summary>
        /// Writes the four display settings with ";" comment lines that list the meaning of each
        /// value; InitSettingFileOpen skips those lines.
        /// </summary>
        bool InitSettingFileSave()
        {
            string SaveData = "";

            SaveData = SaveData + ";=============================================" + "\n";
            SaveData = SaveData + ";            InitSetting.ini File             " + "\n";
            SaveData = SaveData + ";=============================================" + "\n";
            SaveData = SaveData + "\n";

            SaveData = SaveData + ";Window Style :" + "\n";
            SaveData = SaveData + ";Fixed              = 0" + "\n";
            SaveData = SaveData + ";Sizable            = 1" + "\n";
            // Written as "WindowStyle=0", the key=value form the reader splits on "=".
            SaveData = SaveData + "WindowStyle=" + Convert.ToString(WindowStyle) + "\n";
            SaveData = SaveData + "\n";

            SaveData = SaveData + ";1~99 Lines :" + "\n";
            SaveData = SaveData + "LineSize=" + Convert.ToString(LineSize) + "\n";
            SaveData = SaveData + "\n";

            SaveData = SaveData + ";AutoClear :" + "\n";
            SaveData = SaveData + ";Off                = 0" + "\n";
            SaveData = SaveData + ";On                 = 1" + "\n";
            SaveData = SaveData + "AutoClear=" + Convert.ToString(AutoClear) + "\n";
            SaveData = SaveData + "\n";


            SaveData = SaveData + ";Loging Size 0~99999(Lines) :" + "\n";
            SaveData = SaveData + "LogingSize=" + Convert.ToString(LogingSize) + "\n";
            SaveData = SaveData + "\n";
            // Returns false with ErrorMessage set when the write fails.
            return FileSave(InitSettingFile, SaveData);
        }

        /// <summary>
        /// Writes the port and timing settings; every stored value is an index or a millisecond
        /// count, listed in comment lines.
        /// </summary>
        bool ComSettingFileSave()
        {
            string SaveData = "";

            SaveData = SaveData + ";=============================================" + "\n";
            SaveData = SaveData + ";             ComSetting.ini File             " + "\n";
            SaveData = SaveData + ";=============================================" + "\n";
            SaveData = SaveData + "\n";
            SaveData = SaveData + ";ComPort : COM? :" + "\n";
            // The port name is written as it stands, "---" included.
            SaveData = SaveData + "ComPort=" + Port + "\n";
            SaveData = SaveData + "\n";
            SaveData = SaveData + ";DataBits(bit) :" + "\n";
            SaveData = SaveData + ";7                 = 0" + "\n";
            SaveData = SaveData + ";8                 = 1" + "\n";
            SaveData = SaveData + "DataBits=" + Convert.ToString(DataBits) + "\n";
            SaveData = SaveData + "\n";
            SaveData = SaveData + ";Parity :" + "\n";
            SaveData = SaveData + ";none              = 0" + "\n";
            SaveData = SaveData + ";odd               = 1" + "\n";
            SaveData = SaveData + ";even              = 2" + "\n";
            SaveData = SaveData + "Parity=" + Convert.ToString(Parity) + "\n";
            SaveData = SaveData + "\n";
            SaveData = SaveData + ";StopBits(bit) :" + "\n";
            SaveData = SaveData + ";1                 = 0" + "\n";
            SaveData = SaveData + ";2                 = 1" + "\n";
            SaveData = SaveData + "StopBits=" + Convert.ToString(StopBits) + "\n";
            SaveData = SaveData + "\n";
            SaveData = SaveData + ";BaudRate(bps) :" + "\n";
            SaveData = SaveData + ";1200              = 0" + "\n";
            SaveData = SaveData + ";2400              = 1" + "\n";
            SaveData = SaveData + ";4800              = 2" + "\n";
            SaveData = SaveData + ";9600              = 3" + "\n";
            SaveData = SaveData + ";19200             = 4" + "\n";
            SaveData = SaveData + ";38400             = 5" + "\n";
            SaveData = SaveData + ";57600             = 6" + "\n";
            SaveData = SaveData + ";76800             = 7" + "\n";
            SaveData = SaveData + ";115200            = 8" + "\n";
            SaveData = SaveData + "BaudRate=" + Convert.ToString(BaudRate) + "\n";
            SaveData = SaveData + "\n";
            SaveData = SaveData + ";Protocol :" + "\n";
            SaveData = SaveData + ";Alrelia              = 0" + "\n";
            SaveData = SaveData + ";Modbus(RTU)       = 1" + "\n";
            SaveData = SaveData + ";Modbus(ASCII)     = 2" + "\n";
            SaveData = SaveData + "Protocol=" + Convert.ToString(Protocol) + "\n";
            SaveData = SaveData + "\n";
            SaveData = SaveData + ";Bcc :" + "\n";
            SaveData = SaveData + ";off               = 0" + "\n";
            SaveData = SaveData + ";on                = 1" + "\n";
            // Written under the key BccCheck, which ComSettingFileOpen reads into Bcc.
            SaveData = SaveData + "BccCheck=" + Convert.ToString(Bcc) + "\n";
            SaveData = SaveData + "\n";
            SaveData = SaveData + ";TimeOut Time(msec) :" + "\n";
            SaveData = SaveData + "TimeOutTime=" + Convert.ToString(TimeOutTime) + "\n";
            SaveData = SaveData + "\n";
            SaveData = SaveData + ";Interval Time(msec) :" + "\n";
            SaveData = SaveData + "IntervalTime=" + Convert.ToString(IntervalTime) + "\n";
            SaveData = SaveData + "\n";
            SaveData = SaveData + ";Delay Time(msec) :" + "\n";
            SaveData = SaveData + "DelayTime=" + Convert.ToString(DelayTime) + "\n";
            SaveData = SaveData + "\n";
            // Returns FileSave's result.
            return FileSave(ComSettingFile, SaveData);
        }
        #endregion

        #region "独自プロシージャ"

        /// <summary>
        /// Clamps x into min to max: jlimitw(150, 0, 99) is 99, jlimitw(-5, 0, 99) is 0, and values
        /// in range come back unchanged.
        /// </summary>
        Int32 jlimitw(Int32 x, Int32 min, Int32 max)
        {
            if (x < min)
            {
                x = min;
            }
            else if (x > max)
            {
                x = max;
            }
            return x;
        }

        /// <summary>
        /// The idle state: all menus and buttons usable and the interval timer stopped.
        /// </summary>
        void GotoWaitMode()
        {
            SendMode = SENDMODE.WaitMode;
            // Stopping the timer ends repeat and logging passes; a line in flight still completes.
            IntervalTimer.Enabled = false;
            IntervalTimerOverhead = false;
            MenuOpenFile.Enabled = true;
            MenuInitSetting.Enabled = true;
            MenuComSetting.Enabled = true;
            SendButton.Enabled = true;
            SendButton.Checked = false;
            SendButton.Text = "Send";
            RepeatButton.Enabled = true;
            RepeatButton.Checked = false;
            RepeatButton.Text = "Repeat";
            StartStop.Enabled = true;
            StartStop.Checked = false;
            StartStop.Text = "Start";
            SendClear.Enabled = true;
            ReceiveClear.Enabled = true;
        }

        /// <summary>
        /// A single pass: only the Send button, now labelled Stop, stays usable.
        /// </summary>
        void GotoOneLoopMode()
        {
            SendMode = SENDMODE.OneLoopMode;
            // One pass needs no timer; OneLoopEnd returns to wait mode.
            IntervalTimer.Enabled = false;
            IntervalTimerOverhead = false;
            MenuOpenFile.Enabled = false;
            MenuInitSetting.Enabled = false;
            MenuComSetting.Enabled = false;
            // Enabled so a second click stops the pass.
            SendButton.Enabled = true;
            SendButton.Checked = true;
            SendButton.Text = "Stop";
            RepeatButton.Enabled = false;
            RepeatButton.Checked = false;
            RepeatButton.Text = "Repeat";
            StartStop.Enabled = false;
            StartStop.Checked = false;
            StartStop.Text = "Start";
            SendClear.Enabled = false;
            ReceiveClear.Enabled = false;
        }

        /// <summary>
        /// Repeat: the Repeat button becomes Stop; the caller sends the first pass at once, and
        /// each tick starts the next.
        /// </summary>
        void GotoRepeatMode()
        {
            SendMode = SENDMODE.RepeatMode;
            // Enabling starts the interval count from now.
            IntervalTimer.Enabled = true;
            IntervalTimerOverhead = false;
            MenuOpenFile.Enabled = false;
            MenuInitSetting.Enabled = false;
            MenuComSetting.Enabled = false;
            SendButton.Enabled = false;
            SendButton.Checked = false;
            SendButton.Text = "Send";
            RepeatButton.Enabled = true;
            RepeatButton.Checked = true;
            RepeatButton.Text = "Stop";
            StartStop.Enabled = false;
            StartStop.Checked = false;
            StartStop.Text = "Start";
            SendClear.Enabled = false;
            ReceiveClear.Enabled = false;
        }

        /// <summary>
        /// Logging: like repeat, except the Start button becomes Stop and each pass ends with a
        /// logged row.
        /// </summary>
        void GotoLogingMode()
        {
            SendMode = SENDMODE.LogingMode;
            IntervalTimer.Enabled = true;
            IntervalTimerOverhead = false;
            MenuOpenFile.Enabled = false;
            MenuInitSetting.Enabled = false;
            MenuComSetting.Enabled = false;
            SendButton.Enabled = false;
            SendButton.Checked = false;
            SendButton.Text = "Send";
            RepeatButton.Enabled = false;
            RepeatButton.Checked = false;
            RepeatButton.Text = "Repeat";
            StartStop.Enabled = true;
            StartStop.Checked = true;
            StartStop.Text = "Stop";
            SendClear.Enabled = false;
            ReceiveClear.Enabled = false;
        }

        /// <summary>
        /// Returns the first row from LineNumber on that is checked and has text, or LineSize when
        /// none is left. With LineSize 20 and only rows 0 and 3 checked with text: LineNumberSet(0)
        /// is 0, LineNumberSet(1) is 3, LineNumberSet(4) is 20.
        /// </summary>
        Int32 LineNumberSet(Int32 LineNumber)
        {
            while (true)
            {
                // Rows at or past LineSize are never sent, even if checked.
                if (LineNumber < LineSize)
                {
                    if (SendSw[LineNumber].Checked == true)
                    {
                        if (SendData[LineNumber].Text != "")
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // Clamped to LineSize, so callers and IntervalTimer_Tick can test for exactly
                    // LineSize.
                    LineNumber = LineSize;
                    break;
                }
                // Skips unchecked and empty rows.
                LineNumber = LineNumber + 1;
            }
            return LineNumber;
        }

        //1パス送信開始
        void OneLoopSend()
        {
            // A line sent before Stop may still be waiting for its reply: nothing is started then.
            if (Comfunc.IsBusy == true)
            {
                // Also undoes the mode the caller set before calling.
                GotoWaitMode();
                return;
            }
            // The pass time runs from here to OneLoopEnd.
            TimerStart(AccessTimer);
            // Finds the first sendable row; the remaining rows are chosen one by one in
            // ReceiveCompleted.
            RequestLineNumber = LineNumberSet(0);
            if (RequestLineNumber < LineSize)
            {
                OneLineSend();
            }
            else
            {
                //送信する行がなければ即終了
                OneLoopEnd();
            }
        }

        //1行のみ送信（ダブルクリック、Enter）
        void OneDataSend(object sender)
        {
            // Guards against a line still in flight.
            if (Comfunc.IsBusy == true)
            {
                // Returns the OneDataMode the caller just set back to wait mode.
                GotoWaitMode();
                return;
            }
            // The sender is the row's send box, whose Index was set in MainWindowSetup.
            RequestLineNumber = ((SendData)sender).Index;
            OneLineSend();
        }

        /// <summary>
        /// RequestLineNumber is LineSize here. A single pass goes back to wait mode; repeat and
        /// logging wait for IntervalTimer_Tick to start the next pass.
        /// </summary>
        void OneLoopEnd()
        {
            // Whole milliseconds, truncated; SaveLogingData copies this text into the log row.
            AccessTimerDsp.Text = Convert.ToString((Int32)TimerMsec(AccessTimer));
            // Single passes go idle; repeat mode does nothing here and waits for the next tick.
            if (SendMode == SENDMODE.OneLoopMode)
            {
                GotoWaitMode();
            }
            else if (SendMode == SENDMODE.LogingMode)
            {
                // SaveLogingData counts the row in LogingSizeNow before the size check below.
                bool bYesNo = SaveLogingData();
                // LogingSize 0 means no limit. Otherwise every LogingSize rows the file is closed
                // and the next one begun with its own header: hoge.csv, hoge.1.csv, hoge.2.csv.
                if (bYesNo == true && LogingSize != 0 && LogingSizeNow >= LogingSize)
                {
                    // With LogingSize 3, rows 1 to 3 go into the first file, then it is closed and
                    // the next file starts with a fresh header.
                    CloseLogingFile();
                    LogingFileNumber = LogingFileNumber + 1;
                    LogingFileName[1] = "." + Convert.ToString(LogingFileNumber);
                    LogingSizeNow = 0;
                    bYesNo = SaveLogingHeader();
                }
                // A failed row or header write stops logging and returns to wait mode.
                if (bYesNo == false)
                {
                    ErrorMessageBox(ErrorMessage);
                    CloseLogingFile();
                    GotoWaitMode();
                }
            }
        }

        /// <summary>
        /// Prepares one row and hands it to the worker; the worker must not be busy.
        /// </summary>
        void OneLineSend()
        {
            // The lamp shows the control colour while the row is in flight; ReceiveCompleted sets
            // its final colour.
            SendLamp[RequestLineNumber].BackColor = SystemColors.Control;

            // Copied on the UI thread, before the worker starts, so the worker never touches the
            // text box.
            TxdText = SendData[RequestLineNumber].Text;
            // With AutoClear on, old reply and check text are cleared, so a timeout leaves the
            // cells empty or partial rather than stale.
            if (AutoClear == 1)
            {
                ReceiveData[RequestLineNumber].Text = "";
                BccData[RequestLineNumber].Text = "";
            }
            // Runs SendRequest on the worker thread; ReceiveCompleted follows on the UI thread.
            Comfunc.RunWorkerAsync();
        }

        /// <summary>
        /// Covers all 99 rows, hidden ones too.
        /// </summary>
        void SendDataClear()
        {
            for (Int32 i = 0; i <= numberTbl_ubound; i++)
            {
                SendData[i].Text = "";
                SendSw[i].Checked = false;
            }
        }

        /// <summary>
        /// Clears every row's reply and check cells, turns its lamp back to lime, and clears the
        /// pass time.
        /// </summary>
        void ReceiveDataClear()
        {
            for (Int32 i = 0; i <= numberTbl_ubound; i++)
            {
                ReceiveData[i].Text = "";
                BccData[i].Text = "";
                // Lime is the lamp's idle colour, as in MainWindowSetup.
                SendLamp[i].BackColor = System.Drawing.Color.FromName("Lime");
            }
            // The pass time is cleared too, so the next logged row can show an empty time only if
            // no pass has finished since.
            AccessTimerDsp.Text = "";
        }
        #endregion


        #region "送受信処理"
        //バックグラウンドで送受信処理
        void SendRequest(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The shared outputs are reset for each line, so ReceiveCompleted sees only this
            // line's reply, error and timeout.
            RxdText = "";
            RxdBcc = "";
            ErrorMessage = "";
            TimeOutFlg = false;
            // The pause comes before every frame, including the first line of a pass.
            TxdDelay();
            // Each protocol method writes TxdBuff, waits for the reply and fills RxdText and
            // RxdBcc; a failed write returns early with ErrorMessage set.
            switch (Protocol)
            {
                case 0:
                    AlreliaOneLineSend();
                    break;
                case 1:
                    //Modbus(RTU)
                    Modbus1OneLineSend();
                    break;
                case 2:
                    //Modbus(ASCII)
                    Modbus2OneLineSend();
                    break;
            }
            // Set on every exit, so IntervalTimer_Tick sees the worker as finished even after a
            // failed write or a timeout.
            Comsts = COMSTS.TxWait;
        }

        //送受信完了（UIスレッド）
        void ReceiveCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // An exception thrown inside SendRequest arrives here and is reported like an I/O
            // error.
            if (e.Error != null)
            {
                ErrorMessage = e.Error.Message;
            }
            // Written even on error or timeout, so a partial reply stays visible.
            ReceiveData[RequestLineNumber].Text = RxdText;
            BccData[RequestLineNumber].Text = RxdBcc;
            // An I/O error stops any pass, closing the logging file if one is open.
            if (ErrorMessage != "")
            {
                //送受信失敗
                ErrorMessageBox(ErrorMessage);
                // The file is closed so rows already written are kept.
                if (SendMode == SENDMODE.LogingMode)
                {
                    CloseLogingFile();
                }
                GotoWaitMode();
                return;
            }
            // A timeout does not stop the pass; the lamp turns red and the next line is sent.
            if (TimeOutFlg == true)
            {
                SendLamp[RequestLineNumber].BackColor = Color.Red;
            }
            else
            {
                SendLamp[RequestLineNumber].BackColor = Color.Lime;
            }

            // A single line returns to wait mode here.
            if (SendMode == SENDMODE.OneDataMode)
            {
                GotoWaitMode();
            }
            // In wait mode Stop was pressed during the pass, so no further line is sent.
            else if (SendMode != SENDMODE.WaitMode)
            {
                // Continues the pass with the next checked row after this one.
                RequestLineNumber = LineNumberSet(RequestLineNumber + 1);
                if (RequestLineNumber < LineSize)
                {
                    OneLineSend();
                }
                else
                {
                    OneLoopEnd();
                }
            }
        }

        //ストップウォッチ開始
        void TimerStart(QueryPerfCounter Timer)
        {
            // Stores the counter frequency and the current timestamp in the given object for
            // TimerMsec.
            Timer.frequency = System.Diagnostics.Stopwatch.Frequency;
            Timer.start = System.Diagnostics.Stopwatch.GetTimestamp();
        }

        //ストップウォッチ経過時間(msec)
        double TimerMsec(QueryPerfCounter Timer)
        {
            // Elapsed ticks × 1000 / frequency. With a frequency of 10,000,000 and 25,000,000
            // ticks elapsed, the result is 2500 ms.
            return (double)(System.Diagnostics.Stopwatch.GetTimestamp() - Timer.start) * 1000 / Timer.frequency;
        }

        //送信前ディレイ
        void TxdDelay()
        {
            // Runs on the worker thread, so sleeping here does not freeze the window.
            TimerStart(DelayTimer);
            // Polls about once a millisecond until DelayTime has passed; with DelayTime 0 the loop
            // is skipped.
            while (TimerMsec(DelayTimer) < DelayTime)
            {
                Thread.Sleep(1);
            }
        }

        //一文字受信待ち
        //True:受信 False:タイムアウトまたは受信失敗
        bool RxdWait()
        {
            // Loops until RxdControl returns a byte, an error appears, or TimeOutTime has passed
            // since TimerStart(TimeOutTimer) after the write.
            while (RxdControl() == false)
            {
                // RxdControl sets ErrorMessage on each call, so only a read failure ends the wait
                // here.
                if (ErrorMessage != "")
                {
                    return false;
                }
                // The timer started after the write, so the limit covers the whole reply; with
                // TimeOutTime 1000, a reply still arriving after one second is cut off.
                if (TimerMsec(TimeOutTimer) >= TimeOutTime)
                {
                    TimeOutFlg = true;
                    return false;
                }
                // Sleeps between polls so the worker does not spin.
                Thread.Sleep(1);
            }
            return true;
        }

        //受信完了したフレームの末尾2文字をBCC/LRCとして分ける
        void RxdBccCut()
        {
            // Splits only a completed frame of at least two characters: "ABC12" becomes RxdText
            // "ABC" and RxdBcc "12". A timed-out or shorter frame stays whole.
            if (Comsts == COMSTS.RxEnd && RxdText.Length >= 2)
            {
                RxdBcc = RxdText.Substring(RxdText.Length - 2);
                RxdText = RxdText.Substring(0, RxdText.Length - 2);
            }
        }

        //BCC（排他的論理和）
        byte BccCalc(byte[] Buff, Int32 n)
        {
            // XOR of the first n bytes. For the two bytes 0x31 and 0x32 the result is 0x03.
            byte Bcc = 0;
            for (Int32 i = 0; i < n; i++)
            {
                Bcc = (byte)(Bcc ^ Buff[i]);
            }
            return Bcc;
        }

        //CRC-16（Modbus RTU）
        UInt16 Crc16Calc(byte[] Buff, Int32 n)
        {
            // Modbus CRC-16: starts at 0xFFFF, and for each byte XORs it in, then shifts right 8
            // times, XORing 0xA001 whenever the bit shifted out is 1.
            UInt16 Crc = 0xFFFF;
            for (Int32 i = 0; i < n; i++)
            {
                // Only the low byte of Crc changes here, since Buff[i] is at most 0xFF.
                Crc = (UInt16)(Crc ^ Buff[i]);
                for (Int32 j = 0; j < 8; j++)
                {
                    if ((Crc & 0x0001) != 0)
                    {
                        // 0xA001 is the reversed form of the polynomial used by Modbus CRC-16.
                        Crc = (UInt16)((Crc >> 1) ^ 0xA001);
                    }
                    else
                    {
                        Crc = (UInt16)(Crc >> 1);
                    }
                }
            }
            return Crc;
        }

        //LRC（Modbus ASCII 合計の2の補数）
        byte LrcCalc(byte[] Buff, Int32 n)
        {
            // Adds the bytes modulo 256, then negates the sum.
            byte Sum = 0;
            for (Int32 i = 0; i < n; i++)
            {
                Sum = (byte)(Sum + Buff[i]);
            }
            // Two's complement of the sum. For 01 03 00 0A the sum is 0x0E and the result 0x100 -
            // 0x0E = 0xF2; a sum of 0 gives 0, since 0x100 cast to byte is 0.
            return (byte)(0x100 - Sum);
        }

        /// <summary>
        /// Hex digits are taken two by two into bytes; characters that AscBin maps to 255, such as
        /// spaces, are skipped. For example, "01 03 00 0a" gives 01 03 00 0A.
        /// </summary>
        Int32 HexToBin(string Text, byte[] Buff)
        {
            Int32 n = 0;
            bool bHigh = true;
            foreach (char c in Text)
            {
                // Characters beyond the table get 255 and are skipped like any other non-digit.
                byte b = (c < AscBin.Length) ? AscBin[c] : (byte)255;
                if (b != 255)
                {
                    if (bHigh == true)
                    {
                        // The first digit of a pair becomes the high nibble; with an odd digit
                        // count the last digit is written into Buff[n] but not counted in the
                        // result.
                        Buff[n] = (byte)(b << 4);
                    }
                    else
                    {
                        // The second digit fills the low nibble and completes the byte.
                        Buff[n] = (byte)(Buff[n] | b);
                        n = n + 1;
                    }
                    bHigh = !bHigh;
                }
            }
            // The number of complete bytes.
            return n;
        }

        //プロトコル0（テキストフレーム + BCC + CR）
        void AlreliaOneLineSend()
        {
            // Non-ASCII characters become "?" in ASCII encoding, so the frame and its BCC cover
            // "?" instead.
            byte[] Txd = System.Text.Encoding.ASCII.GetBytes(TxdText);
            Int32 n = Txd.Length;
            // The text must fit in TxdBuff with its BCC and CR; a longer one throws, and
            // ReceiveCompleted reports it through e.Error.
            Array.Copy(Txd, TxdBuff, n);
            if (Bcc == 1)
            {
                // The BCC covers the text bytes only, not the CR.
                byte BccCode = BccCalc(Txd, n);
                // The BCC byte is sent as two characters from BinAsc, high nibble first; 0x03 is
                // sent as the entries for 0 and 3.
                TxdBuff[n++] = BinAsc[BccCode >> 4];
                TxdBuff[n++] = BinAsc[BccCode & 0x0F];
            }
            // CR ends every protocol 0 frame.
            TxdBuff[n++] = 0x0D;
            if (TxdControl(n) == false)
            {
                return;
            }
            // Started after the write, so the write time is not counted against the reply.
            TimerStart(TimeOutTimer);
            Comsts = COMSTS.RxCRWait;
            // Reads bytes until a CR completes the frame or RxdWait fails.
            while (Comsts != COMSTS.RxEnd && RxdWait() == true)
            {
                // The CR is not kept in RxdText.
                if (RB == 0x0D)
                {
                    Comsts = COMSTS.RxEnd;
                }
                else if (RxdText.Length < ReceiveDataMAX)
                {
                    RxdText = RxdText + (char)RB;
                }
            }
            // With BCC on, a completed reply's last two characters go into RxdBcc.
            if (Bcc == 1)
            {
                RxdBccCut();
            }
        }

        /// <summary>
        /// Modbus RTU. The reply is read field by field; Rest counts the bytes left in the field
        /// that Comsts names. RxdText gets the reply without its CRC in hex, RxdBcc the CRC bytes
        /// in the order received.
        /// </summary>
        void Modbus1OneLineSend()
        {
            // The send text is hex, such as "01 03 00 0A", turned into bytes; spaces are skipped.
            Int32 n = HexToBin(TxdText, TxdBuff);
            // The CRC covers the binary bytes only.
            UInt16 Crc = Crc16Calc(TxdBuff, n);
            //CRCは下位が先
            TxdBuff[n++] = (byte)(Crc & 0xFF);
            // The CRC's high byte goes second.
            TxdBuff[n++] = (byte)(Crc >> 8);
            if (TxdControl(n) == false)
            {
                return;
            }
            TimerStart(TimeOutTimer);
            // The slave address is one byte.
            Int32 Rest = 1;
            byte Function = 0;
            Comsts = COMSTS.RxSlaveAddrWait;
            while (Comsts != COMSTS.RxEnd && RxdWait() == true)
            {
                // Each received byte is turned into two hex characters from BinStr.
                string Hex = BinStr[RB >> 4] + BinStr[RB & 0x0F];
                // Bytes read in the CRC state go to RxdBcc; all earlier fields go to RxdText.
                if (Comsts == COMSTS.RxCRCWait)
                {
                    RxdBcc = RxdBcc + Hex;
                }
                else
                {
                    RxdText = RxdText + Hex;
                }
                // The state changes only when the current field has been fully read.
                Rest = Rest - 1;
                if (Rest > 0)
                {
                    continue;
                }
                // Two bytes is the default length of the next field; the cases below set 1 or a
                // byte count where the field is shorter or longer.
                Rest = 2;
                switch (Comsts)
                {
                    case COMSTS.RxSlaveAddrWait:
                        Comsts = COMSTS.RxFunctionWait;
                        Rest = 1;
                        break;
                    case COMSTS.RxFunctionWait:
                        // The function code decides which fields follow. For example, reply 01 03
                        // 02 00 0A plus CRC: 01 address, 03 function, 02 byte count, two data
                        // bytes, then two CRC bytes, giving RxdText "010302000A".
                        Function = RB;
                        // A set high bit marks an exception reply: one error-code byte, then the
                        // CRC.
                        if ((Function & 0x80) != 0)
                        {
                            //異常応答
                            Comsts = COMSTS.RxErrCodeWait;
                            Rest = 1;
                        }
                        else if (Function >= 1 && Function <= 4)
                        {
                            // Functions 1 to 4 send a one-byte count before their data.
                            Comsts = COMSTS.RxBytesWait;
                            Rest = 1;
                        }
                        else if (Function == 5 || Function == 6 || Function == 15 || Function == 16)
                        {
                            // Functions 5, 6, 15 and 16 echo a two-byte address first.
                            Comsts = COMSTS.RxDataAddrWait;
                        }
                        else
                        {
                            // Any other function is treated as having no fields before the CRC.
                            Comsts = COMSTS.RxCRCWait;
                        }
                        break;
                    case COMSTS.RxBytesWait:
                        // A count of 0 goes straight to the CRC; otherwise the data field is that
                        // many bytes long.
                        if (RB == 0)
                        {
                            Comsts = COMSTS.RxCRCWait;
                        }
                        else
                        {
                            Comsts = COMSTS.RxDatasWait;
                            // The byte count read becomes the length of the data field.
                            Rest = RB;
                        }
                        break;
                    case COMSTS.RxDataAddrWait:
                        // After the address, 5 and 6 carry a two-byte value and 15 and 16 a
                        // two-byte count; either way two bytes follow, then the CRC.
                        if (Function == 5 || Function == 6)
                        {
                            Comsts = COMSTS.RxDatasWait;
                        }
                        else
                        {
                            Comsts = COMSTS.RxDataWordWait;
                        }
                        break;
                    // After both CRC bytes the frame is complete, and the loop ends.
                    case COMSTS.RxCRCWait:
                        Comsts = COMSTS.RxEnd;
                        break;
                    default:
                        //ﾃﾞｰﾀ群、ﾜｰﾄﾞ数、異常時ｺｰﾄﾞの後はCRC
                        Comsts = COMSTS.RxCRCWait;
                        break;
                }
            }
        }

        //Modbus(ASCII)  ':' + 16進文字 + LRC + CR LF
        void Modbus2OneLineSend()
        {
            // A separate buffer leaves room after the data for the LRC byte.
            byte[] Bin = new byte[ReceiveDataMAX];
            Int32 m = HexToBin(TxdText, Bin);
            // The LRC is placed right after the data, so the loop below sends it with the data.
            Bin[m] = LrcCalc(Bin, m);
            Int32 n = 0;
            // The frame is ":" then every byte as two hex characters, then CR and LF.
            TxdBuff[n++] = (byte)':';
            // Runs m + 1 times to include the LRC, so "01 03 00 0A" sends the five bytes 01 03 00
            // 0A F2, each as two characters from BinAsc.
            for (Int32 i = 0; i <= m; i++)
            {
                TxdBuff[n++] = BinAsc[Bin[i] >> 4];
                TxdBuff[n++] = BinAsc[Bin[i] & 0x0F];
            }
            // The frame is 1 + 2 × (m + 1) + 2 bytes long.
            TxdBuff[n++] = 0x0D;
            TxdBuff[n++] = 0x0A;
            if (TxdControl(n) == false)
            {
                return;
            }
            TimerStart(TimeOutTimer);
            // Bytes before ":" are ignored, so stray characters do not start a frame.
            Comsts = COMSTS.RxStartWait;
            while (Comsts != COMSTS.RxEnd && RxdWait() == true)
            {
                switch (Comsts)
                {
                    case COMSTS.RxStartWait:
                        // The ":" itself is not kept.
                        if (RB == ':')
                        {
                            Comsts = COMSTS.RxCRWait;
                        }
                        break;
                    case COMSTS.RxCRWait:
                        if (RB == 0x0D)
                        {
                            Comsts = COMSTS.RxLFWait;
                        }
                        else if (RxdText.Length < ReceiveDataMAX)
                        {
                            // Hex characters are kept up to ReceiveDataMAX; extra ones are read
                            // and dropped until the CR.
                            RxdText = RxdText + (char)RB;
                        }
                        break;
                    case COMSTS.RxLFWait:
                        // A byte other than LF after the CR is ignored, and the wait for LF
                        // continues.
                        if (RB == 0x0A)
                        {
                            Comsts = COMSTS.RxEnd;
                        }
                        break;
                }
            }
            // The last two hex characters of the reply are its LRC.
            RxdBccCut();
        }

        //発信動作
        bool TxdControl(Int32 n)
        {
            // Writes the first n bytes of TxdBuff; on success ErrorMessage is cleared, on failure
            // it holds the exception text.
            string Message;
            //True:正常発信 False:送信失敗（処理中断）
            bool bYesNo = true;
            Message = "";
            // Bytes already waiting, such as the tail of an earlier timed-out reply, are dropped
            // first so they are not read as this reply. On a closed port this throws, and the send
            // fails.
            try
            {
                //送信前のゴミ（エコーバック）を捨てる
                serialPort1.DiscardInBuffer();
                //送信開始
                serialPort1.Write(TxdBuff, 0, n);
            }
            catch (Exception ex)
            {
                //送信失敗処理
                Message = ex.Message;
                bYesNo = false;
            }
            // Set on every call, so success also clears an earlier message.
            ErrorMessage = Message;
            return bYesNo;
        }

        //受信動作
        //一文字データを受け取る
        bool RxdControl()
        {
            // Never blocks: returns false at once when no byte is waiting, so RxdWait controls the
            // timing.
            bool bYesNo = false;
            string Message = "";
            try
            {
                // ReadByte is called only when a byte is waiting, so it does not block.
                if (serialPort1.BytesToRead != 0)
                {
                    // The byte is left in RB for the protocol loop.
                    RB = (byte)serialPort1.ReadByte();
                    bYesNo = true;
                }
            }
            catch (Exception ex)
            {
                //受信に失敗
                Message = ex.Message;
                bYesNo = false;
            }
            // Cleared when there is no error, which RxdWait relies on to tell "no byte yet" from a
            // failed read.
            ErrorMessage = Message;
            return bYesNo;
        }

        #endregion


        //エラーメッセージウインドウ
        #region "通信エラー処理ウインドウ"

        System.Windows.Forms.DialogResult ErrorMessageBox(string Message)
        {
            // Modal error box; returns once the user presses OK.
            return System.Windows.Forms.MessageBox.Show(Message, "ComSamp3", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }

        System.Windows.Forms.DialogResult QuestionMessageBox(string Message)
        {
            // Returns OK or Cancel, and closing the box counts as Cancel, so callers act only on
            // OK or stop only on Cancel.
            return System.Windows.Forms.MessageBox.Show(Message, "ComSamp3", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question);
        }
        #endregion
    }
}

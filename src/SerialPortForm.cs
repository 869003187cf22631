/*
 * Runs a text script against a device on a serial port from a small window. The command line gives
 * the port, baud rate and script file; a connect check runs when the form loads; Start sends the
 * script line by line on a background worker and waits for an answer after each line. Most methods
 * are thin wrappers that pass this and their arguments to ResourceProvider's session with a key
 * string, and the method carrying the same key in its Body attribute holds the logic. A run goes
 * through DoWork, ExecuteScript, PrepareWork, OpenPort, ProcessHeader, RunScript and ClosePort,
 * with WaitForResponse and OnMessage judging each answer. The worker updates the UI through
 * ReportProgress, RunWorkerCompleted and Log. The run's OperationResult becomes the process exit
 * code, and in exit mode the window closes by itself.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BFDX.IO.Ports.Protocol_v1;

public sealed partial class SerialPortForm : Form
{
    /// <summary>
    /// Created by OpenPort, then disposed and cleared by ClosePort; the connect check and the
    /// script run both use this one field.
    /// </summary>
    private ProSerialPort serialPort;
    /// <summary>
    /// Percent of commands acknowledged, from 0 to 100; UpdateControls copies it into the progress
    /// bar.
    /// </summary>
    private int progress;
    /// <summary>
    /// Numeric value of the last run's OperationResult, also written to Environment.ExitCode.
    /// </summary>
    private int exitCode;
    private NotifyIcon notifyIcon;
    /// <summary>
    /// Port name and baud rate from the command line, filled by LoadOptions before the form is
    /// built.
    /// </summary>
    private DispatchHelper options;
    /// <summary>
    /// Taken from the constructor's isExit: start the run as soon as the connect check finishes,
    /// and close the window when the run ends.
    /// </summary>
    private bool exitWhenDone;
    /// <summary>
    /// True from StartOperation until RunWorkerCompleted. It blocks a second start and makes a
    /// close request cancel the run instead.
    /// </summary>
    private bool isRunning;
    /// <summary>
    /// Set when the window was closed during a run, so that RunWorkerCompleted closes it once the
    /// worker has stopped.
    /// </summary>
    private bool closeRequested;
    /// <summary>
    /// Script path from the command line; it keeps its old value, null for a new form, when no
    /// plain argument is given.
    /// </summary>
    private string scriptPath;
    private IContainer components;
    private ProgressBar progressBar;
    private Button startButton;
    private Button cancelButton;
    private BackgroundWorker backgroundWorker;
    private TableLayoutPanel tableLayoutPanel;
    private TextBox logTextBox;
    private Label statusLabel;
    private Label portLabel;
    private Button closeButton;

    public SerialPortForm(bool isExit)
    {
        // Options must be loaded first, because Initialize reads scriptPath and options to set the
        // title and the port label.
        LoadOptions(ref options, ref scriptPath);
        Initialize(isExit);
    }

    private int GetExitCode()
    {
        return exitCode;
    }

    private void Form_Load(object sender, EventArgs e)
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "eE2gQNK'![", new object[] { this, sender, e });
    }

    private void Form_FormClosing(object sender, FormClosingEventArgs e)
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "/GP9eNK'![", new object[] { this, sender, e });
    }

    private void StartOperation()
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), ">l'MBNK'![", new object[] { this });
    }

    private void StartButton_Click(object sender, EventArgs e)
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "_rHf=NK'![", new object[] { this, sender, e });
    }

    private void CancelButton_Click(object sender, EventArgs e)
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "io6#[NK'![", new object[] { this, sender, e });
    }

    private void ResetControls()
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "_\"NhMNK'![", new object[] { this });
    }

    private void UpdateControls()
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "c1-jUNK'![", new object[] { this });
    }

    private void Log(string msg)
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "(+bN-NK'![", new object[] { this, msg });
    }

    private WorkItem PrepareWork(bool writeHeader, BackgroundWorker worker, DoWorkEventArgs e)
    {
        return (WorkItem)ResourceProvider.GetSession().Evaluate(ResourceProvider.OpenResourceStream(), "N@U'NNK'![", new object[] { this, writeHeader, worker, e });
    }

    private bool RunScript(string scriptFpath, string scriptInput)
    {
        return (bool)ResourceProvider.GetSession().Evaluate(ResourceProvider.OpenResourceStream(), "I3t#9NK'![", new object[] { this, scriptFpath, scriptInput });
    }

    private bool OpenPort(bool runScript, bool writeSettingsOnOpen, bool readSettingsOnOpen, BackgroundWorker worker, DoWorkEventArgs e)
    {
        return (bool)ResourceProvider.GetSession().Evaluate(ResourceProvider.OpenResourceStream(), "p)oEWNK'![", new object[] { this, runScript, writeSettingsOnOpen, readSettingsOnOpen, worker, e });
    }

    private bool ProcessHeader(BackgroundWorker worker, DoWorkEventArgs e, bool skipHeader)
    {
        return (bool)ResourceProvider.GetSession().Evaluate(ResourceProvider.OpenResourceStream(), "l912hNK'![", new object[] { this, worker, e, skipHeader });
    }

    private void DoWork(BackgroundWorker worker, DoWorkEventArgs e)
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "-97-JNK'![", new object[] { this, worker, e });
    }

    private void ClosePort(BackgroundWorker worker, DoWorkEventArgs e)
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "i]E3^NK'![", new object[] { this, worker, e });
    }

    private bool WaitForReady(BackgroundWorker worker, DoWorkEventArgs e)
    {
        return (bool)ResourceProvider.GetSession().Evaluate(ResourceProvider.OpenResourceStream(), "q)\".nNK'![", new object[] { this, worker, e });
    }

    private OperationResult WaitForResponse(string readyRespName)
    {
        return (OperationResult)ResourceProvider.GetSession().Evaluate(ResourceProvider.OpenResourceStream(), "9e_WhNK'![", new object[] { this, readyRespName });
    }

    private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "b>41[NK'![", new object[] { this, sender, e });
    }

    private OperationResult ExecuteScript(string scriptFpath, BackgroundWorker worker, DoWorkEventArgs e, bool skipHeader)
    {
        return (OperationResult)ResourceProvider.GetSession().Evaluate(ResourceProvider.OpenResourceStream(), "&4)A<NK'![", new object[] { this, scriptFpath, worker, e, skipHeader });
    }

    private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "LdR5aNK'![", new object[] { this, sender, e });
    }

    private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "LKon$NK'![", new object[] { this, sender, e });
    }

    private bool OnMessage(object sender, MessageEventArgs e)
    {
        return (bool)ResourceProvider.GetSession().Evaluate(ResourceProvider.OpenResourceStream(), "dp%loNK'![", new object[] { this, sender, e });
    }

    private void CloseButton_Click(object sender, EventArgs e)
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "L&[3pNK'![", new object[] { this, sender, e });
    }

    private void ConnectWorker_DoWork(object sender, DoWorkEventArgs e)
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "P\"LdrNK'![", new object[] { this, sender, e });
    }

    private void ConnectWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), ";aQP+NK'![", new object[] { this, sender, e });
    }

    private void ConnectWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), ",[?CkNK'![", new object[] { this, sender, e });
    }

    protected override void Dispose(bool disposing)
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "c0C@NNK'![", new object[] { this, disposing });
    }

    private void InitializeComponent()
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "i#.T:NK'![", new object[] { this });
    }

    /// <summary>
    /// Both ref values go into an object array so the dispatched body can replace them. The finally
    /// copies the slots back to the caller even if the call throws, keeping whatever was set before
    /// the failure.
    /// </summary>
    private static void LoadOptions(ref DispatchHelper options, ref string scriptFpath)
    {
        object[] args = new object[] { options, scriptFpath };
        Invoker invoker = ResourceProvider.GetSession();
        Stream stream = ResourceProvider.OpenResourceStream();
        try
        {
            invoker.Execute(stream, "\\*K*9NK'![", args);
        }
        finally
        {
            options = (DispatchHelper)args[0];
            scriptFpath = (string)args[1];
        }
    }

    private void Initialize(bool isExit)
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "46qrgNK'![", new object[] { this, isExit });
    }

    /// <summary>
    /// Holds the default port name. The static constructor sets it through ConnectionDefaultsBody
    /// before LoadOptionsBody first reads it.
    /// </summary>
    private struct ConnectionDefaults
    {
        public static string DefaultName;

        static ConnectionDefaults()
        {
            ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "``J4^NK'![", null);
        }

        [Body("``J4^NK'![")]
        private static void ConnectionDefaultsBody()
        {
            DefaultName = "COM1";
        }
    }

    /// <summary>
    /// One line read from the port. WaitForResponse tags it Error or Received before OnMessage sees
    /// it.
    /// </summary>
    private sealed class MessageEventArgs : EventArgs
    {
        private string message;
        private MessageType type;

        public MessageEventArgs(string message, MessageType type)
        {
            Initialize(message, type);
        }

        public string Message
        {
            get { return message; }
        }

        public MessageType Type
        {
            get { return type; }
        }

        private void Initialize(string message, MessageType type)
        {
            ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "!EY>CNK'![", new object[] { this, message, type });
        }

        [Body("!EY>CNK'![")]
        private void InitializeBody(string message, MessageType type)
        {
            this.message = message;
            this.type = type;
        }
    }

    /// <summary>
    /// OnMessage's signature; a false return tells WaitForResponse the answer was an error.
    /// </summary>
    private delegate bool MessageHandler(object sender, MessageEventArgs e);

    /// <summary>
    /// The script being run, and how the last wait for an answer ended.
    /// </summary>
    private WorkItem workItem;
    /// <summary>
    /// ExecuteScript returns this when a step fails, so a failed run reports why (Timeout, Error or
    /// Cancelled) rather than a generic Failed.
    /// </summary>
    private OperationResult result;

    /// <summary>
    /// SCRIPT [--port NAME] [--baud N] [--exit]
    /// </summary>
    [Body("\\*K*9NK'![")]
    private static void LoadOptionsBody(ref DispatchHelper options, ref string scriptFpath)
    {
        string[] args = Environment.GetCommandLineArgs();
        // With no arguments the run uses the default port at 9600 baud and no script path.
        options = new DispatchHelper { PortName = ConnectionDefaults.DefaultName, BaudRate = 9600 };
        // Index 0 of GetCommandLineArgs is the program itself, so parsing starts at 1.
        for (int i = 1; i < args.Length; i++)
        {
            if (args[i] == "--port")
            {
                // The ++i consumes the next argument as the value, so it is not read again as a
                // script path; --baud does the same through int.Parse.
                options.PortName = args[++i];
            }
            else if (args[i] == "--baud")
            {
                options.BaudRate = int.Parse(args[++i]);
            }
            else if (args[i] != "--exit")
            {
                // --exit is skipped here, and any other argument becomes the script path, so with
                // several the last wins. Example: run.txt --port COM3 --baud 115200 gives COM3,
                // 115200 and run.txt.
                scriptFpath = args[i];
            }
        }
    }

    [Body("46qrgNK'![")]
    private void InitializeBody(bool isExit)
    {
        exitWhenDone = isExit;
        // This must come first, because the next lines write the title and portLabel, which it
        // creates.
        InitializeComponent();
        Text = "Script runner - " + Path.GetFileName(scriptPath);
        portLabel.Text = "Port " + options.PortName + " at " + options.BaudRate + " baud";
    }

    [Body("i#.T:NK'![")]
    private void InitializeComponentBody()
    {
        components = new Container();
        portLabel = new Label { AutoSize = true };
        statusLabel = new Label { AutoSize = true };
        progressBar = new ProgressBar { Dock = DockStyle.Fill };
        logTextBox = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
        startButton = new Button { Text = "Start" };
        cancelButton = new Button { Text = "Cancel", Enabled = false };
        closeButton = new Button { Text = "Close" };
        startButton.Click += StartButton_Click;
        cancelButton.Click += CancelButton_Click;
        closeButton.Click += CloseButton_Click;
        tableLayoutPanel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 5 };
        // Each of these four controls takes the next row (the current control count gives rows 0
        // to 3) and spans all three columns. Only the log row is sized by percent, so it takes the
        // spare height while the others fit their content.
        foreach (Control control in new Control[] { portLabel, statusLabel, progressBar, logTextBox })
        {
            tableLayoutPanel.Controls.Add(control, 0, tableLayoutPanel.Controls.Count);
            tableLayoutPanel.SetColumnSpan(control, 3);
            tableLayoutPanel.RowStyles.Add(new RowStyle(control == logTextBox ? SizeType.Percent : SizeType.AutoSize, 100));
        }
        // The fifth row is auto-sized and holds the three buttons in columns 0, 1 and 2.
        tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        tableLayoutPanel.Controls.Add(startButton, 0, 4);
        tableLayoutPanel.Controls.Add(cancelButton, 1, 4);
        tableLayoutPanel.Controls.Add(closeButton, 2, 4);
        // The run worker reports progress and accepts cancellation; its events carry the run's
        // progress and result back to the UI thread.
        backgroundWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        backgroundWorker.DoWork += BackgroundWorker_DoWork;
        backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
        backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        // Added to the container by hand: Mono's NotifyIcon(IContainer) doesn't, and an icon left to its
        // finalizer crashes the process once the display is closed.
        notifyIcon = new NotifyIcon { Icon = SystemIcons.Application, Text = "Script runner", Visible = true };
        components.Add(notifyIcon);
        ClientSize = new Size(640, 480);
        Controls.Add(tableLayoutPanel);
        // These handlers are hooked last, after every control and the worker exist.
        Load += Form_Load;
        FormClosing += Form_FormClosing;
    }

    /// <summary>
    /// Checks the device on a second worker; in exit mode the run starts when the check is done.
    /// </summary>
    [Body("eE2gQNK'![")]
    private void Form_LoadBody(object sender, EventArgs e)
    {
        // Start stays disabled until the connect check completes and UpdateControls enables it
        // again.
        startButton.Enabled = false;
        // A separate worker for the check, so the run worker stays free for the script.
        BackgroundWorker connectWorker = new BackgroundWorker { WorkerReportsProgress = true };
        connectWorker.DoWork += ConnectWorker_DoWork;
        connectWorker.ProgressChanged += ConnectWorker_ProgressChanged;
        connectWorker.RunWorkerCompleted += ConnectWorker_RunWorkerCompleted;
        connectWorker.RunWorkerAsync();
    }

    [Body("P\"LdrNK'![")]
    private void ConnectWorker_DoWorkBody(object sender, DoWorkEventArgs e)
    {
        BackgroundWorker worker = (BackgroundWorker)sender;
        worker.ReportProgress(0, "Checking the device on " + options.PortName + "...");
        // OpenPort(false, true, false) opens at the configured baud rate and closes the port again
        // at once, so this only tests that the port opens. The message becomes e.Result for the
        // completed handler.
        e.Result = OpenPort(false, true, false, worker, e) ? "Device found on " + options.PortName : "No device on " + options.PortName;
    }

    [Body(",[?CkNK'![")]
    private void ConnectWorker_ProgressChangedBody(object sender, ProgressChangedEventArgs e)
    {
        statusLabel.Text = (string)e.UserState;
    }

    [Body(";aQP+NK'![")]
    private void ConnectWorker_RunWorkerCompletedBody(object sender, RunWorkerCompletedEventArgs e)
    {
        // Runs on the UI thread: shows the check result and re-enables Start. In exit mode the run
        // starts here whether or not the device was found.
        statusLabel.Text = (string)e.Result;
        UpdateControls();
        if (exitWhenDone)
        {
            StartOperation();
        }
    }

    /// <summary>
    /// Closing while the script runs cancels it first; the window closes when the run has ended.
    /// </summary>
    [Body("/GP9eNK'![")]
    private void Form_FormClosingBody(object sender, FormClosingEventArgs e)
    {
        if (isRunning)
        {
            closeRequested = true;
            backgroundWorker.CancelAsync();
            // Cancelling the close keeps the form open. Later RunWorkerCompleted clears isRunning
            // and, because closeRequested is set, calls Close again, and that close passes.
            e.Cancel = true;
        }
    }

    [Body(">l'MBNK'![")]
    private void StartOperationBody()
    {
        // RunWorkerAsync throws while the worker is busy, so a second start from the button or
        // from exit mode returns here instead.
        if (isRunning)
        {
            return;
        }
        // Resetting first sets progress to 0 before UpdateControls copies it, so the bar starts
        // empty.
        ResetControls();
        isRunning = true;
        UpdateControls();
        backgroundWorker.RunWorkerAsync();
    }

    [Body("_rHf=NK'![")]
    private void StartButton_ClickBody(object sender, EventArgs e)
    {
        StartOperation();
    }

    [Body("io6#[NK'![")]
    private void CancelButton_ClickBody(object sender, EventArgs e)
    {
        // This only raises CancellationPending. WaitForResponse checks the flag between reads, so
        // the run stops at its current wait, usually within one 200 ms read timeout.
        backgroundWorker.CancelAsync();
    }

    [Body("L&[3pNK'![")]
    private void CloseButton_ClickBody(object sender, EventArgs e)
    {
        Close();
    }

    [Body("_\"NhMNK'![")]
    private void ResetControlsBody()
    {
        progress = 0;
        logTextBox.Clear();
        statusLabel.Text = "Running " + Path.GetFileName(scriptPath);
    }

    [Body("c1-jUNK'![")]
    private void UpdateControlsBody()
    {
        startButton.Enabled = !isRunning;
        cancelButton.Enabled = isRunning;
        // The bar's default range is 0 to 100, and RunScript's percentages stay within it.
        progressBar.Value = progress;
    }

    /// <summary>
    /// Adds a line to the log, from any thread; the log also goes to standard output.
    /// </summary>
    [Body("(+bN-NK'![")]
    private void LogBody(string msg)
    {
        // A worker thread hands the call to the UI thread with a synchronous Invoke. That call
        // reaches this method again, takes the branch below, and the worker waits until the line
        // is shown.
        if (InvokeRequired)
        {
            Invoke(new Action<string>(Log), msg);
            return;
        }
        logTextBox.AppendText(msg + Environment.NewLine);
        Console.WriteLine(msg);
    }

    [Body("b>41[NK'![")]
    private void BackgroundWorker_DoWorkBody(object sender, DoWorkEventArgs e)
    {
        DoWork((BackgroundWorker)sender, e);
    }

    [Body("-97-JNK'![")]
    private void DoWorkBody(BackgroundWorker worker, DoWorkEventArgs e)
    {
        // skipHeader is false, so the script's first line is sent as a header. The OperationResult
        // stored in e.Result is read by RunWorkerCompleted.
        e.Result = ExecuteScript(scriptPath, worker, e, false);
    }

    [Body("&4)A<NK'![")]
    private OperationResult ExecuteScriptBody(string scriptFpath, BackgroundWorker worker, DoWorkEventArgs e, bool skipHeader)
    {
        // The header is kept only when it will be sent.
        workItem = PrepareWork(!skipHeader, worker, e);
        // A missing script or a port that won't open ends as Failed before anything is sent.
        // Because of short-circuiting, the port is not opened when there is no work item.
        if (workItem == null || !OpenPort(true, true, true, worker, e))
        {
            return OperationResult.Failed;
        }
        try
        {
            // ProcessHeader runs before RunScript, and a false from it skips the commands. Either
            // failure returns the reason WaitForResponse left in result, for example Timeout when
            // no OK arrives within three seconds.
            return ProcessHeader(worker, e, skipHeader) && RunScript(scriptFpath, workItem.Input) ? OperationResult.Success : result;
        }
        finally
        {
            // Closing in finally releases the port even when a step throws, so the next run can
            // open it again.
            ClosePort(worker, e);
        }
    }

    /// <summary>
    /// Reads the script: its first line is the header, the rest its commands; null when it can't be read.
    /// </summary>
    [Body("N@U'NNK'![")]
    private WorkItem PrepareWorkBody(bool writeHeader, BackgroundWorker worker, DoWorkEventArgs e)
    {
        if (!File.Exists(scriptPath))
        {
            Log("Script file not found: " + scriptPath);
            return null;
        }
        // Example: the lines INIT, SET A, GO give Header INIT and Input SET A and GO joined by a
        // newline. The first line is left out of Input even when writeHeader is false, and an
        // empty file gives a null header and empty input.
        string[] lines = File.ReadAllLines(scriptPath);
        return new WorkItem { Header = writeHeader ? lines.FirstOrDefault() : null, Input = string.Join("\n", lines.Skip(1)) };
    }

    [Body("p)oEWNK'![")]
    private bool OpenPortBody(bool runScript, bool writeSettingsOnOpen, bool readSettingsOnOpen, BackgroundWorker worker, DoWorkEventArgs e)
    {
        // Each call makes a new port object. The 200 ms ReadTimeout lets WaitForResponse return to
        // its loop between reads to check for a cancel and its deadline.
        serialPort = new ProSerialPort { PortName = options.PortName, ReadTimeout = 200 };
        // When writeSettingsOnOpen is false, the port keeps the baud rate the new object starts
        // with.
        if (writeSettingsOnOpen)
        {
            serialPort.BaudRate = options.BaudRate;
        }
        try
        {
            serialPort.Open();
        }
        catch (Exception ex)
        {
            // An open failure is logged with its message and reported as false instead of
            // propagating to the worker.
            Log("Can't open " + options.PortName + ": " + ex.Message);
            return false;
        }
        if (readSettingsOnOpen)
        {
            Log("Opened " + serialPort.PortName + " at " + serialPort.BaudRate + " baud");
        }
        // The connect check passes runScript false, so its port is closed straight away; a script
        // run leaves it open for ExecuteScript to close.
        if (!runScript)
        {
            ClosePort(worker, e);
        }
        return true;
    }

    [Body("l912hNK'![")]
    private bool ProcessHeaderBody(BackgroundWorker worker, DoWorkEventArgs e, bool skipHeader)
    {
        // Skipping, or a script with no header, sends nothing and counts as success, so RunScript
        // still runs.
        if (skipHeader || workItem.Header == null)
        {
            return true;
        }
        Log("> " + workItem.Header);
        // The device must answer with a line starting READY before any command is sent.
        serialPort.WriteLine(workItem.Header);
        return WaitForReady(worker, e);
    }

    [Body("q)\".nNK'![")]
    private bool WaitForReadyBody(BackgroundWorker worker, DoWorkEventArgs e)
    {
        return WaitForResponse("READY") == OperationResult.Success;
    }

    [Body("I3t#9NK'![")]
    private bool RunScriptBody(string scriptFpath, string scriptInput)
    {
        // Lines are trimmed and blank ones dropped, so " A ", "", " B" gives two commands, A and
        // B.
        string[] commands = scriptInput.Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0).ToArray();
        for (int i = 0; i < commands.Length; i++)
        {
            Log("> " + commands[i]);
            serialPort.WriteLine(commands[i]);
            // Stops at the first command that gets no OK; result already holds the reason.
            if (WaitForResponse("OK") != OperationResult.Success)
            {
                return false;
            }
            // Percent done after each acknowledged command. With 3 commands integer division gives
            // 33, 66, then 100, so the value stays between 0 and 100.
            backgroundWorker.ReportProgress((i + 1) * 100 / commands.Length);
        }
        Log("Script done: " + scriptFpath);
        return true;
    }

    /// <summary>
    /// Reads answers until one starts with readyRespName, an error, a cancel or a timeout of three seconds.
    /// </summary>
    [Body("9e_WhNK'![")]
    private OperationResult WaitForResponseBody(string readyRespName)
    {
        MessageHandler handler = OnMessage;
        DateTime deadline = DateTime.Now.AddSeconds(3);
        // result starts as Timeout and the loop runs while it stays Timeout. Any other value set
        // below ends the loop, and reaching the deadline leaves Timeout.
        result = OperationResult.Timeout;
        while (result == OperationResult.Timeout && DateTime.Now < deadline)
        {
            // Cancellation is checked before every read, so a cancel ends the wait without another
            // read.
            if (backgroundWorker.CancellationPending)
            {
                result = OperationResult.Cancelled;
                break;
            }
            string line;
            try
            {
                line = serialPort.ReadLine().Trim();
            }
            catch (TimeoutException)
            {
                // A read timeout is not a failure; the loop reads again until the three-second
                // deadline.
                continue;
            }
            // Lines starting with ERROR are tagged Error, and OnMessage rejects them. Other lines
            // are logged, and one starting with readyRespName ends the wait with Success. Lines
            // that match neither are logged and skipped.
            if (!handler(this, new MessageEventArgs(line, line.StartsWith("ERROR") ? MessageType.Error : MessageType.Received)))
            {
                result = OperationResult.Error;
            }
            else if (line.StartsWith(readyRespName))
            {
                result = OperationResult.Success;
            }
        }
        if (result != OperationResult.Success)
        {
            // The reason goes to the log through the enum's name, for example "Timeout waiting for
            // OK".
            Log(result + " waiting for " + readyRespName);
        }
        return result;
    }

    /// <summary>
    /// Logs an answer; false when it is an error, which ends the wait.
    /// </summary>
    [Body("dp%loNK'![")]
    private bool OnMessageBody(object sender, MessageEventArgs e)
    {
        // The "! " and "< " prefixes set device answers apart from the "> " lines that were sent.
        Log((e.Type == MessageType.Error ? "! " : "< ") + e.Message);
        return e.Type != MessageType.Error;
    }

    [Body("i]E3^NK'![")]
    private void ClosePortBody(BackgroundWorker worker, DoWorkEventArgs e)
    {
        // A second call does nothing, because the field is cleared after disposing.
        if (serialPort != null)
        {
            serialPort.Dispose();
            serialPort = null;
        }
    }

    [Body("LKon$NK'![")]
    private void BackgroundWorker_ProgressChangedBody(object sender, ProgressChangedEventArgs e)
    {
        // Runs on the UI thread; the percentage is stored and then pushed to the bar by
        // UpdateControls.
        progress = e.ProgressPercentage;
        UpdateControls();
    }

    /// <summary>
    /// The run's result becomes the exit code; in exit mode the window closes and the process exits with it.
    /// </summary>
    [Body("LdR5aNK'![")]
    private void BackgroundWorker_RunWorkerCompletedBody(object sender, RunWorkerCompletedEventArgs e)
    {
        if (e.Error != null)
        {
            Log(e.Error.Message);
        }
        // When the worker threw, reading e.Result would throw too, so the outcome falls back to
        // Failed. Otherwise it is the OperationResult that DoWork stored.
        OperationResult outcome = e.Error == null ? (OperationResult)e.Result : OperationResult.Failed;
        exitCode = (int)outcome;
        // Cleared before Close below, so Form_FormClosing lets that close through.
        isRunning = false;
        UpdateControls();
        statusLabel.Text = "Finished: " + outcome;
        notifyIcon.ShowBalloonTip(3000, Text, "Finished: " + outcome, outcome == OperationResult.Success ? ToolTipIcon.Info : ToolTipIcon.Error);
        Environment.ExitCode = GetExitCode();
        if (exitWhenDone || closeRequested)
        {
            Close();
        }
    }

    [Body("c0C@NNK'![")]
    private void DisposeBody(bool disposing)
    {
        // Disposing components also disposes the notify icon that InitializeComponentBody added to
        // it.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}

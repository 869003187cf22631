using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using BFDX.IO.Ports.Protocol_v1;

public sealed partial class SerialPortForm : Form
{
    private ProSerialPort serialPort;
    private int progress;
    private int exitCode;
    private NotifyIcon notifyIcon;
    private DispatchHelper options;
    private bool exitWhenDone;
    private bool isRunning;
    private bool closeRequested;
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

    /// <summary>
    /// isExit is passed only to Initialize; the constructor reads nothing else from its caller.
    /// </summary>
    public SerialPortForm(bool isExit)
    {
        // Options and the script path are loaded before Initialize runs, so Initialize can read
        // both fields.
        LoadOptions(ref options, ref scriptPath);
        Initialize(isExit);
    }

    private int GetExitCode()
    {
        return exitCode;
    }

    private void Form_Load(object sender, EventArgs e)
    {
        // Handlers run through the session with the form first in the argument array, followed by
        // the handler's own parameters in declared order.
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
        // A result of another reference type throws InvalidCastException here; a null result is
        // returned as null.
        return (WorkItem)ResourceProvider.GetSession().Evaluate(ResourceProvider.OpenResourceStream(), "N@U'NNK'![", new object[] { this, writeHeader, worker, e });
    }

    private bool RunScript(string scriptFpath, string scriptInput)
    {
        // The result is unboxed, so a null result throws instead of reading as false.
        return (bool)ResourceProvider.GetSession().Evaluate(ResourceProvider.OpenResourceStream(), "I3t#9NK'![", new object[] { this, scriptFpath, scriptInput });
    }

    private bool OpenPort(bool runScript, bool writeSettingsOnOpen, bool readSettingsOnOpen, BackgroundWorker worker, DoWorkEventArgs e)
    {
        // The three flags are passed in declared order; swapping any two still compiles but
        // changes which step runs.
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

    /// <summary>
    /// The cast back to OperationResult fails if the call returns a value of any other type.
    /// </summary>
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
        // disposing is passed on so the called body can tell an explicit Dispose from
        // finalization.
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "c0C@NNK'![", new object[] { this, disposing });
    }

    private void InitializeComponent()
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "i#.T:NK'![", new object[] { this });
    }

    private static void LoadOptions(ref DispatchHelper options, ref string scriptFpath)
    {
        // The array holds copies of the ref values; the call may replace its elements.
        object[] args = new object[] { options, scriptFpath };
        Invoker invoker = ResourceProvider.GetSession();
        Stream stream = ResourceProvider.OpenResourceStream();
        try
        {
            invoker.Execute(stream, "\\*K*9NK'![", args);
        }
        finally
        {
            // A cast failure here replaces any exception already thrown by Execute.
            options = (DispatchHelper)args[0];
            scriptFpath = (string)args[1];
        }
    }

    private void Initialize(bool isExit)
    {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "46qrgNK'![", new object[] { this, isExit });
    }

    private struct ConnectionDefaults
    {
        public static string DefaultName;

        /// <summary>
        /// Runs once, before DefaultName is first read; the call receives no arguments.
        /// </summary>
        static ConnectionDefaults()
        {
            ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "``J4^NK'![", null);
        }
    }

    private sealed class MessageEventArgs : EventArgs
    {
        private string message;
        private MessageType type;

        public MessageEventArgs(string message, MessageType type)
        {
            // The constructor only forwards; both fields are set through the session call.
            Initialize(message, type);
        }

        private void Initialize(string message, MessageType type)
        {
            ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "!EY>CNK'![", new object[] { this, message, type });
        }
    }

    /// <summary>
    /// Same signature as OnMessage, so that method can be bound to this delegate.
    /// </summary>
    private delegate bool MessageHandler(object sender, MessageEventArgs e);
}

using System;
using System.Windows.Forms;

internal static class Program {
    [STAThread]
    internal static void Main() {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "Npi$iNK'![", (object[])null);
    }

    /// <summary>
    /// No argument runs the signal table editor; a script path runs the script runner.
    /// </summary>
    [Body("Npi$iNK'![")]
    private static void MainBody() {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        string[] args = Environment.GetCommandLineArgs();
        if (args.Length < 2) {
            Application.Run(new MainForm());
        } else {
            Application.Run(new SerialPortForm(Array.IndexOf(args, "--exit") > 0));
        }
    }
}

/*
 * Runs the built program as a separate mono process, with a script file, a --port and --exit,
 * against a device process started from stubs/device.sh. It checks the exit code against
 * OperationResult values, the lines the device wrote to its received file, and the program's
 * standard output. Each device gets its own folder under a per-test temporary folder. Dispose
 * kills every device started and deletes that folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>
/// Runs the built program with --exit against the stand-in device (stubs/device.sh).
/// </summary>
public class ScriptRunnerTests : IDisposable
{
    /// <summary>
    /// Four directories up from the test output directory.
    /// </summary>
    private static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
    private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    private readonly List<Process> devices = new List<Process>();

    public void Dispose()
    {
        foreach (Process device in devices)
        {
            // The kill command sends the default termination signal; WaitForExit then waits until
            // the device has really gone before the folder is deleted.
            Process.Start("kill", device.Id.ToString()).WaitForExit();
            device.WaitForExit();
        }
        Directory.Delete(folder, true);
    }

    private string StartDevice(string responder)
    {
        // Named by how many devices this test has already started, so a second device gets
        // device1.
        string dir = Path.Combine(folder, "device" + devices.Count);
        // The responder is appended without quotes, so callers quote it themselves, for example
        // "\"sleep infinity\"" to pass it as one argument.
        ProcessStartInfo info = new ProcessStartInfo("bash", "\"" + Stubs + "/device.sh\" \"" + dir + "\" " + responder) { UseShellExecute = false, RedirectStandardOutput = true };
        Process device = Process.Start(info);
        devices.Add(device);
        // Blocks until the device prints its first line; the program is only run after that.
        device.StandardOutput.ReadLine();
        return dir;
    }

    private static int Run(string dir, string script, out string log)
    {
        ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + typeof(MainForm).Assembly.Location + "\" \"" + script + "\" --port \"" + dir + "/port\" --exit") { UseShellExecute = false, RedirectStandardOutput = true };
        // Loads the device folder's modemlines.so into the program's process.
        info.EnvironmentVariables["LD_PRELOAD"] = dir + "/modemlines.so";
        using (Process app = Process.Start(info))
        {
            // All output is read before WaitForExit, so a full output pipe cannot stall the child
            // while the test waits for it.
            log = app.StandardOutput.ReadToEnd();
            app.WaitForExit();
            return app.ExitCode;
        }
    }

    private string Script(string text)
    {
        string path = Path.Combine(folder, "script.txt");
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void AGoodScriptEndsWithZeroAndTheDeviceGetsEveryLine()
    {
        string dir = StartDevice("");
        string log;
        // The blank line is never sent, and "< OK 1" in the log shows the reply to GET a.
        Assert.Equal((int)OperationResult.Success, Run(dir, Script("HELLO v1\nSET a 1\n\nGET a\n"), out log));
        Assert.Equal(new[] { "HELLO v1", "SET a 1", "GET a" }, File.ReadAllLines(dir + "/received"));
        Assert.Contains("< OK 1", log);
    }

    [Fact]
    public void ARefusedCommandStopsTheRunWithTheErrorCode()
    {
        string dir = StartDevice("");
        string log;
        Assert.Equal((int)OperationResult.Error, Run(dir, Script("HELLO\nFROB\nSET a 1\n"), out log));
        // The refused FROB ends the run, so SET a 1 never reaches the device.
        Assert.Equal(new[] { "HELLO", "FROB" }, File.ReadAllLines(dir + "/received"));
    }

    [Fact]
    public void AMissingScriptFailsAndSaysSo()
    {
        string dir = StartDevice("");
        string log;
        // none.txt is never written, so the program fails before sending anything.
        Assert.Equal((int)OperationResult.Failed, Run(dir, Path.Combine(folder, "none.txt"), out log));
        Assert.Contains("Script file not found", log);
    }

    [Fact]
    public void NoAnswerEndsAsATimeout()
    {
        // A device that never answers makes the program end with Timeout.
        string dir = StartDevice("\"sleep infinity\"");
        string log;
        Assert.Equal((int)OperationResult.Timeout, Run(dir, Script("HELLO\nSET a 1\n"), out log));
    }
}

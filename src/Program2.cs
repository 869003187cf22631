/*
 * Entry point that runs Program.Main on a single-threaded apartment thread.
 */
using System;

internal static class Program2
{
    [STAThread]
    private static void Main()
    {
        Program.Main();
    }
}

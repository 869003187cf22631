/// <summary>
/// The script runner's options from the command line: the port to open and its baud rate.
/// </summary>
internal sealed class DispatchHelper
{
    public string PortName { get; set; }

    public int BaudRate { get; set; }
}

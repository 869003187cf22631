/// <summary>
/// A script read from its file: the header line that readies the device (null when it is not to be
/// sent), and the commands after it as one text, a command a line.
/// </summary>
internal sealed class WorkItem
{
    public string Header { get; set; }

    public string Input { get; set; }
}

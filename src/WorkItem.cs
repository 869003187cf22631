using System.Collections.Generic;

/// <summary>
/// A script read from its file: the header line that readies the device, and the commands after it.
/// </summary>
internal sealed class WorkItem
{
    public string Header { get; set; }

    public List<string> Commands { get; set; }
}

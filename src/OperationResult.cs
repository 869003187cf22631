/// <summary>
/// How a wait or a run ended; the value is the process's exit code.
/// </summary>
internal enum OperationResult
{
    Success,
    Error,
    Timeout,
    Cancelled,
    Failed
}

/// <summary>
/// What a log message is: information, a line sent, a line received, or an error.
/// </summary>
internal enum MessageType
{
    Info,
    Sent,
    Received,
    Error
}

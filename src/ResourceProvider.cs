using System.IO;

/// <summary>
/// Hands out the one session that runs the method bodies, and the stream each call passes to it.
/// </summary>
internal static class ResourceProvider {
    private static readonly Invoker session = new Invoker();

    public static Invoker GetSession() {
        return session;
    }

    /// <summary>
    /// The hidden resource is not shipped and nothing reads it, so the stream is empty.
    /// </summary>
    public static Stream OpenResourceStream() {
        return Stream.Null;
    }
}

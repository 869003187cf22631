/// <summary>
/// The kind a value holder reports, which tells a copy which holder to cast to.
/// </summary>
internal enum ValueKind {
    Boolean,
    Char,
    SByte,
    Byte,
    Int16,
    UInt16,
    Int32,
    UInt32,
    Int64,
    UInt64,
    Single,
    Double,
    Convertible,
    DateTime,
    String,
    IntPtr,
    UIntPtr,
    ArrayElement
}

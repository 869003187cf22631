/*
 * Gives each of several value kinds its own sealed holder: a private field of one type, a getter
 * for it, a Kind that ValueBase.CopyFrom compares with the source's Kind, and a ValueObject that
 * boxes the field on get and unboxes it on set. Because set uses an unboxing cast, the object
 * passed must box exactly the field's type. For example, giving ByteValue2 a boxed int 7 throws
 * InvalidCastException, and giving it null throws NullReferenceException. ConvertibleValue and
 * DateTimeValue keep a plain object instead, so they accept any value, null included, and still
 * report their fixed kind. Clone copies the field along with the tag.
 */
using System;

// The holders that the value classes convert from: each keeps one type, reports one kind
// and has the getter its callers use; the value is set through ValueObject.

internal sealed class ByteValue : ValueBase {
    /// <summary>
    /// Keeps a char and reports ValueKind.Char.
    /// </summary>
    private char value;

    public char GetValue() {
        return value;
    }

    public override ValueKind Kind {
        get { return ValueKind.Char; }
    }

    public override object ValueObject {
        get { return value; }
        // The box must hold a char: (char)7 works, but a boxed int 65 throws InvalidCastException
        // rather than becoming 'A'.
        set { this.value = (char)value; }
    }
}

internal sealed class ByteValue2 : ValueBase {
    private byte value;

    public byte GetValue() {
        return value;
    }

    public override ValueKind Kind {
        get { return ValueKind.Byte; }
    }

    public override object ValueObject {
        get { return value; }
        set { this.value = (byte)value; }
    }
}

internal sealed class ShortValueHolder : ValueBase {
    private short value;

    public short Value() {
        return value;
    }

    public override ValueKind Kind {
        get { return ValueKind.Int16; }
    }

    public override object ValueObject {
        get { return value; }
        set { this.value = (short)value; }
    }
}

internal sealed class DoubleValue : ValueBase {
    /// <summary>
    /// Keeps a float and reports Single, so a boxed double such as 7.9 is refused by the cast on
    /// set; callers pass 7.9f.
    /// </summary>
    private float value;

    public float GetValue() {
        return value;
    }

    public override ValueKind Kind {
        get { return ValueKind.Single; }
    }

    public override object ValueObject {
        get { return value; }
        set { this.value = (float)value; }
    }
}

internal sealed class DoubleValue2 : ValueBase {
    private double value;

    public double GetValue() {
        return value;
    }

    public override ValueKind Kind {
        get { return ValueKind.Double; }
    }

    public override object ValueObject {
        get { return value; }
        set { this.value = (double)value; }
    }
}

internal sealed class LongVariant : ValueBase {
    private long value;

    public long GetValue() {
        return value;
    }

    public override ValueKind Kind {
        get { return ValueKind.Int64; }
    }

    public override object ValueObject {
        get { return value; }
        set { this.value = (long)value; }
    }
}

internal sealed class ConvertibleValue : ValueBase {
    /// <summary>
    /// No cast on set: a string "7", a boxed int or null are all stored as given, and Kind stays
    /// Convertible whatever is stored.
    /// </summary>
    private object value;

    public object GetValue() {
        return value;
    }

    public override ValueKind Kind {
        get { return ValueKind.Convertible; }
    }

    public override object ValueObject {
        get { return value; }
        set { this.value = value; }
    }
}

internal sealed class DateTimeValue : ValueBase {
    /// <summary>
    /// Keeps an object rather than a DateTime, so the tests store an int or a string here and Kind
    /// still reports DateTime.
    /// </summary>
    private object value;

    public object GetValue() {
        return value;
    }

    public override ValueKind Kind {
        get { return ValueKind.DateTime; }
    }

    public override object ValueObject {
        get { return value; }
        set { this.value = value; }
    }
}

internal sealed class IntPtrValue : ValueBase {
    private IntPtr value;

    public IntPtr GetValue() {
        return value;
    }

    public override ValueKind Kind {
        get { return ValueKind.IntPtr; }
    }

    public override object ValueObject {
        get { return value; }
        // Unboxing needs a boxed IntPtr, such as new IntPtr(7); a plain boxed 7 is refused.
        set { this.value = (IntPtr)value; }
    }
}

internal sealed class NativeValue : ValueBase {
    /// <summary>
    /// Keeps a uint and reports UInt32.
    /// </summary>
    private uint value;

    public uint GetValue() {
        return value;
    }

    public override ValueKind Kind {
        get { return ValueKind.UInt32; }
    }

    public override object ValueObject {
        get { return value; }
        set { this.value = (uint)value; }
    }
}

internal sealed class BoolValue : ValueBase {
    /// <summary>
    /// Keeps a ushort and reports UInt16.
    /// </summary>
    private ushort value;

    public ushort GetValue() {
        return value;
    }

    public override ValueKind Kind {
        get { return ValueKind.UInt16; }
    }

    public override object ValueObject {
        get { return value; }
        set { this.value = (ushort)value; }
    }
}

internal sealed class ByteValue3 : ValueBase {
    /// <summary>
    /// Keeps an sbyte and reports SByte.
    /// </summary>
    private sbyte value;

    public sbyte GetValue() {
        return value;
    }

    public override ValueKind Kind {
        get { return ValueKind.SByte; }
    }

    public override object ValueObject {
        get { return value; }
        set { this.value = (sbyte)value; }
    }
}

internal sealed class UInt64Value : ValueBase {
    private ulong value;

    public ulong GetValue() {
        return value;
    }

    public override ValueKind Kind {
        get { return ValueKind.UInt64; }
    }

    public override object ValueObject {
        get { return value; }
        // Needs a boxed ulong, such as 7UL; a boxed 7 or 7L throws InvalidCastException.
        set { this.value = (ulong)value; }
    }
}

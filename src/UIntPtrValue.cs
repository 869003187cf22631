/*
 * Holds a UIntPtr as a tagged value; Clone copies the pointer and tag. CopyFrom turns other value
 * kinds into a UIntPtr, each numeric kind through its own cast chain. Int16, Single, UInt32,
 * UInt16 and Char are refused with ArgumentOutOfRangeException, and a Convertible value goes
 * through Convert.ToUInt64.
 */
using System;

internal sealed class UIntPtrValue : ValueBase
{
    private UIntPtr value;

    public UIntPtr GetValue()
    {
        return value;
    }

    public void SetValue(UIntPtr newValue)
    {
        value = newValue;
    }

    public override ValueBase Clone()
    {
        UIntPtrValue copy = new UIntPtrValue();
        copy.SetValue(value);
        copy.Tag(Tag());
        return copy;
    }

    public override object ValueObject
    {
        get { return GetValue(); }
        set { SetValue((UIntPtr)value); }
    }

    public override ValueKind Kind
    {
        get { return ValueKind.UIntPtr; }
    }

    public override ValueBase CopyFrom(ValueBase other)
    {
        Tag(other.Tag());
        ValueKind kind = other.Kind;
        switch (kind)
        {
            case ValueKind.UIntPtr:
                SetValue(((UIntPtrValue)other).GetValue());
                break;
            case ValueKind.Byte:
                // Byte widens through uint, so 200 stays 200.
                SetValue((UIntPtr)(uint)((ByteValue2)other).GetValue());
                break;
            case ValueKind.Int32:
                SetValue((UIntPtr)(ulong)((IntValue)other).Value());
                break;
            case ValueKind.Double:
                // Double goes through uint, which drops the fraction: 3.7 becomes 3.
                SetValue((UIntPtr)(uint)((DoubleValue2)other).GetValue());
                break;
            case ValueKind.IntPtr:
                // IntPtr goes through long and then ulong, so in the ulong step -1 becomes
                // ulong.MaxValue.
                SetValue((UIntPtr)(ulong)(long)((IntPtrValue)other).GetValue());
                break;
            case ValueKind.Int64:
                SetValue((UIntPtr)(ulong)((LongVariant)other).GetValue());
                break;
            case ValueKind.UInt64:
                SetValue((UIntPtr)((UInt64Value)other).GetValue());
                break;
            case ValueKind.DateTime:
                SetValue((UIntPtr)((DateTimeValue)other).GetValue());
                break;
            case ValueKind.Boolean:
                SetValue((UIntPtr)(ulong)((BoolValue)other).GetValue());
                break;
            case ValueKind.SByte:
                SetValue((UIntPtr)(ulong)((ByteValue3)other).GetValue());
                break;
            case ValueKind.Int16:
            case ValueKind.Single:
            case ValueKind.UInt32:
            case ValueKind.UInt16:
            case ValueKind.Char:
                throw new ArgumentOutOfRangeException();
            default:
                // Any kind not listed above, other than Convertible, is refused as well.
                if (kind != ValueKind.Convertible)
                {
                    throw new ArgumentOutOfRangeException();
                }
                // Convert.ToUInt64 rounds fractional inputs to the nearest even integer (2.5 gives
                // 2) and throws OverflowException for negatives, unlike the casts above.
                SetValue(new UIntPtr(Convert.ToUInt64(((ConvertibleValue)other).GetValue())));
                break;
        }
        return this;
    }
}

/*
 * Holds one 32-bit integer plus the tag that ValueBase provides, and converts other values into
 * it. ValueObject picks a conversion from the runtime type of the boxed value, while CopyFrom
 * switches on the source's Kind and casts the source to the matching holder class before reading
 * it. Clone and CopyFrom carry the tag along with the number.
 */
using System;

internal sealed class IntValue : ValueBase {
    private int storedValue;

    public int Value() {
        return storedValue;
    }

    public void Value(int value) {
        storedValue = value;
    }

    public override object ValueObject {
        get {
            return Value();
        }
        set {
            // Wider integer types are narrowed by explicit cast, which in an unchecked context
            // keeps the low 32 bits: 4294967297L stores 1 rather than throwing.
            if (value is long) {
                Value((int)(long)value);
                return;
            }

            if (value is ushort) {
                Value((ushort)value);
                return;
            }

            if (value is uint) {
                Value((int)(uint)value);
                return;
            }

            if (value is ulong) {
                Value((int)(ulong)value);
                return;
            }

            // Floating values are truncated toward zero: 2.9 stores 2 and -2.9 stores -2.
            if (value is float) {
                Value((int)(float)value);
                return;
            }

            if (value is double) {
                Value((int)(double)value);
                return;
            }

            // Other types, int itself, short, byte and numeric strings among them, go through
            // Convert.ToInt32, which throws on out-of-range values or non-numeric text.
            Value(Convert.ToInt32(value));
        }
    }

    public override ValueBase Clone() {
        IntValue copy = new IntValue();
        copy.Value(storedValue);
        copy.Tag(Tag());
        return copy;
    }

    public override ValueKind Kind {
        get {
            return ValueKind.Int32;
        }
    }

    public override ValueBase CopyFrom(ValueBase source) {
        // The tag is copied before the switch, so a source of an unhandled kind still leaves its
        // tag here when the exception is thrown.
        Tag(source.Tag());

        switch (source.Kind) {
        case ValueKind.Char:
            Value(Convert.ToByte(((ByteValue)source).GetValue()));
            break;

        case ValueKind.Byte:
            Value(((ByteValue2)source).GetValue());
            break;

        case ValueKind.Int16:
            Value(((ShortValueHolder)source).Value());
            break;

        case ValueKind.Int32:
            Value(((IntValue)source).Value());
            break;

        case ValueKind.Single:
            Value((int)((DoubleValue)source).GetValue());
            break;

        case ValueKind.Double:
            Value((int)((DoubleValue2)source).GetValue());
            break;

        case ValueKind.Int64:
            // Unlike the long branch of ValueObject, Convert.ToInt32 throws OverflowException when
            // the 64-bit value doesn't fit.
            Value(Convert.ToInt32(((LongVariant)source).GetValue()));
            break;

        case ValueKind.Convertible:
            Value(Convert.ToInt32(((ConvertibleValue)source).GetValue()));
            break;

        case ValueKind.DateTime:
            Value(Convert.ToInt32(((DateTimeValue)source).GetValue()));
            break;

        case ValueKind.IntPtr:
            Value((int)((IntPtrValue)source).GetValue());
            break;

        case ValueKind.UIntPtr:
            Value((int)(uint)((UIntPtrValue)source).GetValue());
            break;

        case ValueKind.UInt16:
            Value(((BoolValue)source).GetValue());
            break;

        case ValueKind.SByte:
            Value(((ByteValue3)source).GetValue());
            break;

        case ValueKind.UInt64:
            Value((int)((UInt64Value)source).GetValue());
            break;

        case ValueKind.UInt32:
            Value((int)((NativeValue)source).GetValue());
            break;

        default:
            throw new ArgumentOutOfRangeException();
        }

        return this;
    }
}

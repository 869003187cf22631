/*
 * Wraps one slot of an Array as a value. ValueObject reads and writes the array at the stored
 * index, so accessors over the same array see each other's writes. Copy and Clone share the array
 * reference, not its contents.
 */
using System;

internal sealed class ArrayElementAccessor : ComparableBase
{
    private Array array;
    private long index;

    public Array GetArray()
    {
        return array;
    }

    public void SetArray(Array newArray)
    {
        array = newArray;
    }

    public long GetIndex()
    {
        return index;
    }

    public void SetIndex(long newIndex)
    {
        index = newIndex;
    }

    public override object ValueObject
    {
        get { return array.GetValue(index); }
        set { array.SetValue(value, index); }
    }

    public override ValueKind Kind
    {
        get { return ValueKind.ArrayElement; }
    }

    /// <summary>
    /// Takes the other accessor's array, index and source. Any other kind throws
    /// ArgumentOutOfRangeException, but the tag has already been copied by then.
    /// </summary>
    public override ValueBase CopyFrom(ValueBase other)
    {
        Tag(other.Tag());
        if (other.Kind == ValueKind.ArrayElement)
        {
            ArrayElementAccessor source = (ArrayElementAccessor)other;
            SetArray(source.GetArray());
            SetIndex(source.GetIndex());
            Source(source.Source());
        }
        else
        {
            throw new ArgumentOutOfRangeException();
        }
        return this;
    }

    public override ValueBase Clone()
    {
        ArrayElementAccessor copy = new ArrayElementAccessor();
        copy.SetArray(array);
        copy.SetIndex(index);
        copy.Source(Source());
        copy.Tag(Tag());
        return copy;
    }

    /// <summary>
    /// Equal means the same index in the very same array object; another array with equal contents
    /// doesn't match.
    /// </summary>
    public override bool Equals(ComparableBase other)
    {
        ArrayElementAccessor accessor = (ArrayElementAccessor)other;
        return GetIndex() == accessor.GetIndex() && ReferenceEquals(GetArray(), accessor.GetArray());
    }
}

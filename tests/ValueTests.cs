/*
 * Checks how value holders copy between kinds. Holder builds any holder with a value and the tag
 * "tag", and Sevens gives one holder per kind, each standing for 7. IntValue must accept all of
 * them, UIntPtrValue only some, and StringValue only text. The tag is copied even when the value
 * is refused. Clone and ArrayElementAccessor are checked as well.
 */
using System;
using Xunit;

public class ValueTests
{
    /// <summary>
    /// The value goes in through ValueObject, so its boxed type must match the holder's field:
    /// (char)7 for ByteValue, 7.9f for DoubleValue.
    /// </summary>
    private static ValueBase Holder<T>(object value) where T : ValueBase, new()
    {
        T holder = new T();
        holder.ValueObject = value;
        holder.Tag("tag");
        return holder;
    }

    private static ValueBase[] Sevens()
    {
        // 7.9f and 7.9 check that a copy to a whole number drops the fraction, giving 7 and not 8.
        // ConvertibleValue carries the string "7", and DateTimeValue a boxed int.
        return new[]
        {
            Holder<ByteValue>((char)7), Holder<ByteValue2>((byte)7), Holder<ShortValueHolder>((short)7),
            Holder<IntValue>(7), Holder<DoubleValue>(7.9f), Holder<DoubleValue2>(7.9), Holder<LongVariant>(7L),
            Holder<ConvertibleValue>("7"), Holder<DateTimeValue>(7), Holder<IntPtrValue>(new IntPtr(7)),
            Holder<UIntPtrValue>(new UIntPtr(7)), Holder<BoolValue>((ushort)7), Holder<ByteValue3>((sbyte)7),
            Holder<UInt64Value>(7UL), Holder<NativeValue>(7U)
        };
    }

    [Fact]
    public void IntValueCopiesEveryNumericKindAndRefusesTheRest()
    {
        foreach (ValueBase source in Sevens())
        {
            IntValue target = new IntValue();
            // CopyFrom returns the target itself.
            Assert.Same(target, target.CopyFrom(source));
            Assert.Equal(7, target.Value());
            Assert.Equal("tag", target.Tag());
        }
        // StringValue's kind is the one IntValue refuses.
        Assert.Throws<ArgumentOutOfRangeException>(() => new IntValue().CopyFrom(Holder<StringValue>("7")));
    }

    [Fact]
    public void UIntPtrValueWidensSomeKindsAndRefusesTheNarrowOnes()
    {
        foreach (ValueBase source in Sevens())
        {
            UIntPtrValue target = new UIntPtrValue();
            // These five hold Int16, Single, UInt32, UInt16 and Char, and UIntPtrValue refuses
            // them.
            if (source is ShortValueHolder || source is DoubleValue || source is NativeValue || source is BoolValue || source is ByteValue)
            {
                Assert.Throws<ArgumentOutOfRangeException>(() => target.CopyFrom(source));
                // The tag is copied even though the value was refused.
                Assert.Equal("tag", target.Tag());
                continue;
            }
            if (source is DateTimeValue)
            {
                // DateTimeValue holds the int 7 here, so it is given a UIntPtr before the copy.
                source.ValueObject = new UIntPtr(7);
            }
            target.CopyFrom(source);
            Assert.Equal(new UIntPtr(7), target.GetValue());
        }
        // -1 cannot become unsigned, so this throws OverflowException rather than
        // ArgumentOutOfRangeException.
        Assert.Throws<OverflowException>(() => new UIntPtrValue().CopyFrom(Holder<ConvertibleValue>(-1)));
    }

    [Fact]
    public void StringValueCopiesTextOnlyAndKeepsTheRefusedTag()
    {
        StringValue target = new StringValue();
        target.CopyFrom(Holder<StringValue>("seven"));
        Assert.Equal("seven", target.GetText());
        // A DateTimeValue that holds a string is accepted as text.
        target.CopyFrom(Holder<DateTimeValue>("then"));
        Assert.Equal("then", target.GetText());

        ValueBase number = Holder<IntValue>(7);
        number.Tag("number");
        Assert.Throws<ArgumentOutOfRangeException>(() => target.CopyFrom(number));
        // The refused copy still replaced the tag but kept the old text "then".
        Assert.Equal("number", target.Tag());
        Assert.Equal("then", target.GetText());
    }

    [Fact]
    public void CloneKeepsValueAndTag()
    {
        foreach (ValueBase original in new[] { Holder<IntValue>(3), Holder<StringValue>("three"), Holder<UIntPtrValue>(new UIntPtr(3)) })
        {
            ValueBase copy = original.Clone();
            // The clone is a new object that holds the same value and tag.
            Assert.NotSame(original, copy);
            Assert.Equal(original.ValueObject, copy.ValueObject);
            Assert.Equal("tag", copy.Tag());
        }
    }

    [Fact]
    public void ArrayElementAccessorReachesTheLiveSlotAndComparesByPlace()
    {
        int[] numbers = { 1, 2, 3 };
        ArrayElementAccessor accessor = new ArrayElementAccessor();
        accessor.SetArray(numbers);
        accessor.SetIndex(1);
        accessor.Source("numbers");
        // The accessor reads the array slot itself, so a later write to numbers[1] shows through
        // it, and a write through it reaches the array.
        numbers[1] = 20;
        Assert.Equal(20, accessor.ValueObject);
        accessor.ValueObject = 30;
        Assert.Equal(30, numbers[1]);

        // The copy shares the same array instance and the Source "numbers", so it compares equal
        // to the original.
        ArrayElementAccessor copy = (ArrayElementAccessor)new ArrayElementAccessor().CopyFrom(accessor);
        Assert.Same(numbers, copy.GetArray());
        Assert.Equal("numbers", copy.Source());
        Assert.True(copy.Equals(accessor));

        ArrayElementAccessor sameContents = new ArrayElementAccessor();
        sameContents.SetArray((int[])numbers.Clone());
        sameContents.SetIndex(1);
        // An array with the same contents but a different instance is not equal: the comparison is
        // by array and index, not by values.
        Assert.False(sameContents.Equals(accessor));
        // An IntValue source has another kind, so it is refused.
        Assert.Throws<ArgumentOutOfRangeException>(() => copy.CopyFrom(Holder<IntValue>(1)));
    }
}

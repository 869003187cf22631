/*
 * Holds a string as a tagged value. ValueObject reads and writes the text, Clone copies the text
 * and tag, and CopyFrom accepts a string or DateTime value.
 */
using System;

internal sealed class StringValue : ValueBase
{
    private string text;

    public string GetText()
    {
        return text;
    }

    public void SetText(string newText)
    {
        text = newText;
    }

    public override object ValueObject
    {
        get { return GetText(); }
        set { SetText((string)value); }
    }

    public override ValueKind Kind
    {
        get { return ValueKind.String; }
    }

    /// <summary>
    /// The tag is copied before the kind is checked, so it changes even when the kind is rejected.
    /// </summary>
    public override ValueBase CopyFrom(ValueBase other)
    {
        Tag(other.Tag());
        switch (other.Kind)
        {
            case ValueKind.String:
                SetText(((StringValue)other).GetText());
                break;
            case ValueKind.DateTime:
                SetText((string)((DateTimeValue)other).GetValue());
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }

    public override ValueBase Clone()
    {
        StringValue copy = new StringValue();
        copy.SetText(text);
        copy.Tag(Tag());
        return copy;
    }
}

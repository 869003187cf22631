using System;

/// <summary>
/// A typed value holder with a tag, which converts from the holders of other kinds.
/// </summary>
internal abstract class ValueBase {
    private object tag;

    public object Tag() {
        return tag;
    }

    public void Tag(object value) {
        tag = value;
    }

    public abstract ValueKind Kind { get; }

    public abstract object ValueObject { get; set; }

    /// <summary>
    /// Copies the tag and value of a holder of the same kind; any other kind is rejected.
    /// </summary>
    public virtual ValueBase CopyFrom(ValueBase source) {
        if (source.Kind != Kind) {
            throw new ArgumentOutOfRangeException();
        }
        Tag(source.Tag());
        ValueObject = source.ValueObject;
        return this;
    }

    public virtual ValueBase Clone() {
        return (ValueBase)MemberwiseClone();
    }
}

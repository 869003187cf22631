/// <summary>
/// A value holder that refers to a place, remembers where it came from and compares by that place.
/// </summary>
internal abstract class ComparableBase : ValueBase {
    private object source;

    public object Source() {
        return source;
    }

    public void Source(object value) {
        source = value;
    }

    public abstract bool Equals(ComparableBase other);
}

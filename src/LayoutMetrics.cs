/// <summary>
/// Stores ten integer layout measures in which -1 means not set and any value of 0 or more means
/// set. Every constructor resets all ten to -1 and then fills them in the order width, height,
/// left, top, right, bottom, margin from its integer arguments, so padding, spacing and depth start
/// unset unless a setter assigns them. When a constructor's bool argument is true, a Right or
/// Bottom that is still unset is derived from Left plus Width or Top plus Height. Each constructor
/// and Init overload hands its arguments to the session's Execute with a key string, and the
/// matching steps sit in the method whose Body attribute carries that same key.
/// </summary>
internal sealed class LayoutMetrics {
    /// <summary>
    /// The body carrying the static constructor's key sets this to 10; it is public and writable,
    /// so any caller can change the shared value.
    /// </summary>
    public static int DefaultCount;
    private int width;
    private int height;
    private int left;
    private int top;
    private int right;
    private int bottom;
    private int margin;
    private int padding;
    private int spacing;
    private int depth;

    public LayoutMetrics() {
        Init();
    }

    public LayoutMetrics(int first, int second, int third, int fourth) {
        Init(first, second, third, fourth);
    }

    public LayoutMetrics(int first, int second, int third, int fourth, int fifth) {
        Init(first, second, third, fourth, fifth);
    }

    public LayoutMetrics(int first, int second, int third, int fourth, bool flag, int fifth) {
        Init(first, second, third, flag, fourth, fifth);
    }

    public LayoutMetrics(int first, int second, int third, int fourth, bool flag, int fifth, int sixth) {
        Init(first, second, third, flag, fourth, fifth, sixth);
    }

    public LayoutMetrics(int first, int second, int third, int fourth, bool flag, int fifth, int sixth, int seventh) {
        Init(first, second, third, fourth, flag, fifth, sixth, seventh);
    }

    static LayoutMetrics() {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "HPVR$NK'![", (object[])null);
    }

    public int Width() {
        return width;
    }

    /// <summary>
    /// Setters take any value, so writing a negative number marks that measure unset again.
    /// </summary>
    public void Width(int value) {
        width = value;
    }

    public int Height() {
        return height;
    }

    public void Height(int value) {
        height = value;
    }

    public int Left() {
        return left;
    }

    public void Left(int value) {
        left = value;
    }

    public int Top() {
        return top;
    }

    public void Top(int value) {
        top = value;
    }

    public int Right() {
        return right;
    }

    public void Right(int value) {
        right = value;
    }

    public int Bottom() {
        return bottom;
    }

    public void Bottom(int value) {
        bottom = value;
    }

    public int Margin() {
        return margin;
    }

    public void Margin(int value) {
        margin = value;
    }

    public int Padding() {
        return padding;
    }

    public void Padding(int value) {
        padding = value;
    }

    public int Spacing() {
        return spacing;
    }

    public void Spacing(int value) {
        spacing = value;
    }

    public int Depth() {
        return depth;
    }

    public void Depth(int value) {
        depth = value;
    }

    /// <summary>
    /// Zero counts as set, so a left edge of 0 still allows Right to be derived.
    /// </summary>
    public bool IsWidthSet() {
        return Width() >= 0;
    }

    public bool IsHeightSet() {
        return Height() >= 0;
    }

    public bool IsLeftSet() {
        return Left() >= 0;
    }

    public bool IsTopSet() {
        return Top() >= 0;
    }

    public bool IsRightSet() {
        return Right() >= 0;
    }

    public bool IsBottomSet() {
        return Bottom() >= 0;
    }

    public bool IsMarginSet() {
        return Margin() >= 0;
    }

    public bool IsPaddingSet() {
        return Padding() >= 0;
    }

    public bool IsSpacingSet() {
        return Spacing() >= 0;
    }

    public bool IsDepthSet() {
        return Depth() >= 0;
    }

    private void Recalculate() {
        // Passes this object as the only argument; the derivation itself is in RecalculateBody.
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "5oYcDNK'![", new object[] { this });
    }

    private void Init() {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "W#L\\VNK'![", new object[] { this });
    }

    private void Init(int first, int second, int third, int fourth) {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "4rTB@NK'![", new object[] { this, first, second, third, fourth });
    }

    private void Init(int first, int second, int third, int fourth, int fifth) {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "`taPoNK'![", new object[] { this, first, second, third, fourth, fifth });
    }

    private void Init(int first, int second, int third, bool flag, int fourth, int fifth) {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "G86'tNK'![", new object[] { this, first, second, third, flag, fourth, fifth });
    }

    private void Init(int first, int second, int third, bool flag, int fourth, int fifth, int sixth) {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), "<\"t:PNK'![", new object[] { this, first, second, third, flag, fourth, fifth, sixth });
    }

    private void Init(int first, int second, int third, int fourth, bool flag, int fifth, int sixth, int seventh) {
        ResourceProvider.GetSession().Execute(ResourceProvider.OpenResourceStream(), ">Si?[NK'![", new object[] { this, first, second, third, fourth, flag, fifth, sixth, seventh });
    }

    [Body("HPVR$NK'![")]
    private static void LayoutMetricsBody() {
        DefaultCount = 10;
    }

    /// <summary>
    /// Derives the unset Right and Bottom from the set Left, Width, Top and Height.
    /// </summary>
    [Body("5oYcDNK'![")]
    private void RecalculateBody() {
        if (!IsRightSet() && IsLeftSet() && IsWidthSet()) {
            // For example Left 10 and Width 30 with Right still -1 give Right 40; a Right already
            // 0 or more is left alone even if it disagrees.
            Right(Left() + Width());
        }

        if (!IsBottomSet() && IsTopSet() && IsHeightSet()) {
            Bottom(Top() + Height());
        }
    }

    [Body("W#L\\VNK'![")]
    private void InitBody() {
        // This reset runs first in every constructor, since each InitBody overload calls a shorter
        // one that ends here.
        width = height = left = top = right = bottom = margin = padding = spacing = depth = -1;
    }

    [Body("4rTB@NK'![")]
    private void InitBody(int first, int second, int third, int fourth) {
        // Calling the parameterless body first leaves every measure that this overload doesn't
        // take at -1.
        InitBody();
        width = first;
        height = second;
        left = third;
        top = fourth;
    }

    [Body("`taPoNK'![")]
    private void InitBody(int first, int second, int third, int fourth, int fifth) {
        InitBody(first, second, third, fourth);
        right = fifth;
    }

    [Body("G86'tNK'![")]
    private void InitBody(int first, int second, int third, bool flag, int fourth, int fifth) {
        // Tracing new LayoutMetrics(30, 20, 10, 5, true, -1): width 30, height 20, left 10, top 5,
        // right -1, bottom still -1 from the reset; Recalculate then sets Right to 40 and Bottom
        // to 25.
        InitBody(first, second, third, fourth, fifth);
        if (flag) {
            Recalculate();
        }
    }

    [Body("<\"t:PNK'![")]
    private void InitBody(int first, int second, int third, bool flag, int fourth, int fifth, int sixth) {
        InitBody(first, second, third, fourth, fifth);
        // Bottom is assigned before Recalculate, so a passed bottom of 0 or more is kept and only
        // a -1 is derived.
        bottom = sixth;
        if (flag) {
            Recalculate();
        }
    }

    [Body(">Si?[NK'![")]
    private void InitBody(int first, int second, int third, int fourth, bool flag, int fifth, int sixth, int seventh) {
        InitBody(first, second, third, fourth, fifth);
        bottom = sixth;
        margin = seventh;
        // Recalculate runs last, after margin too, though it only touches Right and Bottom.
        if (flag) {
            Recalculate();
        }
    }
}

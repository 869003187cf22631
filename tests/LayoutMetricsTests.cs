/*
 * Checks LayoutMetrics' constructors. Arguments fill Width, Height, Left and Top, then Right,
 * Bottom and Margin, in that order, and any metric not passed reports unset. When the bool
 * argument is true, an unset Right becomes Left + Width and an unset Bottom becomes Top + Height.
 * A -1 counts as unset.
 */
using Xunit;

public class LayoutMetricsTests
{
    [Fact]
    public void ConstructorsSetMetricsInFieldOrderAndLeaveTheRestUnset()
    {
        Assert.Equal(10, LayoutMetrics.DefaultCount);
        Assert.False(new LayoutMetrics().IsWidthSet());

        LayoutMetrics four = new LayoutMetrics(1, 2, 3, 4);
        Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { four.Width(), four.Height(), four.Left(), four.Top() });
        Assert.False(four.IsRightSet());

        LayoutMetrics five = new LayoutMetrics(1, 2, 3, 4, 5);
        Assert.Equal(5, five.Right());
        Assert.False(five.IsBottomSet());

        // The bool sits between Top and Right, so 5, 6 and 7 go to Right, Bottom and Margin.
        LayoutMetrics seven = new LayoutMetrics(1, 2, 3, 4, false, 5, 6, 7);
        Assert.Equal(new[] { 5, 6, 7 }, new[] { seven.Right(), seven.Bottom(), seven.Margin() });
        Assert.False(seven.IsPaddingSet() || seven.IsSpacingSet() || seven.IsDepthSet());
    }

    [Fact]
    public void FlagDerivesOnlyTheUnsetRightAndBottom()
    {
        // Right is passed as -1, so it is derived as 3 + 10 = 13. Bottom is not passed at all and
        // is derived as 4 + 20 = 24.
        LayoutMetrics derived = new LayoutMetrics(10, 20, 3, 4, true, -1);
        Assert.Equal(13, derived.Right());
        Assert.Equal(24, derived.Bottom());

        // Values that are set win over the flag: 99 and 98 are kept, not 13 and 24.
        LayoutMetrics kept = new LayoutMetrics(10, 20, 3, 4, true, 99, 98);
        Assert.Equal(99, kept.Right());
        Assert.Equal(98, kept.Bottom());

        LayoutMetrics unflagged = new LayoutMetrics(10, 20, 3, 4, false, -1, -1);
        // Without the flag, a -1 is left unset rather than stored.
        Assert.False(unflagged.IsRightSet() || unflagged.IsBottomSet());
    }
}

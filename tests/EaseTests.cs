/*
 * Checks that every curve Ease.FromType returns starts at 0 and ends at 1 to two decimals, that
 * some curves dip below 0 or overshoot 1, and that an unknown type falls back to LINEAR.
 */
using Xunit;

public class EaseTests
{
    [Fact]
    public void CurvesRunFromZeroToOne()
    {
        foreach (Ease.EaseType type in System.Enum.GetValues(typeof(Ease.EaseType)))
        {
            Tweener.Easer ease = Ease.FromType(type);
            Assert.Equal(1f, ease(1f), 2);
            Assert.Equal(0f, ease(0f), 2);
        }
        Assert.Equal(0.866f, Ease.CIRC_OUT(0.5f), 3);
        Assert.True(Ease.BACK_IN(0.5f) < 0f);
        Assert.True(Ease.ELASTIC_OUT(0.1f) > 1f);
    }

    [Fact]
    public void FromTypeFallsBackToLinear()
    {
        // 999 names no EaseType member, so FromType takes its fallback.
        Assert.Same(Ease.LINEAR, Ease.FromType((Ease.EaseType)999));
        Assert.Same(Ease.QUAD_IN, Ease.FromType(Ease.EaseType.QUAD_IN));
    }
}

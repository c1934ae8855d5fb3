/*
 * Checks through xUnit facts that a second `Init` keeps the same callback delegate, and that
 * `Iso286Bohrung` and `Iso286Welle` return 0 with the expected upper and lower deviations in their
 * out parameters for sample sizes. A final fact checks the nonzero codes expected for bad input.
 */
using ISO286LibCSharp;
using Xunit;

public class Iso286LibTests
{
    [Fact]
    public void InitArmiertDenCallbackNurEinmal()
    {
        Iso286Lib.Init();
        // Holds the delegate from the first call so that `Assert.Same` can compare references
        // after the repeated `Init`.
        Iso286Lib.Iso286Callback callback = Iso286Lib._Callback;
        Iso286Lib.Init();

        Assert.True(Iso286Lib.CallbackOk);
        Assert.Same(callback, Iso286Lib._Callback);
    }

    [Fact]
    public void BohrungGibtEsUndEi()
    {
        Assert.Equal(0, Iso286Lib.Iso286Bohrung(12, "D10", out double es, out double ei));
        // Tuple equality compares the doubles exactly, so results must match these literals with
        // no rounding slack.
        Assert.Equal((0.120, 0.050), (es, ei));
        Assert.Equal(0, Iso286Lib.Iso286Bohrung(40, "N7", out es, out ei));
        Assert.Equal((-0.008, -0.033), (es, ei));
    }

    [Fact]
    public void WelleGibtEsUndEi()
    {
        Assert.Equal(0, Iso286Lib.Iso286Welle(50, "g6", out double es, out double ei));
        Assert.Equal((-0.009, -0.025), (es, ei));
        Assert.Equal(0, Iso286Lib.Iso286Welle(25, "k6", out es, out ei));
        Assert.Equal((0.015, 0.002), (es, ei));
    }

    [Fact]
    public void FehlerKommenAlsCodeZurueck()
    {
        // Code 1 is expected for nominal size 600, while code 2 is expected for the rejected class
        // strings below.
        Assert.Equal(1, Iso286Lib.Iso286Bohrung(600, "H7", out _, out _));
        Assert.Equal(2, Iso286Lib.Iso286Welle(50, "X7", out _, out _));
        Assert.Equal(2, Iso286Lib.Iso286Bohrung(50, "J7", out _, out _));
        Assert.Equal(2, Iso286Lib.Iso286Bohrung(50, "H19", out _, out _));
    }
}

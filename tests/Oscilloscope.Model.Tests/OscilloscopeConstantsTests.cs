/*
 * Checks that the motion test step address round-trips through its hex text, differs from a
 * default address, and that text without a subindex is refused.
 */
using lanbenia.pnds.model.data.comm;
using lanbenia.pnds.module.oscilloscope.model;
using Xunit;

public class OscilloscopeConstantsTests
{
    [Fact]
    public void MotionTestStepAddressRoundTripsThroughItsText()
    {
        ODAddress step = OscilloscopeConstants.MotionTestActiveStepODEntry;
        Assert.Equal("0x2500:20", step.ToString());
        Assert.Equal(step, ODAddress.FromString(step.ToString()));
        Assert.NotEqual(step, new ODAddress());
        Assert.Throws<System.FormatException>(() => ODAddress.FromString("2500"));
    }
}

using lanbenia.techbase.numeric;
using Xunit;

public class BinaryConvertorTests
{
    [Fact]
    public void BootloaderHeaderWordsAreBigEndianBothWays()
    {
        byte[] header = { 0x00, 0x08, 0x02, 0x00 };
        Assert.Equal((ushort)8, BinaryConvertor.ToUInt16(header, 0, true));
        Assert.Equal((ushort)0x200, BinaryConvertor.ToUInt16(header, 2, true));
        Assert.Equal((ushort)0x0800, BinaryConvertor.ToUInt16(header, 0, false));
        // ToByteArray writes ChangeEndian(value) through little-endian BitConverter: the bytes read back.
        Assert.Equal(new byte[] { 0x02, 0x00 }, System.BitConverter.GetBytes(BinaryConvertor.ChangeEndian(0x200)));
        Assert.Throws<System.ArgumentOutOfRangeException>(() => BinaryConvertor.ToUInt16(header, 3, true));
    }

    [Fact]
    public void BitMaskReplacesOnlyTheMaskedBits()
    {
        // mask 0xF shifted by 4: bits 4..7 take the value, the rest of the target stays
        Assert.Equal(0xA5Fu, BinaryConvertor.ModifyValueWithBitMask(0xAAFu, 0x5, 0xFu, 4));
        // value bits outside the mask are dropped
        Assert.Equal(0x30u, BinaryConvertor.ModifyValueWithBitMask(0u, 0x13, 0x3u, 4));
        // pre-shifted value and mask (bit container entries) with the default shift
        Assert.Equal(0x1F0u, BinaryConvertor.ModifyValueWithBitMask(0x100u, 0xF0, 0xF0u));
    }

    [Fact]
    public void SingleBitsAreReadSetAndCleared()
    {
        Assert.True(BinaryConvertor.GetBit(0x80000000u, 31));
        Assert.False(BinaryConvertor.GetBit(0x0100u, 0));
        Assert.Equal((ushort)0x0101, BinaryConvertor.SetBit(BinaryConvertor.SetBit(0, 8), 0));
        Assert.Equal((ushort)0x0100, BinaryConvertor.ClearBit(0x0101, 0));
    }

    [Fact]
    public void HexTextIsUpperCasePairsWithoutSeparators()
    {
        Assert.Equal("000AFF", BinaryConvertor.ByteArrayToHexString(new byte[] { 0x00, 0x0A, 0xFF }));
    }
}

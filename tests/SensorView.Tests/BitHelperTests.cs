using System.Collections;
using System.Text;
using SensorView;
using Xunit;

public class BitHelperTests
{
    [Fact]
    public void ConvertsHexChecksumsAndDigests()
    {
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", BitHelper.Md5HexDigest(Encoding.ASCII.GetBytes("abc")));
        Assert.Equal(0xFEE8, BitHelper.CalcCrc16(Encoding.ASCII.GetBytes("123456789")));
        Assert.Equal(new byte[] { 0x0A, 0xFF }, BitHelper.HexToBytes("0aFF"));
        Assert.Equal("0A:FF", BitHelper.BytesToHex(new byte[] { 0x0A, 0xFF }, ":"));
        Assert.False(BitHelper.IsHex("0G"));

        var bytes = new byte[] { 1, 2, 3, 0, 0 };
        BitHelper.Checksum(bytes, 0, 3);
        Assert.Equal(new byte[] { 1, 2, 3, 0xFD, 0xFD }, bytes);

        Assert.Equal(new[] { 2, 4 }, BitHelper.BitmaskToPositions(0xA, 4));
        Assert.Equal(new byte[] { 0x02, 0x01 }, BitHelper.BitArrayToByteArray(new BitArray(new[] { true, false, false, false, false, false, false, false, false, true })));
        Assert.Equal(-1, BitHelper.CompareBitArrays(new BitArray(new[] { true }), new BitArray(new[] { false, false })));
        Assert.Equal(1, BitHelper.CompareBitArrays(new BitArray(new[] { false, true }), new BitArray(new[] { false, false })));
    }
}

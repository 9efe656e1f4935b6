/*
 * Pins the helpers of MyUtil and MY_DataChange: the Modbus CRC, byte-to-text formatting, slicing
 * and hex-digit parsing.
 */
using Xunit;
using static MODBUS_2AI.Tests.ModbusFrameTests;

namespace MODBUS_2AI.Tests
{
    public class MyUtilTests
    {
        [Fact]
        public void BothCrcsGiveTheFrameCheckLowByteFirst()
        {
            byte[] frame = Hex("11 03 00 6B 00 03");
            // The short result holds 0x8776 as a negative number; the byte cast and the shift
            // still give low byte 76 and high byte 87, the order they take in a frame.
            short crc = MyUtil.get485Msg_CRC(frame, (short)frame.Length);
            Assert.Equal(0x8776, MY_DataChange.CRCCalc(frame, frame.Length));
            Assert.Equal(Hex("76 87"), new[] { (byte)crc, (byte)(crc >> 8) });
            // Over zero bytes the helpers differ: MyUtil gives 0 while MY_DataChange returns the
            // starting value FFFF.
            Assert.Equal(0, MyUtil.get485Msg_CRC(frame, 0));
            Assert.Equal(0xFFFF, MY_DataChange.CRCCalc(frame, 0));
        }

        [Fact]
        public void BytesBecomeHexAndDecimalText()
        {
            byte[] msg = Hex("1A 05 FF");
            Assert.Equal("1A 05 ", MyUtil.byteArray_HexStr(msg, 2));
            Assert.Equal("1A 05 FF ", MY_DataChange.byteArray_HexStr(msg, 3));
            Assert.Equal("1A05FF", MY_DataChange.byteArray_HexStrM0(msg, 3));
            Assert.Equal("26,5,255,", MY_DataChange.byteArray_String(msg, 3));
            // Start 1 and end 3 give bytes 1 and 2, so the end index is excluded.
            Assert.Equal(Hex("05 FF"), MyUtil.getByteArr(msg, 1, 3));
        }

        [Fact]
        public void HexTextBecomesBytes()
        {
            Assert.Equal(0x3F, MY_DataChange.HexToByte("3f"));
            Assert.Equal(0xA0, MY_DataChange.HexToByte("A0"));
            Assert.Equal(0x0B, MY_DataChange.HexToByte("xB"));
            // A non-hex character is tried in each place: x then B gives 0B, but B then x gives 0.
            Assert.Equal(0, MY_DataChange.HexToByte("Bx"));
            Assert.Equal(7, MY_DataChange.AsciiToBCD_Low((byte)'7'));
            Assert.Equal(12, MY_DataChange.AsciiToBCD_Low((byte)'c'));
            Assert.Equal(0, MY_DataChange.AsciiToBCD_Low((byte)'g'));
        }
    }
}

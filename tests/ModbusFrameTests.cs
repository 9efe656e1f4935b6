/*
 * Checks VelnefenModbusLib against fixed frames: the make methods must return exact RTU and TCP
 * request bytes, and the decode methods must either return a result code or raise
 * mMDRTU_EventCallback or mMDTCP_EventCallback with the reply's function and data. RtuEvents and
 * TcpEvents attach a collector to the library they are given and push each hex frame through the
 * two-argument decode, so the list holds the events those frames raised, in order. Hex is shared
 * with the other test classes through a static import.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace MODBUS_2AI.Tests
{
    // Expected frames are the request and reply examples of the Modbus specification (device 0x11).
    public class ModbusFrameTests
    {
        /// <summary>
        /// Spaces are stripped first because Convert.FromHexString accepts only an even run of hex
        /// digits and throws on anything else.
        /// </summary>
        internal static byte[] Hex(string text) => Convert.FromHexString(text.Replace(" ", ""));

        private static List<(byte cmd, byte[] msg, int len)> RtuEvents(VelnefenModbusLib lib, params string[] frames)
        {
            var events = new List<(byte, byte[], int)>();
            // The handler stays attached after return; every test passes a new library, so no
            // earlier collector sees these frames.
            lib.mMDRTU_EventCallback += (cmd, msg, len) => events.Add((cmd, msg, len));
            foreach (string frame in frames)
            {
                byte[] buf = Hex(frame);
                lib.decodeModbusRtuMsg(buf, buf.Length);
            }
            return events;
        }

        private static List<(byte cmd, byte[] msg, int len)> TcpEvents(VelnefenModbusLib lib, params string[] frames)
        {
            var events = new List<(byte, byte[], int)>();
            lib.mMDTCP_EventCallback += (cmd, msg, len) => events.Add((cmd, msg, len));
            foreach (string frame in frames)
            {
                byte[] buf = Hex(frame);
                lib.decodeModbusTcpMsg(buf, buf.Length);
            }
            return events;
        }

        [Fact]
        public void RtuReadRequestCarriesAddressFunctionRangeAndCrc()
        {
            // Address 1, function 3, start 0 and count 10 as big-endian pairs, then the CRC low
            // byte first (C5 CD).
            Assert.Equal(Hex("01 03 00 00 00 0A C5 CD"), new VelnefenModbusLib(1, 0).makeModbusRtu_Packaget(3, 0, 10, null, 0));
        }

        [Fact]
        public void RtuWriteWrappersBuildTheSpecificationFrames()
        {
            var lib = new VelnefenModbusLib(0x11, 0);
            Assert.Equal(Hex("11 05 00 AC FF 00 4E 8B"), lib.makeModbusRtu_05_Packaget(0xAC, true));
            // Only the first six bytes are compared, so the CRC of the OFF frame goes unchecked;
            // false must give 00 00 where true gives FF 00.
            Assert.Equal(Hex("11 05 00 AC 00 00"), lib.makeModbusRtu_05_Packaget(0xAC, false)[..6]);
            Assert.Equal(Hex("11 06 00 01 00 03 9A 9B"), lib.makeModbusRtu_06_Packaget(1, 3));
            // For 0F the byte count 02 follows the coil count, then the packed coil bytes CD 01
            // are copied as given.
            Assert.Equal(Hex("11 0F 00 13 00 0A 02 CD 01 BF 0B"), lib.makeModbusRtu_0F_Packaget(0x13, 10, Hex("CD 01")));
            Assert.Equal(Hex("11 10 00 01 00 02 04 00 0A 01 02 C6 F0"), lib.makeModbusRtu_16_Packaget(1, 2, Hex("00 0A 01 02")));
        }

        [Fact]
        public void RtuBroadcastGoesToAddress245WithFunction40()
        {
            // The function argument 3 does not appear: the frame goes to address F5 (245) with
            // function 28 (40), not to the address the library was built with.
            Assert.Equal(Hex("F5 28 00 00 00 02 F5 79"), new VelnefenModbusLib(1, 0).makeModbusRtu_245(3, 0, 2, null, 0));
        }

        [Fact]
        public void TcpFramesHaveTheHeaderUnitIdAndNoCrc()
        {
            var lib = new VelnefenModbusLib(0x11, 0x0102);
            // The constructor's second argument becomes the transaction id 01 02, the protocol id
            // is 00 00, and the length counts unit id plus PDU: 11 03 00 6B 00 03 is six bytes, so
            // 00 06.
            Assert.Equal(Hex("01 02 00 00 00 06 11 03 00 6B 00 03"), lib.makeModbusTcp_Packaget(3, 0x6B, 3, null, 0));
            Assert.Equal(Hex("01 02 00 00 00 06 11 05 00 AC FF 00"), lib.makeModbusTcp_05_Packaget(0xAC, true));
            Assert.Equal(Hex("01 02 00 00 00 06 11 06 00 01 00 03"), lib.makeModbusTcp_06_Packaget(1, 3));
            Assert.Equal(Hex("01 02 00 00 00 09 11 0F 00 13 00 0A 02 CD 01"), lib.makeModbusTcp_0F_Packaget(0x13, 10, Hex("CD 01")));
            // Here unit id, function, start, count, byte count and four data bytes make 11 bytes,
            // written 00 0B; no TCP frame gets a CRC.
            Assert.Equal(Hex("01 02 00 00 00 0B 11 10 00 01 00 02 04 00 0A 01 02"), lib.makeModbusTcp_16_Packaget(1, 2, Hex("00 0A 01 02")));
        }

        [Fact]
        public void RtuReplyCheckReturnsItsResultCodes()
        {
            var lib = new VelnefenModbusLib(0x11, 0);
            // The three-argument overload with a leading 0 returns a code instead of raising an
            // event: 0 for a good reply, 1 for another address or a too-short frame, 2 for an
            // exception reply (83), 3 for a bad CRC, 4 for the unknown function 07.
            int Check(string frame) { byte[] buf = Hex(frame); return lib.decodeModbusRtuMsg(0, buf, buf.Length); }
            Assert.Equal(0, Check("11 03 06 02 2B 00 00 00 64 C8 BA"));
            Assert.Equal(0, Check("11 41 00 11 95"));
            Assert.Equal(1, Check("12 03 06 02 2B 00 00 00 64 C8 BA"));
            Assert.Equal(1, Check("11 03 00"));
            Assert.Equal(2, Check("11 83 02 C1 34"));
            Assert.Equal(3, Check("11 03 06 02 2B 00 00 00 64 C8 BB"));
            Assert.Equal(4, Check("11 07 6D E2 18"));
        }

        [Fact]
        public void RtuReadRepliesRaiseTheirData()
        {
            var events = RtuEvents(new VelnefenModbusLib(0x11, 0),
                "11 01 05 CD 6B B2 0E 1B 45 E6", "11 03 06 02 2B 00 00 00 64 C8 BA");
            Assert.Equal(2, events.Count);
            Assert.Equal(1, events[0].cmd);
            Assert.Equal(40, events[0].len);
            // 0xCD is 1100 1101: coils are unpacked lowest bit first
            Assert.Equal(new byte[] { 1, 0, 1, 1, 0, 0, 1, 1 }, events[0].msg[..8]);
            // Five data bytes give 40 entries, one per coil; the last byte 1B, 0001 1011, unpacks
            // to 1,1,0,1,1,0,0,0.
            Assert.Equal(new byte[] { 1, 1, 0, 1, 1, 0, 0, 0 }, events[0].msg[32..]);
            Assert.Equal((byte)3, events[1].cmd);
            // For register reads the byte count 06 and the CRC are dropped and the six data bytes
            // pass through unchanged.
            Assert.Equal(Hex("02 2B 00 00 00 64"), events[1].msg);
            Assert.Equal(6, events[1].len);
        }

        [Fact]
        public void RtuWriteAcksExceptionsAndBroadcastRaiseEvents()
        {
            var events = RtuEvents(new VelnefenModbusLib(0x11, 0),
                "11 05 00 AC FF 00 4E 8B", "11 06 00 01 00 03 9A 9B", "11 10 00 01 00 02 12 98",
                "11 83 02 C1 34", "F5 28 04 00 01 00 02 99 E6");
            // Each reply raises one event whose cmd is its function byte, including 83 for the
            // exception and 40 for the frame from address 245.
            Assert.Equal(new byte[] { 5, 6, 16, 0x83, 40 }, events.ConvertAll(e => e.cmd));
            // Write acknowledgements carry no data, so msg is null.
            Assert.Null(events[0].msg);
            Assert.Equal(3, events[3].len);
            // The broadcast reply loses its byte count 04 and CRC, leaving the four data bytes.
            Assert.Equal(Hex("00 01 00 02"), events[4].msg);
        }

        [Fact]
        public void RtuRepliesWithBadCrcOrForAnotherDeviceRaiseNothing()
        {
            var events = RtuEvents(new VelnefenModbusLib(0x11, 0),
                "11 03 06 02 2B 00 00 00 64 C8 BB", "12 06 00 01 00 03 9A 9B");
            // The first frame differs from a good one only in its last CRC byte; the second comes
            // from address 12, not 11.
            Assert.Empty(events);
        }

        [Fact]
        public void TcpReplyCheckReturnsItsResultCodes()
        {
            var lib = new VelnefenModbusLib(0x11, 0x0102);
            int Check(string frame) { byte[] buf = Hex(frame); return lib.decodeModbusTcpMsg(0, buf, buf.Length); }
            Assert.Equal(0, Check("01 02 00 00 00 09 11 03 06 02 2B 00 00 00 64"));
            Assert.Equal(1, Check("01 02 00 00 00 09 12 03 06 02 2B 00 00 00 64"));
            Assert.Equal(2, Check("01 02 00 00 00 03 11 83 02"));
            // No CRC case is tested because TCP frames carry none; the other codes match the RTU
            // ones.
            Assert.Equal(4, Check("01 02 00 00 00 03 11 07 6D"));
        }

        [Fact]
        public void TcpRepliesRaiseEventsWhenTheLengthFieldFits()
        {
            var events = TcpEvents(new VelnefenModbusLib(0x11, 0x0102),
                "01 02 00 00 00 04 11 02 01 05", "01 02 00 00 00 09 11 03 06 02 2B 00 00 00 64",
                "01 02 00 00 00 06 11 06 00 01 00 03", "01 02 00 00 00 0A 11 03 06 02 2B 00 00 00 64",
                "01 02 00 00 00 09 12 03 06 02 2B 00 00 00 64", "01 02 00 00 00 05 11 28 02 00 64");
            // Six frames give four events: the one whose length field says 0A over nine following
            // bytes, and the one from unit 12, raise nothing.
            Assert.Equal(4, events.Count);
            Assert.Equal((byte)2, events[0].cmd);
            // The single data byte 05 unpacks lowest bit first to 1,0,1 and then zeros, eight
            // entries.
            Assert.Equal(new byte[] { 1, 0, 1, 0, 0, 0, 0, 0 }, events[0].msg);
            Assert.Equal((byte)3, events[1].cmd);
            Assert.Equal(Hex("02 2B 00 00 00 64"), events[1].msg);
            // A write acknowledgement over TCP gives a null msg and length 0.
            Assert.Equal((6, (byte[])null, 0), (events[2].cmd, events[2].msg, events[2].len));
            Assert.Equal((byte)40, events[3].cmd);
        }
    }
}

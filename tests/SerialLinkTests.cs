/*
 * Drives myComLibAPI over a real serial link: the fixture builds the socat pair in a temporary
 * directory, opens the B end and creates a myComLibAPI for the A end without opening it, and
 * Dispose closes both ends, stops socat and removes the directory. Tests check that sent bytes
 * arrive in order, that received bytes are grouped into one ComRxMsg_EventCallback per
 * silence-delimited reply, and how open, close and send report failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using Xunit;
using static MODBUS_2AI.Tests.ModbusFrameTests;

namespace MODBUS_2AI.Tests
{
    // Each test gets its own linked pseudo-terminal pair from socat: myComLibAPI opens one end, and a
    // plain SerialPort on the other end stands where the device would be.
    public class SerialLinkTests : IDisposable
    {
        private readonly string mDir = Directory.CreateTempSubdirectory("modbus").FullName;
        private readonly Process mSocat;
        private readonly SerialPort mOtherEnd;
        private readonly myComLibAPI mCom;

        public SerialLinkTests()
        {
            mSocat = Process.Start("socat", $"pty,raw,echo=0,link={mDir}/A pty,raw,echo=0,link={mDir}/B");
            // socat creates the link files on its own schedule; this waits up to 100 × 20 ms, two
            // seconds, and goes on even if they never appear, so the Open below then throws.
            for (int i = 0; i < 100 && !(File.Exists(mDir + "/A") && File.Exists(mDir + "/B")); i++)
                Thread.Sleep(20);
            // The 2000 ms ReadTimeout makes ReadAtOtherEnd throw TimeoutException instead of
            // hanging when bytes never come.
            mOtherEnd = new SerialPort(mDir + "/B", 9600) { ReadTimeout = 2000 };
            mOtherEnd.Open();
            mCom = new myComLibAPI(Device("None", "1"));
        }

        public void Dispose()
        {
            // Both port ends are closed before socat is killed, and the directory is deleted only
            // after socat has exited.
            mCom.myComLibAPI_CloseCom();
            mOtherEnd.Close();
            mSocat.Kill();
            mSocat.WaitForExit();
            Directory.Delete(mDir, true);
        }

        private ComDeviceEnty Device(string parity, string stopBits) =>
            new ComDeviceEnty("Meter", mDir + "/A", 9600, 8, parity, stopBits);

        private byte[] ReadAtOtherEnd(int count)
        {
            byte[] buf = new byte[count];
            // SerialPort.Read may return fewer bytes than asked, so this loops until count bytes
            // are in.
            for (int got = 0; got < count; )
                got += mOtherEnd.Read(buf, got, count - got);
            return buf;
        }

        [Fact]
        public void SentFrameArrivesWholeAtTheOtherEnd()
        {
            byte[] frame = new VelnefenModbusLib(1, 0).makeModbusRtu_Packaget(3, 0, 10, null, 0);
            Assert.True(mCom.myComLipAPI_OpenCom());
            Assert.True(mCom.myComLibAPI_ComSendByte(frame, 0));
            Assert.Equal(frame, ReadAtOtherEnd(frame.Length));
            // A second argument of 0 sent the whole eight-byte frame, while 3 sends only its first
            // three bytes 01 03 00, which arrive ahead of the ASCII bytes of AT\r\n.
            Assert.True(mCom.myComLibAPI_ComSendByte(frame, 3));
            Assert.True(mCom.myComLibAPI_ComSendStr("AT\r\n"));
            Assert.Equal(Hex("01 03 00 41 54 0D 0A"), ReadAtOtherEnd(7));
        }

        [Fact]
        public void ReplyInTwoPiecesComesBackAsOneEvent()
        {
            var events = new List<(string deviceType, byte[] msg)>();
            var received = new ManualResetEventSlim();
            mCom.ComRxMsg_EventCallback += (deviceType, msg) => { events.Add((deviceType, msg)); received.Set(); };
            mCom.setComRxEndTimeThr(9600);
            Assert.True(mCom.myComLipAPI_OpenCom());

            byte[] reply = Hex("11 03 06 02 2B 00 00 00 64 C8 BA");
            // 15 ms apart: inside the 40 ms silence limit set for 9600 baud
            mOtherEnd.Write(reply, 0, 4);
            Thread.Sleep(15);
            mOtherEnd.Write(reply, 4, reply.Length - 4);
            Assert.True(received.Wait(2000));
            // The pause lets any second event arrive before Single checks that the two pieces made
            // one.
            Thread.Sleep(200);
            Assert.Single(events);
            Assert.Equal("Meter", events[0].deviceType);
            Assert.Equal(reply, events[0].msg);
        }

        [Fact]
        public void ReplyArrivingWhileTheHandlerRunsIsStillDelivered()
        {
            var events = new List<byte[]>();
            var first = new ManualResetEventSlim();
            var second = new ManualResetEventSlim();
            var sentAgain = new ManualResetEventSlim();
            mCom.ComRxMsg_EventCallback += (deviceType, msg) =>
            {
                events.Add(msg);
                // The first call blocks the receive handler until the second reply has been
                // written, so the test covers data arriving while a handler runs.
                if (events.Count == 1) { first.Set(); sentAgain.Wait(2000); } else second.Set();
            };
            mCom.setComRxEndTimeThr(1200);
            Assert.True(mCom.myComLipAPI_OpenCom());

            byte[] reply = Hex("11 03 06 02 2B 00 00 00 64 C8 BA");
            mOtherEnd.Write(reply, 0, reply.Length);
            Assert.True(first.Wait(2000));
            mOtherEnd.Write(reply, 0, reply.Length);
            // the first handler returns while the second reply's 100 ms silence limit is still running
            Thread.Sleep(40);
            sentAgain.Set();
            Assert.True(second.Wait(2000));
            Assert.Equal(reply, events[1]);
        }

        [Fact]
        public void OpenFailsOnBadSettingsOrAMissingPort()
        {
            // Parity is matched by exact case, so none fails where None works; stop bits 3 also
            // fails, and each returns false rather than throwing.
            Assert.False(new myComLibAPI(Device("none", "1")).myComLipAPI_OpenCom());
            Assert.False(new myComLibAPI(Device("None", "3")).myComLipAPI_OpenCom());
            var missing = new myComLibAPI(new ComDeviceEnty("Meter", mDir + "/missing", 9600, 8, "None", "1"));
            Assert.False(missing.myComLipAPI_OpenCom());
        }

        [Fact]
        public void CloseClosesThePortAndSendingThenFails()
        {
            Assert.True(mCom.myComLipAPI_OpenCom());
            Assert.True(mCom.myComLipAPI_ChkComState());
            Assert.True(mCom.myComLibAPI_CloseCom());
            // After close, the state reads false and both send methods return false rather than
            // throwing.
            Assert.False(mCom.myComLipAPI_ChkComState());
            Assert.False(mCom.myComLibAPI_ComSendByte(Hex("01 02"), 0));
            Assert.False(mCom.myComLibAPI_ComSendStr("AT"));
        }
    }
}

/*
 * Builds Modbus request frames for one slave address in two forms: RTU (address, PDU, CRC low byte
 * then high) and TCP (seven-byte MBAP header, then the PDU, with no CRC). The typed helpers for
 * functions 0x05, 0x06, 0x0F and 0x10 pack their arguments and delegate to the generic RTU or TCP
 * builder. That builder lays fields out by function code in a 300-byte scratch buffer and returns
 * a trimmed copy. The int-returning decoders only return a status code; the void decoders validate
 * a reply, unpack its data and report through mMDRTU_EventCallback or mMDTCP_EventCallback.
 */
using System;

namespace MODBUS_2AI
{
    public class VelnefenModbusLib
    {
        /// <summary>
        /// Written by makeModbusRtu_245 in place of deviceAddr; the void RTU decoder also accepts
        /// replies carrying it, but only with function 40.
        /// </summary>
        private const byte C_BRODCAST_ADDR = 245;
        private byte deviceAddr;
        /// <summary>
        /// Written high byte first into bytes 0 and 1 of each TCP frame as the transaction id; no
        /// shown method changes it after construction.
        /// </summary>
        private ushort packageNum;

        /// <summary>
        /// Receives the function code, the decoded data and its length for each accepted TCP reply;
        /// write acknowledgements pass null and 0.
        /// </summary>
        public delegate void MDTCP_EventHandler(byte cmd, byte[] msg, int len);
        public event MDTCP_EventHandler mMDTCP_EventCallback;

        /// <summary>
        /// Same shape for RTU replies; an exception reply passes the function byte, null and a
        /// length of 3.
        /// </summary>
        public delegate void MDRTU_EventHandler(byte cmd, byte[] msg, int len);
        public event MDRTU_EventHandler mMDRTU_EventCallback;

        public VelnefenModbusLib(byte tempAddr, ushort tempNum)
        {
            deviceAddr = tempAddr;
            packageNum = tempNum;
        }

        /* broadcast */
        public byte[] makeModbusRtu_245(int cmdTe, int addrTe, int lenTe, byte[] msgBuf, int msgLen)
        {
            // Produces an 8-byte frame: address 245, function 40, start address and quantity each
            // high byte first, then the CRC.
            int chksum;
            byte[] buf = new byte[300];
            byte[] sendBuf;
            ushort pos = 0;

            buf[pos++] = C_BRODCAST_ADDR;

            // Any other function code is replaced by 40, so this builder only emits function 40.
            if (cmdTe != 40)
                cmdTe = 40;

            buf[pos++] = (byte)(cmdTe & 0xFF);

            buf[pos++] = (byte)((addrTe >> 8) & 0xFF);
            buf[pos++] = (byte)(addrTe & 0xFF);

            buf[pos++] = (byte)((lenTe >> 8) & 0xFF);
            buf[pos++] = (byte)(lenTe & 0xFF);

            // The CRC covers the six bytes already written and is appended low byte first, the
            // order the RTU decoders use when comparing.
            chksum = MY_DataChange.CRCCalc(buf, pos);
            buf[pos++] = (byte)(chksum & 0xFF);
            buf[pos++] = (byte)((chksum >> 8) & 0xFF);

            // Only the pos bytes actually written are returned, not the whole scratch buffer.
            sendBuf = new byte[pos];
            Array.Copy(buf, sendBuf, pos);
            return sendBuf;
        }

        /* command */
        public byte[] makeModbusRtu_Packaget(int cmdTe, int addrTe, int lenTe, byte[] msgBuf, int msgLen)
        {
            // The frame starts with deviceAddr and ends with the CRC; the function code picks the
            // middle layout. A code outside every case list leaves only the address byte before
            // the CRC. All bytes must fit in the 300-byte buffer or indexing throws.
            int chksum;
            byte[] buf = new byte[300];
            byte[] sendBuf;
            ushort pos = 0;

            buf[pos++] = deviceAddr;

            // Read-type codes carry start address and quantity; reading 10 registers at 0x0000
            // with code 3 gives addr, 03, 00 00, 00 0A, CRC low, CRC high.
            switch (cmdTe)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 40:
                case 66:
                    /* add cmdTe */
                    buf[pos++] = (byte)(cmdTe & 0xFF);

                    /* add addrTe */
                    buf[pos++] = (byte)((addrTe >> 8) & 0xFF);
                    buf[pos++] = (byte)(addrTe & 0xFF);

                    /* add lenTe */
                    buf[pos++] = (byte)((lenTe >> 8) & 0xFF);
                    buf[pos++] = (byte)(lenTe & 0xFF);
                    break;

                case 5:
                case 6:
                case 41:
                case 43:
                case 65:
                    /* create Bit-wise frames */
                    /* add cmdTe */
                    buf[pos++] = (byte)(cmdTe & 0xFF);

                    buf[pos++] = (byte)((addrTe >> 8) & 0xFF);
                    buf[pos++] = (byte)(addrTe & 0xFF);

                    // Two value bytes are copied from msgBuf only when msgLen is 1; any other
                    // msgLen yields a frame with no value field. The 05 and 06 helpers always pass
                    // 1.
                    if (msgLen == 1)
                    {
                        buf[pos++] = msgBuf[0];
                        buf[pos++] = msgBuf[1];
                    }
                    break;

                // For 15 and 67 msgLen is a byte count: it becomes the count byte after the
                // quantity field and that many msgBuf bytes follow. Only its low 8 bits fit in the
                // count byte.
                case 15:
                case 67:
                    /* create Bit-wise frames */
                    buf[pos++] = (byte)(cmdTe & 0xFF);

                    buf[pos++] = (byte)((addrTe >> 8) & 0xFF);
                    buf[pos++] = (byte)(addrTe & 0xFF);

                    buf[pos++] = (byte)((lenTe >> 8) & 0xFF);
                    buf[pos++] = (byte)(lenTe & 0xFF);

                    buf[pos++] = (byte)(msgLen & 0xFF);

                    for (int i = 0; i < msgLen; i++)
                    {
                        buf[pos++] = msgBuf[i];
                    }
                    break;

                // For 16 and 42 msgLen counts registers, so the count byte and the number of
                // copied bytes are msgLen * 2; writing 3 registers needs 6 msgBuf bytes and gives
                // a 15-byte frame with CRC.
                case 16:
                case 42:
                    /* create Bit-wise frames */
                    buf[pos++] = (byte)(cmdTe & 0xFF);

                    buf[pos++] = (byte)((addrTe >> 8) & 0xFF);
                    buf[pos++] = (byte)(addrTe & 0xFF);

                    buf[pos++] = (byte)((lenTe >> 8) & 0xFF);
                    buf[pos++] = (byte)(lenTe & 0xFF);

                    buf[pos++] = (byte)((msgLen << 1) & 0xFF);

                    for (int i = 0; i < (msgLen << 1); i++)
                    {
                        buf[pos++] = msgBuf[i];
                    }
                    break;
            }
            // The CRC covers everything written so far, whichever layout was chosen.
            chksum = MY_DataChange.CRCCalc(buf, pos);

            buf[pos++] = (byte)(chksum & 0xFF);
            buf[pos++] = (byte)((chksum >> 8) & 0xFF);

            sendBuf = new byte[pos];
            Array.Copy(buf, sendBuf, pos);
            return sendBuf;
        }

        /* 0x05 force coil */
        public byte[] makeModbusRtu_05_Packaget(int addrTe, bool onoff)
        {
            // Encodes the coil state as FF 00 for on and 00 00 for off, then passes msgLen 1 so
            // the generic builder copies both bytes into an 8-byte frame.
            byte[] sendBuf;
            byte[] tempBuf = new byte[2];

            if (onoff == true)
            {
                tempBuf[0] = 0xff;
                tempBuf[1] = 0x00;
            }
            else
            {
                tempBuf[0] = 0x00;
                tempBuf[1] = 0x00;
            }

            sendBuf = makeModbusRtu_Packaget(0x05, addrTe, 1, tempBuf, 1);
            return sendBuf;
        }

        /* 0x06 preset single register */
        public byte[] makeModbusRtu_06_Packaget(int addrTe, short valueRe)
        {
            // The signed value is split high byte first, so -1 becomes FF FF; address 0x0010 with
            // value 0x1234 gives addr, 06, 00 10, 12 34, CRC low, CRC high.
            byte[] msgBuf = new byte[2];
            byte[] sendBuf;

            msgBuf[0] = (byte)((valueRe >> 8) & 0xFF);
            msgBuf[1] = (byte)(valueRe & 0xFF);
            sendBuf = makeModbusRtu_Packaget(0x06, addrTe, 1, msgBuf, 1);
            return sendBuf;
        }

        /* 0x0F force multiple coils */
        public byte[] makeModbusRtu_0F_Packaget(int addrTe, int len, byte[] msgBuf)
        {
            // len is the coil quantity written into the frame, while msgBuf holds the coil bits
            // already packed and its whole length is sent as the byte count.
            byte[] sendBuf;
            sendBuf = makeModbusRtu_Packaget(0x0F, addrTe, len, msgBuf, msgBuf.Length);
            return sendBuf;
        }

        /* 0x10 preset multiple registers */
        public byte[] makeModbusRtu_16_Packaget(int addrTe, int len, byte[] msgBuf)
        {
            // len serves as both register quantity and msgLen, so msgBuf must hold at least 2 *
            // len bytes; bytes beyond that are not sent.
            byte[] sendBuf;
            sendBuf = makeModbusRtu_Packaget(0x10, addrTe, len, msgBuf, len);
            return sendBuf;
        }

        /// <summary>
        /// Writes the PDU from index 7, leaving bytes 0 to 6 for the MBAP header, and counts only
        /// PDU bytes in pos; the header is filled after the switch once pos is known. Codes match
        /// the RTU builder except that 65, 66 and 67 are absent and 51 joins the multiple-register
        /// layout.
        /// </summary>
        public byte[] makeModbusTcp_Packaget(int cmdTe, int addrTe, int lenTe, byte[] msgBuf, int msgLen)
        {
            int pos = 0;
            byte[] buf = new byte[300];
            byte[] sendBuf;

            switch (cmdTe)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 40:
                    /* create Bit-wise frames */
                    /* add cmdTe */
                    buf[(pos++) + 7] = (byte)(cmdTe & 0xFF);

                    /* add addrTe */
                    buf[(pos++) + 7] = (byte)((addrTe >> 8) & 0xFF);
                    buf[(pos++) + 7] = (byte)(addrTe & 0xFF);

                    /* add lenTe */
                    buf[(pos++) + 7] = (byte)((lenTe >> 8) & 0xFF);
                    buf[(pos++) + 7] = (byte)(lenTe & 0xFF);
                    break;

                case 5:
                case 6:
                case 41:
                case 43:
                    /* create Bit-wise frames */

                    /* add cmdTe */
                    buf[(pos++) + 7] = (byte)(cmdTe & 0xFF);

                    /* add addrTe */
                    buf[(pos++) + 7] = (byte)((addrTe >> 8) & 0xFF);
                    buf[(pos++) + 7] = (byte)(addrTe & 0xFF);

                    // As in the RTU form, the two value bytes are added only when msgLen is 1.
                    if (msgLen == 1)
                    {
                        buf[(pos++) + 7] = msgBuf[0];
                        buf[(pos++) + 7] = msgBuf[1];
                    }
                    break;

                case 15:

                    /* create Bit-wise frames */
                    /* add cmdTe */
                    buf[(pos++) + 7] = (byte)(cmdTe & 0xFF);

                    /* add addrTe */
                    buf[(pos++) + 7] = (byte)((addrTe >> 8) & 0xFF);
                    buf[(pos++) + 7] = (byte)(addrTe & 0xFF);

                    buf[(pos++) + 7] = (byte)((lenTe >> 8) & 0xFF);
                    buf[(pos++) + 7] = (byte)(lenTe & 0xFF);

                    buf[(pos++) + 7] = (byte)(msgLen & 0xFF);

                    for (int i = 0; i < msgLen; i++)
                    {
                        buf[(pos++) + 7] = msgBuf[i];
                    }
                    break;

                case 16:
                case 42:
                case 51:

                    /* create Bit-wise frames */
                    /* add cmdTe */
                    buf[(pos++) + 7] = (byte)(cmdTe & 0xFF);

                    /* add addrTe */
                    buf[(pos++) + 7] = (byte)((addrTe >> 8) & 0xFF);
                    buf[(pos++) + 7] = (byte)(addrTe & 0xFF);

                    buf[(pos++) + 7] = (byte)((lenTe >> 8) & 0xFF);
                    buf[(pos++) + 7] = (byte)(lenTe & 0xFF);

                    // msgLen is a register count here too, so the byte count and the number of
                    // copied bytes are both msgLen * 2.
                    buf[(pos++) + 7] = (byte)((msgLen << 1) & 0xFF);

                    for (int i = 0; i < (msgLen << 1); i++)
                    {
                        buf[(pos++) + 7] = msgBuf[i];
                    }
                    break;
            }

            //加上：transaction number，  protocol number（两个字节为0）
            buf[0] = (byte)((packageNum >> 8) & 0xFF);
            buf[1] = (byte)(packageNum & 0xFF);
            buf[2] = 0;
            buf[3] = 0;
            //加上buf[6]设备地址，长度为后面的数据的长度buf[4],buf[5]。
            buf[4] = (byte)(((pos + 1) >> 8) & 0xFF);
            buf[5] = (byte)((pos + 1) & 0xFF);  //末尾不需要做CRC编码，TCP协议里面封装了 
            buf[6] = deviceAddr;
            // pos grows by the 7 header bytes so the copy covers header and PDU together.
            pos += 7;

            sendBuf = new byte[pos];
            Array.Copy(buf, sendBuf, pos);
            return sendBuf;
        }

        /* 0x05 force coil */
        public byte[] makeModbusTcp_05_Packaget(int addrTe, bool onoff)
        {
            // Uses the same FF 00 / 00 00 coil encoding as the RTU helper, giving a 12-byte TCP
            // frame.
            byte[] sendBuf;
            byte[] tempBuf = new byte[2];

            if (onoff == true)
            {
                tempBuf[0] = 0xff;
                tempBuf[1] = 0x00;
            }
            else
            {
                tempBuf[0] = 0x00;
                tempBuf[1] = 0x00;
            }

            sendBuf = makeModbusTcp_Packaget(0x05, addrTe, 1, tempBuf, 1);
            return sendBuf;
        }

        /* 0x06 preset single register */
        public byte[] makeModbusTcp_06_Packaget(int addrTe, short valueRe)
        {
            // Splits the value high byte first as in the RTU helper; the TCP frame is 12 bytes.
            byte[] msgBuf = new byte[2];
            byte[] sendBuf;

            msgBuf[0] = (byte)((valueRe >> 8) & 0xFF);
            msgBuf[1] = (byte)(valueRe & 0xFF);
            sendBuf = makeModbusTcp_Packaget(0x06, addrTe, 1, msgBuf, 1);
            return sendBuf;

        }

        /* 0x0F force multiple coils */
        public byte[] makeModbusTcp_0F_Packaget(int addrTe, int len, byte[] msgBuf)
        {
            // msgBuf.Length becomes the byte count and len the coil quantity, as in the RTU form.
            byte[] sendBuf;
            sendBuf = makeModbusTcp_Packaget(0x0F, addrTe, len, msgBuf, msgBuf.Length);
            return sendBuf;
        }

        /* 0x10 preset multiple registers */
        public byte[] makeModbusTcp_16_Packaget(int addrTe, int len, byte[] msgBuf)
        {
            // len is both quantity and register count, so msgBuf needs at least 2 * len bytes.
            byte[] sendBuf;
            sendBuf = makeModbusTcp_Packaget(0x10, addrTe, len, msgBuf, len);
            return sendBuf;
        }

        /// <summary>
        /// Returns a status without raising events: 1 for an address byte other than deviceAddr or
        /// fewer than 4 bytes, 2 for a function byte above 0x80, 3 for a CRC mismatch, 4 for a
        /// function above 4 other than 0x41, 0x42 or 0x43, otherwise 0. Checks run in that order,
        /// so a wrong address is reported before a bad CRC.
        /// </summary>
        public int decodeModbusRtuMsg(int addrTe, byte[] msgBuf, int msgLen)
        {
            int result = 0;

            if (deviceAddr != msgBuf[0] || (msgLen < 4))
            {
                return 1;  /* can't receive the incorrect format */
            }

            if (msgBuf[1] > 0x80)
            {
                return 2;
            }

            // The CRC covers all but the last two bytes; the received value is rebuilt as last
            // byte * 256 plus the one before, so a tail of 0x39 0x84 gives 0x8439.
            int chksum = MY_DataChange.CRCCalc(msgBuf, msgLen - 2);
            int temp = msgBuf[msgLen - 1];
            temp <<= 8;
            temp += msgBuf[msgLen - 2];

            if (chksum != temp)
            {
                return 3;
            }

            /* Check that the cmd is available */
            if (msgBuf[1] > 4)
            {
                if ((msgBuf[1] != 0x41) &&
                    (msgBuf[1] != 0x42) &&
                    (msgBuf[1] != 0x43))
                {
                    return 4;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a status only: 1 for a unit id at byte 6 other than deviceAddr or fewer than 8
        /// bytes, 2 for a function byte above 0x80, 0 for function 40, 4 for any other function
        /// above 4, and 0 for functions up to 4. There is no CRC step, since TCP frames carry none.
        /// </summary>
        public int decodeModbusTcpMsg(int addrTe, byte[] msgBuf, int msgLen)
        {
            int result = 0;

            if (deviceAddr != msgBuf[6] || (msgLen < 8))
            {
                return 1;  /* can't receive the incorrect format */
            }

            if (msgBuf[7] > 0x80)
            {
                return 2;
            }

            if (msgBuf[7] == 40)
            {
                return 0;
            }

            if (msgBuf[7] > 4)
            {
                return 4;
            }

            return result;
        }

        /// <summary>
        /// Validates a TCP reply and reports it through mMDTCP_EventCallback, which is invoked
        /// without a null check, so a handler must be attached first. Frames under 8 bytes, longer
        /// than msgBuf or with another unit id are dropped with no event; the function byte at
        /// index 7 chooses how the rest is read.
        /// </summary>
        public void decodeModbusTcpMsg(byte[] msgBuf, int msgLen)
        {
            int i;
            byte byteCount;
            int tempLen;
            int byteLen;
            byte[] returnBuff;

            if ((msgLen < 8) || (msgLen > msgBuf.Length) || (deviceAddr != msgBuf[6]))
            {
                return;  /* can't receive the incorrect format */
            }

            switch (msgBuf[7])
            {
                case 1:
                case 2:  /* Read Bit-wise Ack */

                    if (msgLen < 9)
                        return;

                    // The MBAP length must equal 3 + byteCount (unit id, function and count byte
                    // plus data), and the data bytes must lie within msgLen.
                    byteCount = msgBuf[8];
                    tempLen = msgBuf[4];
                    tempLen = (tempLen << 8) + msgBuf[5];
                    if (tempLen != (3 + byteCount))
                        return;
                    if ((9 + byteCount) > msgLen)
                        return;

                    // Each data byte expands to eight 0/1 entries, least significant bit first, so
                    // 0x05 gives 1,0,1,0,0,0,0,0. The result always has byteCount * 8 entries,
                    // which can exceed the coils requested.
                    byteLen = byteCount * 8;
                    returnBuff = new byte[byteLen];
                    int j = 0;
                    for (i = 0; i < byteCount; i++)
                    {
                        int temp = 0x01;
                        int tempByte = msgBuf[9 + i];
                        for (int k = 0; k < 8; k++)
                        {
                            if ((temp & tempByte) > 0)
                            {
                                returnBuff[j++] = 1;
                            }
                            else
                            {
                                returnBuff[j++] = 0;
                            }
                            temp <<= 1;
                        }
                    }

                    if (msgBuf[7] == 1)
                    {
                        mMDTCP_EventCallback(0x01, returnBuff, byteLen);
                    }
                    else
                    {
                        mMDTCP_EventCallback(0x02, returnBuff, byteLen);
                    }
                    break;

                case 3:
                case 4:
                case 40:  /* Read Word Ack */
                    if (msgLen < 9) return;
                    byteCount = msgBuf[8];
                    tempLen = msgBuf[4];
                    tempLen = (tempLen << 8) + msgBuf[5];
                    // Word replies are passed on as raw bytes in received order with byteCount as
                    // length; two registers arrive as four bytes and are not combined into values
                    // here.
                    byteLen = byteCount;
                    if (tempLen != (3 + byteLen)) return;
                    if ((9 + byteLen) > msgLen) return;

                    returnBuff = new byte[byteLen];
                    for (i = 0; i < byteLen; i++)
                    {
                        returnBuff[i] = msgBuf[9 + i];
                    }

                    mMDTCP_EventCallback(msgBuf[7], returnBuff, byteLen);

                    break;

                // Write acknowledgements carry no data, so only the function code goes out with
                // null and 0; unlisted codes, exception replies included, raise no event.
                case 5:  /* Force Coil Ack */
                case 15:  /* Force Multiple Ack */
                    mMDTCP_EventCallback(msgBuf[7], null, 0);
                    break;

                case 6:  /* Force Single Ack */
                    mMDTCP_EventCallback(0x6, null, 0);
                    break;

                case 16:  /* Force Multiple Ack */
                    mMDTCP_EventCallback(0x10, null, 0);
                    break;

                case 41:  /* Force Coil Ack */
                case 42:  /* Force Multiple Ack */
                case 43:  /* Force Single Ack */
                    mMDTCP_EventCallback(msgBuf[7], null, 0);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Accepts a frame addressed to deviceAddr with at least 4 bytes, or a frame carrying the
        /// broadcast address with function 40; anything else is dropped without an event.
        /// mMDRTU_EventCallback is invoked without a null check, so a handler must be attached
        /// first.
        /// </summary>
        public void decodeModbusRtuMsg(byte[] msgBuf, int msgLen)
        {
            if ((deviceAddr != msgBuf[0] || (msgLen < 4)))
            {
                if (!((C_BRODCAST_ADDR == msgBuf[0]) && (msgBuf[1] == 40)))
                {
                    return;  /* can't receive the incorrect format */
                }
            }

            // Exception replies are reported before the CRC check, with the function byte, null
            // data and a length of 3.
            if (msgBuf[1] >= 0x80)
            {
                mMDRTU_EventCallback(msgBuf[1], null, 3);
                return;
            }

            // The CRC over all but the last two bytes must equal those bytes read low byte first;
            // a mismatch drops the frame with no event.
            int chksum = MY_DataChange.CRCCalc(msgBuf, msgLen - 2);
            int temp = msgBuf[msgLen - 1];
            temp <<= 8;
            temp += msgBuf[msgLen - 2];

            if (chksum != temp)
            {
                return;
            }

            int i, byteLen;
            byte[] returnBuff;

            switch (msgBuf[1])
            {
                case 1:
                case 2:  /* Read Bit-wise Ack */
                    // byteLen comes from the count byte at index 2 and must be below msgLen - 3; a
                    // 6-byte reply with one data byte passes, since 1 < 3.
                    byteLen = msgBuf[2];
                    if (byteLen >= (msgLen - 3))
                    {
                        return;
                    }

                    // Unpacking matches the TCP decoder: eight entries per byte, least significant
                    // bit first, so the callback always gets a multiple of 8.
                    int returnLen = byteLen * 8;
                    returnBuff = new byte[returnLen];
                    int j = 0;
                    for (i = 0; i < byteLen; i++)
                    {
                        int temp1 = 0x01;
                        int tempByte = msgBuf[3 + i];
                        for (int k = 0; k < 8; k++)
                        {
                            if ((temp1 & tempByte) > 0)
                            {
                                returnBuff[j++] = 1;
                            }
                            else
                            {
                                returnBuff[j++] = 0;
                            }
                            temp1 <<= 1;
                        }
                    }

                    mMDRTU_EventCallback(msgBuf[1], returnBuff, returnLen);
                    break;

                case 3:
                case 4:
                case 40:  /* Read Word Ack */
                    byteLen = msgBuf[2];
                    if (byteLen >= (msgLen - 3))
                    {
                        return;
                    }

                    // Register data is copied raw from after the count byte; a two-register reply
                    // has msgLen 9 and byteLen 4, and 4 < 6 passes.
                    returnBuff = new byte[byteLen];
                    for (i = 0; i < byteLen; i++)
                    {
                        returnBuff[i] = msgBuf[3 + i];
                    }

                    mMDRTU_EventCallback(msgBuf[1], returnBuff, byteLen);
                    break;

                // Each listed write acknowledgement reports only its function code with null and
                // 0; unlisted codes are ignored.
                case 5:  /* Force Coil Ack */
                case 15:  /* Force Multiple Ack */
                    mMDRTU_EventCallback(msgBuf[1], null, 0);
                    break;

                case 6:  /* Force Single Ack */
                    mMDRTU_EventCallback(msgBuf[1], null, 0);
                    break;

                case 16:  /* Force Multiple Ack */
                    mMDRTU_EventCallback(16, null, 0);
                    break;

                case 41:  /* Force Coil Ack */
                case 42:  /* Force Multiple Ack */
                case 43:  /* Force Single Ack */
                    mMDRTU_EventCallback(msgBuf[1], null, 0);
                    break;

                default:
                    break;
            }
        }
    }
}

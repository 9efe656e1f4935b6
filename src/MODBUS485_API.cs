/*
 * Byte and text helpers for the serial code: two implementations of the same 16-bit CRC, a slice
 * copy, and conversions between bytes and hex or decimal text. myComLibAPI uses
 * MyUtil.byteArray_HexStr for its TX and RX log lines. None of the methods keeps state, and most
 * take a length that must not exceed the array, or the indexing throws.
 */
namespace MODBUS_2AI
{
    class MyUtil
    {
        /**
	 * -* 485计算CRC 接口
	 * -*
	 * -* @param uint8* pDes 需要计算CRC的数据
	 * -* @param uint8 len 需要计算CRC的数据长度
	 * -* @return -> uint16 CRC计算结果 低位在前，高位在后；发送时要注意顺序！
	 **/
        public static short get485Msg_CRC(byte[] uDes, short len)
        {

            // Shift-right CRC: start at 0xFFFF and XOR each byte into the low bits. Then, for each
            // of the 8 bits, shift right and XOR with 0xA001 whenever the bit shifted out was 1.
            int crc1 = 0xFFFF;
            // A non-positive len returns 0, whereas CRCCalc returns 0xFFFF for zero length.
            if (len <= 0)
            {
                return 0;
            }
            for (short i = 0; i < len; ++i)
            {
                int byte1 = uDes[i] & 0xFF;
                crc1 = crc1 ^ byte1;
                for (short j = 0; j < 8; ++j)
                {
                    if ((crc1 & 1) != 0)
                        crc1 = (crc1 >> 1) ^ 0xA001;
                    else
                        crc1 >>= 1;

                }
            }
            // The cast turns results of 0x8000 and above into negative shorts. To split the
            // result, (byte)crc and (byte)(crc >> 8) still give the right bytes, because the byte
            // cast keeps only the low 8 bits.
            return (short)crc1;
        }

        //---------------- 从数组中获得一段数据 ----------
        public static byte[] getByteArr(byte[] data, int start, int end)
        {
            // end is exclusive: start 2 with end 5 copies data[2], data[3] and data[4]. An end
            // below start makes the array size negative and throws.
            byte[] returnData = new byte[end - start];
            for (int i = 0; (start + i) < end; i++)
            {
                returnData[i] = data[start + i];
            }
            return returnData;
        }

        //将串口接受的字节转换为对应的显示格式的字符串 
        public static string byteArray_HexStr(byte[] msg, int len)
        {
            string chebuf;
            // Three characters per byte, each followed by a space: {0x1A, 0x05} gives "1A 05 ",
            // with a trailing space.
            char[] caswap = new char[len * 3];
            int k = 0;
            for (int i = 0; i < len; i++)
            {
                byte tData = msg[i];
                caswap[k++] = HexByte_Char((byte)((tData >> 4) & 0x0f));
                caswap[k++] = HexByte_Char((byte)(tData & 0x0f));
                caswap[k++] = ' ';
            }
            chebuf = new string(caswap);
            return chebuf;
        }
        //将字符转为字节格式显示(单个字符)
        public static char HexByte_Char(byte tData)
        {
            // Maps 0–9 to '0'–'9' and 10–15 to 'A'–'F' by offset from the ASCII codes 0x30 and
            // 0x41; values above 15 give the NUL character.
            if (tData > 15)
                return (char)0;
            if (tData < 10)
                return (char)(tData + 0x30);
            else
                return (char)(tData - 10 + 0x41);
        }
    }

    /// <summary>
    /// Static conversions; byteArray_HexStr and HexByte_Char here behave like the ones in MyUtil.
    /// </summary>
    public static class MY_DataChange
    {
        public static string byteArray_String(byte[] msg, int len)
        {
            // Each value is written in decimal and followed by a comma: {1, 255} gives "1,255,".
            string chebuf = "";
            for (int i = 0; i < len; i++)
            {
                int tData = msg[i];
                chebuf = chebuf + tData.ToString();
                chebuf += ",";
            }
            return chebuf;
        }


        /// <summary>
        /// Works like byteArray_HexStr but without separators: {0x1A, 0x05} gives "1A05".
        /// </summary>
        public static string byteArray_HexStrM0(byte[] msg, int len)
        {
            string chebuf;
            char[] caswap = new char[len * 2];
            int k = 0;
            for (int i = 0; i < len; i++)
            {
                byte tData = msg[i];
                caswap[k++] = HexByte_Char((byte)((tData >> 4) & 0x0f));
                caswap[k++] = HexByte_Char((byte)(tData & 0x0f));
            }
            chebuf = new string(caswap);
            return chebuf;
        }
        //将串口接受的字节转换为对应的显示格式的字符串 
        public static string byteArray_HexStr(byte[] msg, int len)
        {
            string chebuf;
            char[] caswap = new char[len * 3];
            int k = 0;
            for (int i = 0; i < len; i++)
            {
                byte tData = msg[i];
                caswap[k++] = HexByte_Char((byte)((tData >> 4) & 0x0f));
                caswap[k++] = HexByte_Char((byte)(tData & 0x0f));
                caswap[k++] = ' ';
            }
            chebuf = new string(caswap);
            return chebuf;
        }
        //字符转数字转换函数
        public static byte HexToByte(string temp)
        {
            // Reads only the first two characters, so shorter strings throw, and either case of
            // A–F is accepted. For "3f", the 3 is shifted to 0x30 and 15 is added, giving 0x3F. An
            // invalid first character counts as 0, but an invalid second one makes the whole
            // result 0.
            byte stu;
            char chr = temp[0];
            char chl = temp[1];

            if (chr >= 'A' && chr <= 'F')
                stu = (byte)(chr - 'A' + 10);
            else if (chr >= '0' && chr <= '9')
                stu = (byte)(chr - '0');
            else
            {
                if (chr >= 'a' && chr <= 'f')
                    stu = (byte)(chr - 'a' + 10);
                else
                    stu = 0;
            }
            stu = (byte)(stu << 4);

            if (chl >= 'A' && chl <= 'F')
                stu = (byte)(stu + (chl - 'A' + 10));
            else if (chl >= '0' && chl <= '9')
                stu = (byte)(stu + (chl - '0'));
            else
            {
                if (chl >= 'a' && chl <= 'f')
                    stu = (byte)(stu + (chl - 'a' + 10));
                else
                    stu = 0;
            }


            return stu;
        }
        /// <summary>
        /// Converts one ASCII hex digit to its value: '7' gives 7, 'c' gives 12, and any other
        /// character gives 0.
        /// </summary>
        public static byte AsciiToBCD_Low(byte tData)
        {
            byte nowData;
            char chrTemp = (char)tData;

            if (chrTemp >= 'A' && chrTemp <= 'F')
                nowData = (byte)(chrTemp - 'A' + 10);
            else if (chrTemp >= '0' && chrTemp <= '9')
                nowData = (byte)(chrTemp - '0');
            else
            {
                if (chrTemp >= 'a' && chrTemp <= 'f')
                    nowData = (byte)(chrTemp - 'a' + 10);
                else
                    nowData = 0;
            }
            return nowData;
        }
        //将字符转为字节格式显示(单个字符)
        public static char HexByte_Char(byte tData)
        {
            if (tData > 15)
                return (char)0;
            if (tData < 10)
                return (char)(tData + 0x30);
            else
                return (char)(tData - 10 + 0x41);
        }
        //CRC计算函数
        public static int CRCCalc(byte[] msgBuf, int len)
        {
            // Computes the same CRC as get485Msg_CRC but returns it as a non-negative int from 0
            // to 0xFFFF; len 0 leaves the start value 0xFFFF.
            int  wordCRC=0xFFFF;

            for(int i=0;i<len;i++)
            {
                wordCRC ^= msgBuf[i];
                for( byte j = 0 ; j < 8 ; j++)
                {
                    int mid = wordCRC & 1;
                    wordCRC >>= 1;	     //将当前CRC值右移一位
                    // The masks keep the value within 16 bits after each shift and XOR.
                    wordCRC &= 0x7FFF;
                    if (mid == 1)
                    {
                        wordCRC ^= 0x0A001;		//如果最低位为 1则将CRC值与0xA001异或
                    }
                    wordCRC &= 0xFFFF;
                }   
            }
            return wordCRC ;
        }
    }
}

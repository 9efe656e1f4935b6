/*
 * Wraps one SerialPort so a caller can open it from a ComDeviceEnty's settings, write frames, and
 * receive each reply as a single byte array through ComRxMsg_EventCallback. Received chunks arrive
 * in ComPort_DataReceived on the port's event thread and are appended to a shared 1024-byte
 * buffer, and the first chunk of a reply starts a polling thread. That thread wakes every 5 ms and
 * counts idle ticks in sRxOverCnt, which each new chunk resets to zero. Once the count reaches
 * maxWaitTime, the gathered bytes are copied out, the buffer state is reset, the event is raised,
 * and the thread ends until the next reply starts another.
 */
using System;
using System.Threading;
using System.IO.Ports;

namespace MODBUS_2AI
{
    /// <summary>
    /// Holds one port and one reply buffer, so only one reply is gathered at a time; the buffer
    /// state is written by both the serial event thread and the polling thread.
    /// </summary>
    class myComLibAPI
    {
        //串口接收任务线程
        private Thread mUserTimerUartThread;
        //串口相关变量
        private SerialPort mUserCom = new SerialPort();
        private PerformanceTimer mPerformanceTimer = new PerformanceTimer();
        /// <summary>
        /// Number of 5 ms polling ticks since the last chunk arrived; compared against maxWaitTime
        /// to decide that a reply has ended.
        /// </summary>
        private uint sRxOverCnt = 0;
        /// <summary>
        /// Held while a chunk is stored and while the polling thread takes the reply out, so no
        /// chunk lands between reading nowRxLen and resetting it.
        /// </summary>
        private object mRxLock = new object();

        private struct _UserComRxRegs
        {
            /// <summary>
            /// 0 means no reply is being gathered, so the next chunk starts a new one; 1 means
            /// later chunks are appended.
            /// </summary>
            public int rxStep;
            public int nowRxLen;                        //当前数据长度
            public byte[] nowRxBuffer;
            /// <summary>
            /// Loop condition of the polling thread; clearing it makes the thread exit at its next
            /// check.
            /// </summary>
            public bool rxThreadOn;
            /// <summary>
            /// Silence limit counted in 5 ms polling ticks, not in milliseconds.
            /// </summary>
            public int maxWaitTime;
        }

        /// <summary>
        /// result carries the device type string from ComDeviceEnty, and msg carries the complete
        /// reply bytes.
        /// </summary>
        public delegate void ComRxMsg_EventHandler(string result, byte[] msg);
        private _UserComRxRegs mUserComRxRegs;      //串口接收数据
        private ComDeviceEnty mComDevice;

        public event ComRxMsg_EventHandler ComRxMsg_EventCallback;      //串口信息发布事件 
        public myComLibAPI(ComDeviceEnty uComDevice)
        {
            mComDevice = uComDevice;
            //串口相关变量
            mUserComRxRegs.rxStep = 0;
            mUserComRxRegs.nowRxLen = 0;
            // One whole reply must fit in these 1024 bytes.
            mUserComRxRegs.nowRxBuffer = new Byte[1024];
            mUserComRxRegs.rxThreadOn = false;

            // 200 ticks is roughly one second of silence, used until setComRxEndTimeThr picks a
            // value for the baud rate.
            mUserComRxRegs.maxWaitTime = 200;

            mUserCom.ReadBufferSize = 1024;
            mUserCom.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(ComPort_DataReceived);
            mUserCom.ReadTimeout = 100000;
            // With a threshold of 1 the port raises DataReceived as soon as any byte is waiting,
            // so a reply usually arrives in several chunks that must be joined.
            mUserCom.ReceivedBytesThreshold = 1;
            mUserCom.Close();

        }

        public void setComParament(ComDeviceEnty uComDevice)
        {
            mComDevice = uComDevice;
        }
        /// <summary>
        /// 设置串口读写超时时间, 波特率计算公式: t0=10/baud*1000 ms
        /// </summary>
        /// <param name="xValue"></param>
        public void setComRxEndTimeThr(int xValue)
        {
            // xValue is matched as a baud rate, and slower lines get a longer limit. At 9600 the
            // limit of 8 ticks closes a reply after about 40 ms with no new bytes; any unlisted
            // rate gets 2 ticks, about 10 ms.
            switch (xValue)
            {
                case 1200:
                    mUserComRxRegs.maxWaitTime = 20;    //9ms
                    break;
                case 2400:
                    mUserComRxRegs.maxWaitTime = 15;    //4.5ms
                    break;
                case 4800:
                    mUserComRxRegs.maxWaitTime = 10;     //2.3ms
                    break;
                case 9600:
                    mUserComRxRegs.maxWaitTime = 8;    //1.1ms
                    break;
                case 19200:
                    mUserComRxRegs.maxWaitTime = 4;     //0.6ms(不准)
                    break;
                case 38400:
                    mUserComRxRegs.maxWaitTime = 2;     //0.28(不准)
                    break;
                case 57600:
                    mUserComRxRegs.maxWaitTime = 2;     //0.18(不准)
                    break;
                case 115200:
                    mUserComRxRegs.maxWaitTime = 2;     //0.09
                    break;
                default:
                    mUserComRxRegs.maxWaitTime = 2;
                    break;
            }            
        }

        //打开串口
        public bool myComLipAPI_OpenCom()
        {
            // An open port is left as it is, so settings changed through setComParament take
            // effect only after closing and reopening.
            if (mUserCom.IsOpen)
            {
                return true;
            }
            else
            {
                mUserCom.Close();
                mUserCom.ReadBufferSize = 1024;
                // Removing before adding keeps exactly one subscription, because a new delegate
                // for the same method and instance compares equal; repeated opens therefore never
                // make the handler run twice per event.
                mUserCom.DataReceived -= new System.IO.Ports.SerialDataReceivedEventHandler(ComPort_DataReceived);
                mUserCom.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(ComPort_DataReceived);
                mUserCom.ReadTimeout = 1000000;
                mUserCom.ReceivedBytesThreshold = 1;


                // Without a port name nothing is opened and the call returns false.
                if (mComDevice.comNumber != null)
                {
                   
                    // Reset so that the first chunk after opening starts a fresh reply.
                    mUserComRxRegs.rxStep = 0;
                    mUserCom.PortName = mComDevice.comNumber;
                    try
                    {
                        mUserCom.BaudRate = mComDevice.comBaud;
                        mUserCom.DataBits = mComDevice.comDataLen;
                        // Only the strings "1", "1.5" and "2" are accepted; anything else returns
                        // false before the port is opened.
                        switch (mComDevice.comStopLen)
                        {
                            case "1":
                                mUserCom.StopBits = StopBits.One;
                                break;
                            case "1.5":
                                mUserCom.StopBits = StopBits.OnePointFive;
                                break;
                            case "2":
                                mUserCom.StopBits = StopBits.Two;
                                break;
                            default:
                                return false;

                        }
                        // Parity text must match "None", "Odd" or "Even" exactly, including case,
                        // or the method returns false.
                        switch (mComDevice.comChkMode)
                        {
                            case "None":
                                mUserCom.Parity = Parity.None;
                                break;
                            case "Odd":
                                mUserCom.Parity = Parity.Odd;
                                break;
                            case "Even":
                                mUserCom.Parity = Parity.Even;
                                break;
                            default:
                                return false;
                        }
                        // Invalid settings, or a busy or missing port, throw from the setters or
                        // from Open; the catch turns that into a false return.
                        mUserCom.Open();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("创建串口失败:" + ex.Message);
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

        }

        public bool myComLipAPI_ChkComState()
        {
            return mUserCom.IsOpen;
        }

        //关闭串口
        public bool myComLibAPI_CloseCom()
        {
            // Clearing the flag ends the polling thread, and any bytes it was still gathering are
            // dropped rather than delivered.
            mUserComRxRegs.rxThreadOn = false;
            mPerformanceTimer.Stop();
            mUserComRxRegs.rxStep = 0;          //终止接收
            //关闭端口
            if (mUserCom.IsOpen)
            {
                mUserCom.DiscardInBuffer();
                mUserCom.DiscardOutBuffer();
                mUserCom.Close();

                return true;
            }
            else
            {
                // Closing an already closed port also reports success, so this method always
                // returns true.
                return true;
            }
        }
        //串口发送
        public bool myComLibAPI_ComSendByte(byte[] desBuf, int len)
        {
            if (mUserCom.IsOpen == false)
            {
                return false;
            }
            else
            {
                // A len of 0 sends the whole array, and any other value sends the first len bytes;
                // the log line prints the whole array either way. Exceptions from Write are not
                // caught here.
                if (len == 0)
                {
                    mUserCom.Write(desBuf, 0, desBuf.Length);
                    Console.WriteLine(mComDevice.deviceType + "_TX:" + MyUtil.byteArray_HexStr(desBuf, desBuf.Length));
                    return true;
                }
                else
                {
                    mUserCom.Write(desBuf, 0, len);
                    Console.WriteLine(mComDevice.deviceType + "_TX:" + MyUtil.byteArray_HexStr(desBuf, desBuf.Length));
                    return true;
                }
            }
        }
        /// <summary>
        /// Writes the text with the port's Encoding, which this class never sets; a null string or
        /// a closed port returns false.
        /// </summary>
        public bool myComLibAPI_ComSendStr(string msgStr)
        {
            if (mUserCom.IsOpen == false)
            {
                return false;
            }
            else
            {
                if (msgStr == null)
                {
                    return false;
                }
                mUserCom.Write(msgStr);
                return true;
            }
        }

        //串口任务线程
        private void ThreadUartTask()
        {

            // Runs on its own thread, which ThreadUartStart creates once per reply.
            while (mUserComRxRegs.rxThreadOn)
            {
                Thread.Sleep(5);
                // Each pass adds one tick, and ComPort_DataReceived sets the count back to 0
                // whenever bytes arrive, so the count measures silence since the last chunk.
                sRxOverCnt++;
                int eRxLen = mUserComRxRegs.nowRxLen;
                if (eRxLen <= 0)
                {
                    continue;
                }
                // With maxWaitTime 8, chunks that keep arriving every few ms hold the count below
                // 8; the reply is handed on only after eight passes, about 40 ms, with no new
                // data.
                if (sRxOverCnt < mUserComRxRegs.maxWaitTime)
                {
                    continue;
                }
                else
                {
                    // Copying to an exact-length array lets the handler keep the bytes after the
                    // shared buffer is reused. Resetting rxStep and nowRxLen before the event is
                    // raised makes the next chunk start a new reply; the flag is cleared before
                    // that, so it cannot stop the thread that the next reply starts.
                    byte[] rxBuf;
                    lock (mRxLock)
                    {
                        eRxLen = mUserComRxRegs.nowRxLen;
                        rxBuf = new byte[eRxLen];
                        Array.Copy(mUserComRxRegs.nowRxBuffer, 0, rxBuf, 0, eRxLen);
                        mUserComRxRegs.rxThreadOn = false;
                        mUserComRxRegs.rxStep = 0;
                        mUserComRxRegs.nowRxLen = 0;
                    }

                     // The event is raised on this polling thread, not the UI thread, so Windows
                     // Forms handlers must marshal before touching controls; it is raised without
                     // a null check, so a handler has to be attached before replies arrive.
                     ComRxMsg_EventCallback(mComDevice.deviceType, rxBuf);
                     Console.WriteLine(mComDevice.deviceType + "_RX:" + MyUtil.byteArray_HexStr(rxBuf, eRxLen));
                    // The thread ends after one reply, and the next reply's first chunk starts a
                    // new one.
                    break;
              }

            }

        }

        //创建串口任务
        private void ThreadUartStart()
        {
            // The flag is set before Start so that the new thread's loop condition is already
            // true.
            mUserComRxRegs.rxThreadOn = true;
            mUserTimerUartThread = new Thread(new ThreadStart(ThreadUartTask));
            mUserTimerUartThread.Priority = ThreadPriority.Highest;
            mUserTimerUartThread.Start();
        }

        //串口接收触发
        private void ComPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if (mUserCom.IsOpen)
            {
                try
                {
                    byte[] nowBuf = new byte[512];
                    int nowLen = mUserCom.Read(nowBuf, 0, nowBuf.Length);
                    if (nowLen > 0)
                    {

                        // Any new bytes restart the silence count that the polling thread checks.
                        sRxOverCnt = 0;
                        // For the first chunk of a reply, store it at the start of the buffer and
                        // start the polling thread.
                        lock (mRxLock)
                        {
                            if (mUserComRxRegs.rxStep == 0)
                            {
                                mUserComRxRegs.rxStep = 1;
                                mUserComRxRegs.nowRxLen = nowLen;
                                Array.Copy(nowBuf, mUserComRxRegs.nowRxBuffer, nowLen);
                                ThreadUartStart();
                            }
                            else
                            {
                                // Later chunks are appended after nowRxLen. If the total would pass
                                // 1024 bytes, the copy throws, and the catch below logs it and drops
                                // that chunk.
                                Array.Copy(nowBuf, 0, mUserComRxRegs.nowRxBuffer, mUserComRxRegs.nowRxLen, nowLen);
                                mUserComRxRegs.nowRxLen += nowLen;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("串口通信出错提示:" + ex.Message);
                }
            }
        }


    }
}

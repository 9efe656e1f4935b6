/*
 * Holds one serial-port setting (port name, baud rate, data length, chkMode string, stop-length
 * string and a type label) in a private struct that the constructor fills and read/write
 * properties expose. Each property reads or writes one struct field directly, with no validation
 * or conversion.
 */
namespace MODBUS_2AI
{
    class ComDeviceEnty
    {
        #region Variables Definition
        struct _SysComRxRegs
        {
            public string comName;
            public string chkMode;
            public string stopLen;
            public int buad;
            public int dataLen;
            public string comType;
        }
        /// <summary>
        /// The struct lives in a field, so the property setters change it in place rather than a
        /// copy.
        /// </summary>
        _SysComRxRegs gSysComRxRegs = new _SysComRxRegs();
        #endregion

        #region Construction
        /// <summary>
        /// Every argument is stored as given; the fixed values assigned first are all replaced by
        /// the assignments that follow.
        /// </summary>
        public ComDeviceEnty(string userName, string comName, int uBaud, int uDataLen, string uChksum, string uStopMode)
        {
            gSysComRxRegs.buad = 9600;
            gSysComRxRegs.chkMode = "None";
            gSysComRxRegs.comName = "";
            gSysComRxRegs.dataLen = 8;
            gSysComRxRegs.stopLen = "1";

            gSysComRxRegs.comType = userName;
            gSysComRxRegs.comName = comName;
            gSysComRxRegs.buad = uBaud;
            gSysComRxRegs.dataLen = uDataLen;
            gSysComRxRegs.chkMode = uChksum;
            gSysComRxRegs.stopLen = uStopMode;
        }
        #endregion

        #region Constant: Enetry variables
        public string comUserName
        {
            get { return gSysComRxRegs.comType; }
            set { gSysComRxRegs.comType = value; }
        }
        public string comNumber
        {
            get { return gSysComRxRegs.comName; }
            set { gSysComRxRegs.comName = value; }
        }
        public string comChkMode
        {
            get { return gSysComRxRegs.chkMode; }
            set { gSysComRxRegs.chkMode = value; }
        }
        public string comStopLen
        {
            get { return gSysComRxRegs.stopLen; }
            set { gSysComRxRegs.stopLen = value; }
        }
        public int comBaud
        {
            get { return gSysComRxRegs.buad; }
            set { gSysComRxRegs.buad = value; }
        }
        public int comDataLen
        {
            get { return gSysComRxRegs.dataLen; }
            set { gSysComRxRegs.dataLen = value; }
        }
        /// <summary>
        /// deviceType and comUserName both read and write comType, so setting either changes the
        /// other; the constructor fills it from userName.
        /// </summary>
        public string deviceType
        {
            get { return gSysComRxRegs.comType; }
            set { gSysComRxRegs.comType = value; }
        }
        #endregion

    }
}

/*
 * A caller's part: opens the port named on the command line, writes and reads the registers and
 * coils of the Modbus RTU device at address 1, and prints each decoded reply.
 * Usage: dotnet run --project example -- PORT
 */
using System;
using System.Threading;
using MODBUS_2AI;

var device = new ComDeviceEnty("Modbus", args[0], 9600, 8, "None", "1");
var com = new myComLibAPI(device);
var modbus = new VelnefenModbusLib(1, 0);
var replied = new AutoResetEvent(false);

com.setComRxEndTimeThr(9600);
com.ComRxMsg_EventCallback += (deviceType, msg) => modbus.decodeModbusRtuMsg(msg, msg.Length);
modbus.mMDRTU_EventCallback += (cmd, msg, len) =>
{
    Console.WriteLine("reply to " + cmd + ": " + (msg == null ? "done" : MY_DataChange.byteArray_String(msg, len)));
    replied.Set();
};

if (!com.myComLipAPI_OpenCom())
{
    Console.WriteLine("cannot open " + args[0]);
    return 1;
}
byte[][] requests =
{
    modbus.makeModbusRtu_06_Packaget(0, 1234),
    modbus.makeModbusRtu_16_Packaget(1, 2, new byte[] { 0x00, 0x0A, 0x01, 0x02 }),
    modbus.makeModbusRtu_05_Packaget(2, true),
    modbus.makeModbusRtu_Packaget(3, 0, 3, null, 0),
    modbus.makeModbusRtu_Packaget(1, 0, 8, null, 0),
};
foreach (byte[] request in requests)
{
    com.myComLibAPI_ComSendByte(request, 0);
    if (!replied.WaitOne(2000))
        Console.WriteLine("no reply");
}
com.myComLibAPI_CloseCom();
return 0;

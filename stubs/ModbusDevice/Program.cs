/*
 * Stand-in for a Modbus RTU device, not a real one: it lets the example run without hardware.
 * Written from the frames that the library sends. It holds coils and 16-bit holding registers in
 * memory, takes a frame as the bytes that arrive before 20 ms of silence, drops frames with a bad
 * CRC or for another address, and answers 01/02, 03/04, 05, 06, 0F and 10, the broadcast 40 to
 * address 245 (read like 03, answered from 245), and any other function with exception 01.
 * Usage: dotnet run --project stubs/ModbusDevice -- PORT [ADDRESS]
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

const byte BroadcastAddress = 245;
byte address = args.Length > 1 ? byte.Parse(args[1]) : (byte)1;
var coils = new bool[65536];
var registers = new ushort[65536];

using var port = new SerialPort(args[0], 9600, Parity.None, 8, StopBits.One);
port.Open();
Console.WriteLine("Modbus stand-in device " + address + " on " + args[0]);
var frame = new List<byte>();
while (true)
{
    frame.Clear();
    port.ReadTimeout = SerialPort.InfiniteTimeout;
    frame.Add((byte)port.ReadByte());
    port.ReadTimeout = 20;
    try
    {
        while (true)
            frame.Add((byte)port.ReadByte());
    }
    catch (TimeoutException)
    {
    }
    byte[] reply = Answer(frame.ToArray());
    if (reply != null)
        port.Write(reply, 0, reply.Length);
}

byte[] Answer(byte[] request)
{
    if (request.Length < 4 || Crc(request, request.Length - 2) != (request[^2] | request[^1] << 8))
        return null;
    byte function = request[1];
    if (request[0] != address && !(request[0] == BroadcastAddress && function == 40))
        return null;
    int start = request.Length >= 8 ? request[2] << 8 | request[3] : 0;
    int count = request.Length >= 8 ? request[4] << 8 | request[5] : 0;
    var reply = new List<byte> { request[0], function };
    switch (function)
    {
        case 1:
        case 2:
            reply.Add((byte)((count + 7) / 8));
            for (int i = 0; i < count; i += 8)
            {
                byte bits = 0;
                for (int k = 0; k < 8 && i + k < count; k++)
                    if (coils[start + i + k])
                        bits |= (byte)(1 << k);
                reply.Add(bits);
            }
            break;
        case 3:
        case 4:
        case 40:
            reply.Add((byte)(count * 2));
            for (int i = 0; i < count; i++)
            {
                reply.Add((byte)(registers[start + i] >> 8));
                reply.Add((byte)registers[start + i]);
            }
            break;
        case 5:
            coils[start] = request[4] == 0xFF;
            reply.AddRange(request[2..6]);
            break;
        case 6:
            registers[start] = (ushort)count;
            reply.AddRange(request[2..6]);
            break;
        case 15:
            for (int i = 0; i < count; i++)
                coils[start + i] = (request[7 + i / 8] >> (i % 8) & 1) != 0;
            reply.AddRange(request[2..6]);
            break;
        case 16:
            for (int i = 0; i < count; i++)
                registers[start + i] = (ushort)(request[7 + 2 * i] << 8 | request[8 + 2 * i]);
            reply.AddRange(request[2..6]);
            break;
        default:
            reply[1] = (byte)(function | 0x80);
            reply.Add(1);
            break;
    }
    int crc = Crc(reply.ToArray(), reply.Count);
    reply.Add((byte)crc);
    reply.Add((byte)(crc >> 8));
    return reply.ToArray();
}

static int Crc(byte[] data, int length)
{
    int crc = 0xFFFF;
    for (int i = 0; i < length; i++)
    {
        crc ^= data[i];
        for (int bit = 0; bit < 8; bit++)
            crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
    }
    return crc;
}

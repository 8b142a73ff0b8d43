// Stand-in for the SML marker locator, which cannot be had here. It plays the device's end of the
// serial link the way wndReadSML and wndWriteSML speak to it: a memory image of 524288 bytes moved
// in 256-byte blocks, each answered by ACK (0x06) or NAK (0x15), and kept in a file so that what
// was written can be read back.
//   SmlDevice PORT send IMAGEFILE      the device sends its image (the program's Read SML)
//   SmlDevice PORT receive IMAGEFILE   the device takes an image (the program's Write to SML)
using System.IO.Ports;

const int ImageSize = 524288;
const int BlockSize = 256;
const int Ack = 0x06;
const int Nak = 0x15;

if (args.Length != 3 || (args[1] != "send" && args[1] != "receive"))
{
    Console.Error.WriteLine("usage: SmlDevice PORT send|receive IMAGEFILE");
    return 2;
}

int blocks = ImageSize / BlockSize;
byte[] image = new byte[ImageSize];
using SerialPort com = new SerialPort(args[0], 115200, Parity.Even, 8, StopBits.One) { Handshake = Handshake.RequestToSend };
com.Open();
// A short pause, so that the program has opened its end and discarded its buffers.
Thread.Sleep(500);

if (args[1] == "send")
{
    // Unused memory reads as 0xFF, and so does a missing image file.
    Array.Fill(image, (byte)0xFF);
    if (File.Exists(args[2]))
    {
        byte[] stored = File.ReadAllBytes(args[2]);
        Array.Copy(stored, image, Math.Min(stored.Length, ImageSize));
    }
    int block = 0;
    while (block < blocks)
    {
        com.Write(image, block * BlockSize, BlockSize);
        // ACK asks for the next block, NAK for the same one again; other bytes are passed over.
        int answer;
        do answer = com.ReadByte(); while (answer != Ack && answer != Nak);
        if (answer == Ack)
            block++;
    }
    Console.WriteLine("sent " + blocks + " blocks from " + args[2]);
}
else
{
    // A block not received whole within the timeout is asked for again, the first one too.
    com.ReadTimeout = 2000;
    com.Write(new byte[] { Nak }, 0, 1);
    int block = 0;
    while (block < blocks)
    {
        int got = 0;
        try
        {
            while (got < BlockSize)
                got += com.Read(image, block * BlockSize + got, BlockSize - got);
        }
        catch (TimeoutException)
        {
        }
        if (got == BlockSize)
            block++;
        else
            com.DiscardInBuffer();
        com.Write(new byte[] { (byte)(got == BlockSize ? Ack : Nak) }, 0, 1);
    }
    File.WriteAllBytes(args[2], image);
    Console.WriteLine("received " + blocks + " blocks into " + args[2]);
}
return 0;

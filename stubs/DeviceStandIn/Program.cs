// Stand-in for the Netduino board, the other end of Device > Upload: it listens on 127.0.0.1 at
// the program's default port (or the one given), reads one packet a connection (a 2-byte length,
// low byte first and counting itself, then the program) and prints its length and program.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

int port = args.Length > 0 ? int.Parse(args[0]) : 2000;
TcpListener listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("Listening on {0}", listener.LocalEndpoint);
while (true)
{
	using TcpClient client = listener.AcceptTcpClient();
	using NetworkStream stream = client.GetStream();
	try
	{
		byte[] header = new byte[2];
		stream.ReadExactly(header);
		int length = header[0] | header[1] << 8;
		if (length < 2)
		{
			Console.WriteLine("Bad packet: length {0} is shorter than its header", length);
			continue;
		}
		byte[] program = new byte[length - 2];
		stream.ReadExactly(program);
		Console.WriteLine("Received {0} bytes: {1}", length, Encoding.ASCII.GetString(program));
	}
	catch (IOException e)
	{
		Console.WriteLine("Bad packet: {0}", e.Message);
	}
}

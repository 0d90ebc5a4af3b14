// Stands in for the web time service that Signup.GetDate reads (its ntpUrl), reached through http_proxy.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// A small HTTP server on 127.0.0.1. Requests come in proxy form (GET http://host/path HTTP/1.1);
/// any GET is answered with "0=" and the current Unix time in milliseconds, as the real one does.
/// </summary>
public static class TimeServer
{
    public static TcpListener Start(int port)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Answer(client));
            }
        });
        return listener;
    }

    static void Answer(TcpClient client)
    {
        using (client)
        {
            NetworkStream stream = client.GetStream();
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string request = reader.ReadLine();
            // Reads the headers up to the empty line.
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }
            if (request == null || !request.StartsWith("GET "))
            {
                return;
            }
            string body = "0=" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            string reply = "HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: " + body.Length
                + "\r\nConnection: close\r\n\r\n" + body;
            byte[] bytes = Encoding.ASCII.GetBytes(reply);
            stream.Write(bytes, 0, bytes.Length);
        }
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8123;
        Start(port);
        Console.WriteLine("Time service on 127.0.0.1:" + port);
        Thread.Sleep(Timeout.Infinite);
    }
}

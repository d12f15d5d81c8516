// Stand-in for the mail server mailhub.example: accepts mail over SMTP and keeps each message
// as a file <time>-<n>.eml in its folder. SmtpSink.exe <folder> [port]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SmtpSink
{
    /// <summary>
    /// Listens on the loopback address and serves each connection on its own background thread.
    /// Each message sent after DATA is written to a numbered .eml file in the folder, headed by
    /// X-Envelope lines for the MAIL FROM and RCPT TO commands that came before it.
    /// </summary>
    public class SmtpSink
    {
        private readonly TcpListener m_listener;
        private readonly string m_folder;
        private int m_count;

        public SmtpSink(string folder, int port)
        {
            m_folder = folder;
            Directory.CreateDirectory(folder);
            m_listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port
        {
            get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            m_listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = m_listener.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    new Thread(() =>
                    {
                        // a broken connection (e.g. reset by a client that ended) ends only itself
                        try { Serve(client); }
                        catch (IOException) { }
                    }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_listener.Stop();
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true })
            {
                writer.WriteLine("220 mailhub.example SMTP stand-in");
                StringBuilder envelope = new StringBuilder();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string cmd = line.ToUpperInvariant();
                    if (cmd.StartsWith("EHLO") || cmd.StartsWith("HELO"))
                        writer.WriteLine("250 mailhub.example");
                    else if (cmd.StartsWith("MAIL FROM:") || cmd.StartsWith("RCPT TO:"))
                    {
                        envelope.AppendLine("X-Envelope: " + line);
                        writer.WriteLine("250 OK");
                    }
                    else if (cmd == "DATA")
                    {
                        writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        StringBuilder message = new StringBuilder(envelope.ToString());
                        while ((line = reader.ReadLine()) != null && line != ".")
                            message.AppendLine(line.StartsWith("..") ? line.Substring(1) : line);
                        string name = DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + Interlocked.Increment(ref m_count) + ".eml";
                        File.WriteAllText(Path.Combine(m_folder, name), message.ToString());
                        envelope.Clear();
                        writer.WriteLine("250 OK: kept as " + name);
                    }
                    else if (cmd == "QUIT")
                    {
                        writer.WriteLine("221 Bye");
                        return;
                    }
                    else if (cmd == "RSET" || cmd == "NOOP")
                        writer.WriteLine("250 OK");
                    else
                        writer.WriteLine("502 Command not implemented");
                }
            }
        }

        public static void Main(string[] args)
        {
            SmtpSink sink = new SmtpSink(args.Length > 0 ? args[0] : "mail", args.Length > 1 ? int.Parse(args[1]) : 25);
            sink.Start();
            Console.WriteLine("SMTP stand-in on port " + sink.Port + ", mail kept in " + sink.m_folder);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

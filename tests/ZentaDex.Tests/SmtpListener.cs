/*
 * Accepts SMTP clients one at a time on a background thread. It answers just enough of the
 * protocol for a mail client to deliver: a greeting, EHLO or HELO, RCPT TO, DATA and QUIT, and 250
 * OK to anything else. Each DATA body completes a Mail, which is queued with the recipients
 * gathered before it and the first Subject line of the body. Tests read Mails after their send
 * call returns. Dispose stops the listener, which ends the accept loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ZentaDex.Tests
{
    /// <summary>
    /// Test helper: a plain SMTP listener on a free port of 127.0.0.1 (no TLS, no login), keeping the
    /// messages it takes: their recipients and subject.
    /// </summary>
    internal sealed class SmtpListener : IDisposable
    {
        internal sealed class Mail
        {
            /// <summary>
            /// Each RCPT TO argument exactly as sent, angle brackets included.
            /// </summary>
            public List<string> Recipients { get; } = new List<string>();

            /// <summary>
            /// Stays null until a line starting with "Subject: " is seen, and only the first such
            /// line is kept.
            /// </summary>
            public string Subject { get; set; }
        }

        /// <summary>
        /// Port 0 lets the operating system pick a free port, and Port reads the actual port after
        /// Start.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        private readonly Thread thread;

        public SmtpListener()
        {
            listener.Start();
            // A background thread, so a thread blocked in AcceptTcpClient does not keep the test
            // process alive.
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>
        /// Concurrent because Serve enqueues on its own thread while tests read on theirs.
        /// </summary>
        public ConcurrentQueue<Mail> Mails { get; } = new ConcurrentQueue<Mail>();

        private void Serve()
        {
            try
            {
                // Connections are served one after another, so a second client waits until Talk
                // returns.
                while (true)
                {
                    using TcpClient client = listener.AcceptTcpClient();
                    try
                    {
                        Talk(client.GetStream());
                    }
                    catch (IOException)
                    {
                        // The client dropped the connection (SmtpClient does when it wanted TLS).
                    }
                }
            }
            catch (Exception e) when (e is SocketException || e is InvalidOperationException)
            {
                // Stopped (while waiting, or before the thread first waited).
            }
        }

        private void Talk(Stream stream)
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            // SMTP lines end in CRLF, and AutoFlush sends each reply at once so the client is
            // never left waiting on a buffered answer.
            StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            writer.WriteLine("220 localhost");
            Mail mail = new Mail();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Commands are matched on an upper-cased copy, while the original line keeps the
                // recipient's case.
                string command = line.ToUpperInvariant();
                if (command.StartsWith("EHLO") || command.StartsWith("HELO"))
                    writer.WriteLine("250 localhost");
                else if (command.StartsWith("RCPT TO:"))
                {
                    // The number 8 is the length of "RCPT TO:".
                    mail.Recipients.Add(line.Substring(8).Trim());
                    writer.WriteLine("250 OK");
                }
                else if (command == "DATA")
                {
                    writer.WriteLine("354 End with <CRLF>.<CRLF>");
                    // Reads body lines up to the lone "." that ends DATA, or until the stream
                    // closes.
                    while ((line = reader.ReadLine()) != null && line != ".")
                    {
                        if (mail.Subject == null && line.StartsWith("Subject: ", StringComparison.OrdinalIgnoreCase))
                            mail.Subject = line.Substring(9);
                    }
                    Mails.Enqueue(mail);
                    // A fresh Mail after each DATA lets one session deliver several messages, each
                    // with its own recipients.
                    mail = new Mail();
                    writer.WriteLine("250 OK");
                }
                else if (command == "QUIT")
                {
                    writer.WriteLine("221 Bye");
                    // Returning lets the using in Serve close this connection, and the loop goes
                    // back to accepting.
                    return;
                }
                else
                    writer.WriteLine("250 OK");
            }
        }

        public void Dispose()
        {
            // Stopping makes a blocked AcceptTcpClient throw, and Serve catches that to end its
            // thread.
            listener.Stop();
        }
    }
}

/*
 * Starts the built Host and Server programs as child dotnet processes and lets tests drive them
 * through text. StandIn gathers each child's standard output on a background thread into a buffer
 * that is read under a lock. Server waits until its port accepts TCP connections, and Phone writes
 * commands to standard input and splits the gathered output into screens at each prompt. A test
 * builds the Server first and passes its Url to a Phone. The assembly attribute runs the tests one
 * at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valrevex.Tests
{
    /// <summary>
    /// A started stand-in program, built beside the tests, whose console output is kept.
    /// </summary>
    public abstract class StandIn : IDisposable
    {
        /// <summary>
        /// Protected so that Phone can write to the child's standard input and check whether it has
        /// exited.
        /// </summary>
        protected readonly Process process;
        /// <summary>
        /// Everything the child has printed so far; the reader thread appends to it and Output
        /// copies it, both under a lock on this builder.
        /// </summary>
        readonly StringBuilder output = new StringBuilder();

        protected StandIn(string project, string arguments, params (string Name, string Value)[] environment)
        {
            // The configuration folder name of the test build is reused, so a test built from
            // bin/Debug/net10.0 starts the program from the Debug build.
            string configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            string root = AppContext.BaseDirectory;
            // Walks up from the test output folder until a folder holding stubs is found; the
            // trailing '/' is trimmed because GetDirectoryName of a path ending in '/' returns
            // that same path.
            while (!Directory.Exists(Path.Combine(root, "stubs")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            // For example, Server gives stubs/Server/bin/Debug/net10.0/Server.dll, followed by its
            // arguments.
            var start = new ProcessStartInfo("dotnet", Path.Combine(root, "stubs", project, "bin", configuration, "net10.0", project + ".dll") + " " + arguments)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
                UseShellExecute = false
            };
            // A given variable replaces any value inherited from the test process.
            foreach (var variable in environment)
                start.Environment[variable.Name] = variable.Value;
            process = Process.Start(start);
            // This thread keeps draining standard output so the child is never blocked on a full
            // pipe; Read returns 0 once the child's output closes, which ends the loop.
            new Thread(() =>
            {
                var buffer = new char[4096];
                int read;
                while ((read = process.StandardOutput.Read(buffer, 0, buffer.Length)) > 0)
                {
                    lock (output)
                        output.Append(buffer, 0, read);
                }
            }) { IsBackground = true }.Start();
        }

        public string Output
        {
            get
            {
                lock (output)
                    return output.ToString();
            }
        }

        /// <summary>
        /// Kill(true) also ends the child's own children, and WaitForExit makes sure the process is
        /// gone before the next test starts.
        /// </summary>
        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill(true);
            process.WaitForExit();
        }
    }

    /// <summary>
    /// stubs/Server, the booking office's web service, on a free loopback port.
    /// </summary>
    public class Server : StandIn
    {
        public Server(string arguments = "") : this(FreePort(), arguments)
        {
        }

        /// <summary>
        /// The port is chosen once, so the --urls argument and Url name the same port.
        /// </summary>
        Server(int port, string arguments) : base("Server", "--urls http://127.0.0.1:" + port + " " + arguments)
        {
            Url = "http://127.0.0.1:" + port;
            // Retries every 100 ms; the filter catches a refused connection only before the
            // 30-second deadline, after which the exception leaves the constructor.
            for (var deadline = DateTime.Now.AddSeconds(30); ; Thread.Sleep(100))
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException) when (DateTime.Now < deadline)
                {
                }
            }
        }

        public string Url { get; }

        // The OTP and its reference id from the last SMS line sent to this mobile.
        public (string Otp, string Reference) Sms(string mobile)
        {
            // Last throws if no SMS line for this mobile has been printed yet; for example, "SMS
            // to 9876543210: OTP 4821 for ID: 77" gives ("4821", "77").
            Match sms = Regex.Matches(Output, "SMS to " + mobile + ": OTP (\\d+) for ID: (\\d+)").Last();
            return (sms.Groups[1].Value, sms.Groups[2].Value);
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a free loopback port, and stopping the listener
            // releases it for the server.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// stubs/Host, the phone, started on a data folder (a fresh one unless given) against a server.
    /// </summary>
    public class Phone : StandIn
    {
        const string Prompt = "valrevex> ";
        /// <summary>
        /// The offset in Output just past the last prompt consumed, so each screen holds only what
        /// was printed since the previous command.
        /// </summary>
        int seen;

        public Phone(string serverUrl, string data = null)
            : base("Host", "", ("VALREVEX_SERVER", serverUrl), ("VALREVEX_DATA", data ??= Directory.CreateTempSubdirectory("valrevex").FullName))
        {
            Data = data;
            Screen = WaitForPrompt();
        }

        public string Data { get; }

        /// <summary>
        /// What the phone showed after the last command.
        /// </summary>
        public string Screen { get; private set; }

        public string Do(params string[] commands)
        {
            foreach (string command in commands)
            {
                // Each command waits for its prompt before the next is sent, so Screen ends as the
                // last command's output; with no commands, the current Screen is returned.
                process.StandardInput.WriteLine(command);
                process.StandardInput.Flush();
                Screen = WaitForPrompt();
            }
            return Screen;
        }

        public void Quit()
        {
            // Waiting for the exit lets a later Phone on the same data folder start only after
            // this one has stopped.
            process.StandardInput.WriteLine("quit");
            process.WaitForExit();
        }

        string WaitForPrompt()
        {
            // Polls every 20 ms for up to 60 s; with seen at 0 and output "A\nvalrevex> B", it
            // returns "A\n" and moves seen to the start of "B".
            for (var deadline = DateTime.Now.AddSeconds(60); DateTime.Now < deadline; Thread.Sleep(20))
            {
                string text = Output;
                int end = text.IndexOf(Prompt, seen, StringComparison.Ordinal);
                if (end >= 0)
                {
                    string screen = text.Substring(seen, end - seen);
                    seen = end + Prompt.Length;
                    return screen;
                }
                // A child that exited without a prompt will print nothing more, so waiting stops
                // and the error shows what it printed.
                if (process.HasExited)
                    break;
            }
            throw new TimeoutException("The phone showed no prompt; it printed:\n" + Output.Substring(seen));
        }
    }
}

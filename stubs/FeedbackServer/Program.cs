// Stand-in for the mod's feedback server: the console entry that starts it on 127.0.0.1.
using System;
using System.Threading;

namespace FeedbackServer
{
    // Usage: FeedbackServer [--port N] [--data DIR] [--rate-limit N]
    // or the environment variables BLOODLUST_FEEDBACK_PORT, BLOODLUST_FEEDBACK_DATA and
    // BLOODLUST_FEEDBACK_RATE_LIMIT. The port defaults to 5077; without a folder the reports are
    // kept in memory only. It runs until Ctrl+C or the process is told to stop.
    public static class Program
    {
        public const int DefaultPort = 5077;

        public static int Main(string[] args)
        {
            var port = Environment.GetEnvironmentVariable("BLOODLUST_FEEDBACK_PORT");
            var data = Environment.GetEnvironmentVariable("BLOODLUST_FEEDBACK_DATA");
            var rateLimit = Environment.GetEnvironmentVariable("BLOODLUST_FEEDBACK_RATE_LIMIT");
            for (var i = 0; i < args.Length; i++)
            {
                var value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--port": port = value; i++; break;
                    case "--data": data = value; i++; break;
                    case "--rate-limit": rateLimit = value; i++; break;
                    default:
                        Console.Error.WriteLine("Unknown argument: " + args[i]);
                        Console.Error.WriteLine("Usage: FeedbackServer [--port N] [--data DIR] [--rate-limit N]");
                        return 2;
                }
            }

            var portNumber = DefaultPort;
            if (!string.IsNullOrEmpty(port) && (!int.TryParse(port, out portNumber) || portNumber <= 0 || portNumber > 65535))
            {
                Console.Error.WriteLine("Invalid port: " + port);
                return 2;
            }
            var host = new FeedbackServerHost(string.IsNullOrEmpty(data) ? null : data);
            if (!string.IsNullOrEmpty(rateLimit) && int.TryParse(rateLimit, out var limit)) host.RateLimit = limit;

            using var stopped = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; stopped.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (_, _) => stopped.Set();
            host.Start(portNumber);
            Console.WriteLine("Feedback server listening on " + host.BaseUrl);
            Console.WriteLine("Point the mod at it with BLOODLUST_FEEDBACK_URL=" + host.BaseUrl);
            stopped.Wait();
            host.Stop();
            return 0;
        }
    }
}

// Stand-in for the recording server's statistics service, started as
//   mono RecordingServer.exe http://localhost:7563/ /path/to/storage
// and serving until the process is stopped.
using System;
using System.Threading;

namespace TaltaVo.Stubs.RecordingServer
{
    public class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: RecordingServer.exe <url> <storage folder>");
                Environment.Exit(2);
            }

            using (StatisticService.Open(args[0], args[1]))
            {
                Console.WriteLine("Recording server statistics stand-in at {0}, storage {1}", args[0], args[1]);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}

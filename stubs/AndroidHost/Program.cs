// The launcher as a program: plays the Android OS for the app built beside it, prints its screen, and reads screen
// commands from standard input, one a line (so they can be typed or fed from a file); prints the screen after each.

using System;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var host = new Host();
            try
            {
                Console.WriteLine("[host] starting the app (commands: " + string.Join(", ", Host.Commands) + ")");
                Console.Write(host.Start());
                string line;
                while (!host.IsClosed && (line = Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("//", StringComparison.Ordinal))
                        continue;
                    Console.WriteLine("> " + line);
                    Console.Write(host.Run(line));
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("[host] " + ex);
                return 1;
            }
            finally
            {
                if (host.IsStarted && !host.IsClosed)
                {
                    host.Shutdown();
                    Console.WriteLine("[host] end of input: the app was shut down");
                }
            }
            return 0;
        }
    }
}

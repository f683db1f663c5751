// Stand-in for the marketplace's web services: starts the server on 127.0.0.1 and the port given
// on the command line (8090 by default) and serves until Enter is pressed or the process ends.
using System;
using System.Threading;

namespace Marketplace
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            using (var server = new MarketplaceServer())
            {
                server.Start(port);
                Console.WriteLine("Marketplace stand-in listening on http://127.0.0.1:{0}/", port);
                if (Console.IsInputRedirected)
                    Thread.Sleep(Timeout.Infinite);
                Console.ReadLine();
            }
        }
    }
}

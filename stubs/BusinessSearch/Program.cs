// Stand-in for the business search service: starts BusinessSearchServer on 127.0.0.1 (port from
// the first argument, 8089 if none) with businesses.txt beside the program, until Enter is pressed.
using System;
using System.IO;

namespace StandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8089;
            using (var server = new BusinessSearchServer(port, Path.Combine(AppContext.BaseDirectory, "businesses.txt")))
            {
                Console.WriteLine("Business search stand-in: set YelpClient to " + server.Address + "v2/search ; Enter stops it.");
                Console.ReadLine();
            }
        }
    }
}

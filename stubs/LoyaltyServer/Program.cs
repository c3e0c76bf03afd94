// Stand-in for the loyalty server that ComboSpecificationClient calls: a console program on HttpListener.
using System;
using System.Threading;

namespace LoyaltyServer
{
    /// <summary>
    /// Starts LoyaltyServerStub on the prefix given, with the user name and password it accepts.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: mono LoyaltyServer.exe <prefix, e.g. http://127.0.0.1:5080/> <userName> <password>");
                return 2;
            }

            new LoyaltyServerStub(args[0], args[1], args[2]).Start();
            Console.WriteLine("Loyalty server stand-in listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}

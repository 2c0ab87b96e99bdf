using System;
using Obravel.Authorization.Steam;

namespace Obravel.Example
{
    public class Program
    {
        // Arguments: the Steam ID, the base64 encrypted ticket and the ticket's byte count.
        public static void Main(string[] args)
        {
            Console.WriteLine(new SteamOauth<object>().IsAvailable(null, args[0], args[1], args[2]));
        }
    }
}

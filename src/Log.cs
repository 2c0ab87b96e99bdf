/*
 * Writes formatted messages to standard error through one static method.
 */
using System;

namespace Obravel.Logger
{
    public static class Log
    {
        public static void e(string format, params object[] args)
        {
            Console.Error.WriteLine(format, args);
        }
    }
}

// The host's part of the start: loads StartMenu and passes a player's commands from stdin (see README).
using System;

namespace BrateRex.Example
{
    public static class Program
    {
        public static void Main()
        {
            var session = new Session(Console.Out);
            session.Start();
            string line;
            while ((line = Console.ReadLine()) != null && session.Run(line))
            {
            }
        }
    }
}

using System;
using QUARORIO.CP.SystemImpl;

namespace QUARORIO
{
    /// <summary>
    /// Starts the server, says what it loaded and runs until Enter is pressed.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            CPSystem system = new CPSystem();
            system.Start();
            foreach (string line in system.Describe())
                Console.WriteLine(line);

            Console.WriteLine("QUARORIO is running. Press Enter to stop.");
            Console.ReadLine();
            system.Shutdown();
        }
    }
}

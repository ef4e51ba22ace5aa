// Stand-in for the game (BF2.exe), a host program that is not rebuilt here. It records the
// command line and working folder it was started with in BF2.exe.run beside itself, prints them,
// and exits.
using System;
using System.IO;

class BF2
{
    static void Main(string[] args)
    {
        string run = string.Join(" ", args) + Environment.NewLine + Environment.CurrentDirectory + Environment.NewLine;
        File.WriteAllText(typeof(BF2).Assembly.Location + ".run", run);
        Console.Write(run);
    }
}

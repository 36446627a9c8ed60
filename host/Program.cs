// The start: plays the engine's part and no more. It builds the scene asked for, runs frames and reads commands from standard input.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        GameHost.Start(args.Length > 0 ? args[0] : "mainMenu");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            if (!GameHost.Execute(line)) break;
        }
        return 0;
    }
}

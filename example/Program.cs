using System;
using System.IO;

// Starts the game scene and plays the commands read from standard input, one a line, printing the screen after each.
public static class Program
{
    public static void Main(string[] args)
    {
        int data = Array.IndexOf(args, "--data");
        Session session = new Session(data >= 0 && data + 1 < args.Length ? args[data + 1] : null);
        Console.WriteLine(session.Run("scene game"));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            Console.WriteLine(session.Run(line));
            if (line.Trim() == "quit") return;
        }
        Console.WriteLine(session.Run("quit"));
    }
}

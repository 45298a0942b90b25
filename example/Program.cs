using System;

/// <summary>
/// Starts the game and plays it from commands on standard input, one a line (see README).
/// </summary>
public static class Program
{
    public static void Main()
    {
        Player.Boot();
        string line;
        while (!Player.Quitted && (line = Console.ReadLine()) != null)
        {
            try
            {
                Player.Execute(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e.Message);
            }
        }
        if (!Player.Quitted)
        {
            Player.Quit();
        }
    }
}

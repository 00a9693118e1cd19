using System;

/// <summary>
/// The start: builds the game's scene and runs the typed commands, one a line, from standard input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        var world = World.Build();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            world.Do(line);
        }
    }
}

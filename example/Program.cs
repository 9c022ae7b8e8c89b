// The host: builds the scene, then runs one typed command a line until input ends or the game quits,
// printing what the screen would show and a status line after each.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        var scene = new Scene();
        Console.WriteLine(scene.Status());
        string line;
        while (!Application.isQuitting && (line = Console.ReadLine()) != null)
        {
            scene.Execute(line);
            Console.WriteLine(scene.Status());
        }
    }
}

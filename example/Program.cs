// The host: builds the scene, then runs one typed command a line until input ends or the game quits,
// printing what the screen would show and a status line after each.
using System;
using System.Collections.Generic;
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
            try
            {
                scene.Execute(line);
            }
            catch (Exception e) when (e is FormatException || e is KeyNotFoundException)
            {
                Console.WriteLine("no such object or number in: " + line);
            }
            Console.WriteLine(scene.Status());
        }
    }
}

// The start: builds a scene, runs the engine stand-in's frames and takes the player's input from
// standard input, one command a line (see README.md).
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 1 || !Scenes.Build(args[0]))
        {
            Console.WriteLine("usage: example hospital|rhythm");
            return 2;
        }
        string line;
        while ((line = Console.ReadLine()) != null)
            Execute(line);
        Application.Quit();
        return 0;
    }

    /// <summary>
    /// wait SECONDS, click NAME, mouse X Y, press KEY or show.
    /// </summary>
    public static void Execute(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.Length == 0 ? "" : words[0])
            {
                case "":
                    break;
                case "wait":
                    Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "click":
                    Scenes.Click(words[1]);
                    break;
                case "mouse":
                    Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
                    break;
                case "press":
                    Input.Press(Enum.Parse<KeyCode>(words[1]));
                    Engine.Step();
                    break;
                case "show":
                    Console.WriteLine(Scenes.Show());
                    break;
                default:
                    Console.WriteLine("unknown command: " + line);
                    break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            Console.WriteLine("can't read: " + line);
        }
    }
}

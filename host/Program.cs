// The start: does Unity's part. Builds the scene, activates it and runs frames until
// Application.Quit, the line "quit" or the end of input; every other typed line goes to the in-app
// terminal as the user would type it, and what the terminal logs is printed.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        bool endOfInput = false;
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                lines.Enqueue(line);
            }
            endOfInput = true;
        });
        reader.IsBackground = true;
        reader.Start();

        Engine.Reset();
        SceneBuilder.Build();
        Engine.Activate();
        while (!Engine.QuitRequested)
        {
            Engine.Frame();
            Thread.Sleep(15);
            while (lines.TryDequeue(out string line))
            {
                if (line.Trim() == "quit")
                {
                    Application.Quit();
                    break;
                }
                CommandTerminal.Terminal.SubmitLine(line);
            }
            if (endOfInput && lines.IsEmpty)
            {
                Application.Quit();
            }
        }
        Engine.Frame();
    }
}

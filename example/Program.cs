using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Example
{
    /// <summary>The host's part: builds each scene in code, runs the frame loop in real time and
    /// takes typed commands as the player's input (see README).</summary>
    public static class Program
    {
        public static void Main()
        {
            // UTF-8 output lets non-ASCII text, such as the Arabic option, print correctly.
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            Scenes.Register();
            Engine.LoadScene("Splash");
            BlockingCollection<string> input = new BlockingCollection<string>();
            // Reads the console on its own thread so a pending ReadLine never stalls frames. Being
            // a background thread, it does not keep the process alive. At end of input
            // CompleteAdding lets the loop exit.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) input.Add(line);
                input.CompleteAdding();
            }) { IsBackground = true }.Start();

            Stopwatch clock = Stopwatch.StartNew();
            double next = 0;
            while (true)
            {
                if (input.TryTake(out string command, 0))
                {
                    if (!Commands.Execute(command)) break;
                    // Restarts the schedule after a command, so frames missed while it ran are not
                    // replayed in a burst.
                    next = clock.Elapsed.TotalSeconds;
                    continue;
                }
                if (input.IsCompleted) break;
                if (clock.Elapsed.TotalSeconds >= next)
                {
                    Engine.Frame();
                    // Advances from the previous deadline rather than from now, so a late frame is
                    // followed by catch-up frames.
                    next += Engine.FrameTime;
                }
                else Thread.Sleep(1);
            }
            // Reached only through "quit" or the end of input.
            PlayerPrefs.Save();
        }
    }
}

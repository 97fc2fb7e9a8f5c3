// Does the script host's part: creates PhoneNotify, ticks it about 30 times a second and prints
// each frame that the stand-in screen was asked to draw. Typed lines: pause, the name of an IS_
// native, quit.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using System.Threading;
using GTA;
using GTA.Native;
using GTA.UI;

class Program
{
    static readonly Hash[] Toggled = { Hash.IS_CUTSCENE_PLAYING, Hash.IS_PLAYER_SWITCH_IN_PROGRESS,
        Hash.IS_SCREEN_FADED_OUT, Hash.IS_SCREEN_FADING_OUT };

    static void Main()
    {
        PhoneNotify script = new PhoneNotify();
        ConcurrentQueue<string> typed = new ConcurrentQueue<string>();
        // ReadLine blocks, so input is read on its own thread and handed over through the queue.
        // As a background thread it does not keep the process alive after Main returns.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) typed.Enqueue(line.Trim());
            // End of input counts as quit, so piped input ends the run instead of looping forever.
            typed.Enqueue("quit");
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        string previous = "";
        while (true)
        {
            string command;
            while (typed.TryDequeue(out command))
            {
                // Abort is raised before returning so the script's Aborted handlers run.
                if (command == "quit") { script.Abort(); return; }
                if (command == "pause") Game.IsPaused = !Game.IsPaused;
                foreach (Hash hash in Toggled)
                    if (command == hash.ToString()) Function.Answers[hash] = !Function.Call<bool>(hash);
            }

            double now = clock.Elapsed.TotalSeconds;
            // Wall-clock seconds since the previous tick, about 0.033 with the 33 ms sleep plus
            // the work done.
            Game.LastFrameTime = (float)(now - last);
            last = now;
            script.RaiseTick();
            string frame = Describe();
            // Cleared only after Describe, so each frame holds just what one tick drew.
            Screen.Frame.Clear();
            Function.Sounds.Clear();
            // An unchanged frame prints nothing.
            if (frame != previous)
            {
                Console.Write(now.ToString("0.000") + " s" + (frame.Length > 0 ? "\n" + frame : ": nothing drawn\n"));
                previous = frame;
            }
            Thread.Sleep(33);
        }
    }

    static string Describe()
    {
        StringBuilder sb = new StringBuilder();
        foreach (object element in Screen.Frame)
        {
            ContainerElement box = element as ContainerElement;
            TextElement text = element as TextElement;
            // Anything that is not a ContainerElement is taken to be a TextElement.
            if (box != null)
                sb.AppendFormat("  rectangle {0} size {1} {2}\n", box.Position, box.Size, box.Color);
            else
                sb.AppendFormat("  text \"{0}\" {1} scale {2} {3} {4} shadow {5}\n", text.Caption, text.Position,
                    text.Scale, text.Color, text.Alignment, text.Shadow);
        }
        foreach (string sound in Function.Sounds) sb.AppendFormat("  sound {0}\n", sound);
        return sb.ToString();
    }
}

using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

/// <summary>
/// The engine's host: makes the scenes, loads "intro", runs 30 frames a second of real time and
/// turns the keys typed in the terminal into key presses.
/// </summary>
public static class Program {
    public static void Main() {
        Scenes.Register();
        Engine.Load("intro");
        var clock = Stopwatch.StartNew();
        for (var frames = 1L; ; frames++) {
            while (Console.KeyAvailable) {
                var key = Console.ReadKey(true).Key;
                if (key == ConsoleKey.Escape) {
                    return;
                }
                Engine.Press(key switch {
                    ConsoleKey.LeftArrow => KeyCode.LeftArrow,
                    ConsoleKey.RightArrow => KeyCode.RightArrow,
                    ConsoleKey.UpArrow => KeyCode.UpArrow,
                    ConsoleKey.Enter => KeyCode.Return,
                    ConsoleKey.P => KeyCode.P,
                    ConsoleKey.O => KeyCode.O,
                    >= ConsoleKey.D1 and <= ConsoleKey.D9 => KeyCode.Alpha1 + (key - ConsoleKey.D1),
                    _ => KeyCode.None,
                });
            }
            Engine.Frame();
            var ahead = frames * 1000 / 30 - clock.ElapsedMilliseconds;
            if (ahead > 0) {
                Thread.Sleep((int) ahead);
            }
        }
    }
}

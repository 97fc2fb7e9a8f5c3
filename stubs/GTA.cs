// Stand-in for the script host's API (version 3), which runs only inside the game: the Script
// base class, whose events the host raises, and the game state that the host sets.
using System;

namespace GTA
{
    public abstract class Script
    {
        public event EventHandler Tick;
        public event EventHandler Aborted;

        // The host raises one frame's Tick.
        public void RaiseTick()
        {
            if (Tick != null) Tick(this, EventArgs.Empty);
        }

        public void Abort()
        {
            if (Aborted != null) Aborted(this, EventArgs.Empty);
        }
    }

    public static class Game
    {
        public static bool IsPaused { get; set; }
        // The seconds that the last frame took.
        public static float LastFrameTime { get; set; }
    }
}

// Stand-in for the script host's API (version 3), which runs only inside the game: natives
// answer from state that the host sets, and played sounds are kept for the host to read.
using System.Collections.Generic;

namespace GTA.Native
{
    public enum Hash
    {
        IS_CUTSCENE_PLAYING,
        IS_PLAYER_SWITCH_IN_PROGRESS,
        IS_SCREEN_FADED_OUT,
        IS_SCREEN_FADING_OUT,
        PLAY_SOUND_FRONTEND
    }

    public static class Function
    {
        // What each native answers, set by the host; one not in here answers false.
        public static readonly Dictionary<Hash, bool> Answers = new Dictionary<Hash, bool>();
        // "sound / sound set" of each PLAY_SOUND_FRONTEND, read and cleared by the host.
        public static readonly List<string> Sounds = new List<string>();

        public static T Call<T>(Hash hash, params object[] arguments)
        {
            bool answer;
            Answers.TryGetValue(hash, out answer);
            return (T)(object)answer;
        }

        public static void Call(Hash hash, params object[] arguments)
        {
            if (hash == Hash.PLAY_SOUND_FRONTEND) Sounds.Add(arguments[1] + " / " + arguments[2]);
        }
    }
}

// Stand-in for the platform client's C# binding (no client on these machines): a local client that keeps the achievements
// and stats set during the run and reports them; it fetches nothing and sends nothing.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        public static readonly HashSet<string> Achievements = new HashSet<string>();
        public static readonly Dictionary<string, int> Stats = new Dictionary<string, int>();

        public static bool SetAchievement(string name)
        {
            if (Achievements.Add(name)) UnityEngine.Debug.Log("[platform stand-in] achievement unlocked: " + name);
            return true;
        }
        public static bool GetStat(string name, out int data) { Stats.TryGetValue(name, out data); return true; }
        public static bool SetStat(string name, int data)
        {
            Stats[name] = data;
            UnityEngine.Debug.Log("[platform stand-in] stat set: " + name + " = " + data);
            return true;
        }
    }

    public struct GameOverlayActivated_t { }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(); }
    }
}

/*
 * Economy config read once, on first access to Instance, from the app's GameConfig data.
 */
using System.Collections.Generic;

namespace Engine
{
    /// <summary>The game's economy from Resources/GameConfig.json: level table and bets.</summary>
    public class GameConfig
    {
        static GameConfig instance;

        public static GameConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = JsonFields.Read<GameConfig>(Util.LoadDeserializedConfigObjectFromApp("GameConfig"));
                }
                return instance;
            }
        }

        public double StartingCredits;
        public double DailyBonusMinuteDuration;
        public List<Level> Levels = new List<Level>();
        public List<MachineBets> MachineBets = new List<MachineBets>();

        public Level GetLevel(int levelNum)
        {
            // FindLast takes the last matching entry, so with levels 1, 5 and 10 listed in order,
            // 7 yields level 5; a number below all of them falls back to the first entry.
            return Levels.FindLast(l => l.LevelNum <= levelNum) ?? Levels[0];
        }

        public List<Bet> GetBetsForLevel(int level)
        {
            // Skips levels without bets: with level 1 holding bets and level 5 none, level 7 gets
            // level 1's bets.
            return Levels.FindLast(l => l.LevelNum <= level && l.Bets.Count > 0).Bets;
        }
    }

    public class MachineBets
    {
        public string Name;
        public List<Bet> Bets = new List<Bet>();
    }
}

using System.Collections.Generic;

namespace Engine
{
    /// <summary>A machine's own settings; its level rows (LevelNum and Bets) override the global bets.</summary>
    public class SlotConfig
    {
        public string Name;
        public List<Level> Levels = new List<Level>();

        public List<Bet> GetBetsForLevel(int level)
        {
            var row = Levels.FindLast(l => l.LevelNum <= level && l.Bets.Count > 0);
            return row != null ? row.Bets : null;
        }
    }
}

using System.Collections.Generic;

namespace Engine
{
    /// <summary>A row of the level table in GameConfig.json.</summary>
    public class Level
    {
        public int LevelNum;
        // Total Exp needed to reach this level.
        public double Exp;
        // Credits of the timed bonus at this level.
        public double BonusCredits;
        public double LowBalanceThreshold0;
        public double WinPointsOnCollect;
        // Listed on the rows where the bets change.
        public List<Bet> Bets = new List<Bet>();
    }
}

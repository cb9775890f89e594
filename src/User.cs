using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Tournaments;

namespace Engine
{
    /// <summary>The player's saved state (User.json through JsonFields).</summary>
    public class User
    {
        public event Action<double, double> OnCreditsChanged;

        private double credits;

        public double Credits
        {
            get { return credits; }
            set
            {
                double old = credits;
                credits = value;
                if (OnCreditsChanged != null)
                {
                    OnCreditsChanged(old, value);
                }
            }
        }

        public string UserID;
        public double Exp;
        public int LevelNum = 1;
        public Dictionary<string, Resource> Resources = new Dictionary<string, Resource>();
        public Dictionary<string, DateTime> Dates = new Dictionary<string, DateTime>();
        public Dictionary<string, int> Experiments = new Dictionary<string, int>();
        // Set by UserManager.SetExperimentOverrideAdmin; they win over Experiments.
        public Dictionary<string, int> ExperimentOverrides = new Dictionary<string, int>();
        // The lobby showing this session; -1 while a new user is in the first one (not saved).
        [XmlIgnore]
        public int CurrentLobby;
        public bool LobbyPositionSaved;
        public double LastLobbyPosition;
        public List<string> FeaturedMachines = new List<string>();
        public List<string> MachinesPendingUnlock = new List<string>();
        public bool IsFBUser;
        public DateTime LastCollection;
        public double DailyBonusMinuteDuration;
        public double DailyBonusCreditBuff;
        public TournamentCollection TournamentCollection = new TournamentCollection();

        [XmlIgnore]
        public BundleConfig LastBundleConfig;

        public Level Level
        {
            get { return GameConfig.Instance.GetLevel(LevelNum); }
        }

        /// <summary>The named resource; a zero one is added when missing, as callers assign to it.</summary>
        public Resource GetResource(string name)
        {
            Resource resource;
            if (!Resources.TryGetValue(name, out resource))
            {
                resource = new Resource { Name = name };
                Resources[name] = resource;
            }
            return resource;
        }

        public void SetResource(string name, double count)
        {
            GetResource(name).Count = count;
        }

        /// <summary>Adds the given resource's Count to the user's.</summary>
        public void UpdateResource(Resource delta)
        {
            GetResource(delta.Name).Count += delta.Count;
        }

        public DateTime? GetDate(string name)
        {
            DateTime date;
            return Dates.TryGetValue(name, out date) ? date : (DateTime?)null;
        }

        public void SetDate(string name, DateTime date)
        {
            Dates[name] = date;
        }

        /// <summary>Raises LevelNum while Exp reaches the next level's; one level at most unless allLevels.</summary>
        public void CheckLevelUp(bool allLevels)
        {
            Level next;
            while ((next = GameConfig.Instance.Levels.Find(l => l.LevelNum == LevelNum + 1)) != null && Exp >= next.Exp)
            {
                LevelNum++;
                if (!allLevels)
                {
                    break;
                }
            }
        }

        /// <summary>Grants the timed bonus (the level's credits plus the buff) and restarts its timer.</summary>
        public Resource CollectBonus()
        {
            var granted = new Resource { Name = "Credits", Count = Level.BonusCredits + DailyBonusCreditBuff };
            Credits += granted.Count;
            LastCollection = DateTime.Now;
            return granted;
        }

        public void GrantWinPoints(double amount)
        {
            UpdateResource(new Resource { Name = "WinPoints", Count = amount });
        }

        /// <summary>State of a brand new player; managed marks one in the managed up/down economy.</summary>
        public void SetupNewUser(bool managed)
        {
            CurrentLobby = -1;
            LevelNum = 1;
            SetResource("ManagedUser", managed ? 1 : 0);
            SetDate("Created", DateTime.Now);
        }
    }
}

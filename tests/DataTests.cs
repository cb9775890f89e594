/*
 * Checks the data layer without starting the lobby: user save and reload, variant picking,
 * one-time user mods, the level table and the collect bonus. Json swaps single quotes for double
 * ones so the literals need no escaping.
 */
using System;
using System.IO;
using System.Text;
using Engine;
using Xunit;

public class DataTests : LobbyTest
{
    /// <summary>
    /// Variant 0 names every entry A and variant 1 names B; AssertPicked checks only each list's
    /// first entry.
    /// </summary>
    internal const string TwoVariants = "{'BundleVariants':[[{'Name':'A','Level':3}],[{'Name':'B','Level':5},{'Name':'C','Level':5}]]," +
        "'LobbyLayoutVariants':[[{'LobbyItems':[{'Name':'A'}]}],[{'LobbyItems':[{'Name':'B'}]}]]," +
        "'VIPLoungeConfigsVariants':[[{'MachineName':'A'}],[{'MachineName':'B'}]]}";

    internal static Stream Json(string json)
    {
        return new MemoryStream(Encoding.UTF8.GetBytes(json.Replace('\'', '"')));
    }

    internal static void AssertPicked(string name, BundleConfig config)
    {
        Assert.Equal(name, config.Bundles[0].Name);
        Assert.Equal(name, config.LobbyLayouts[0].LobbyItems[0].Name);
        Assert.Equal(name, config.VIPLoungeConfigs[0].MachineName);
    }

    [Fact]
    public void SavedUserComesBack()
    {
        var when = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        var saved = SaveUser(u => { u.Credits = 4321; u.SetResource("VIPPoints", 150); u.SetDate("LastDailyBonus", when); u.LastCollection = when; });
        // DateTime equality compares ticks only, so the date checks pass even if the loaded Kind
        // is not Utc.
        UserManager.Instance.Load();
        Assert.NotSame(saved, User);
        Assert.Equal(saved.UserID, User.UserID);
        Assert.Equal(4321, User.Credits);
        Assert.Equal(150, User.GetResource("VIPPoints").Count);
        Assert.Equal(when, User.GetDate("LastDailyBonus"));
        Assert.Equal(when, User.LastCollection);
    }

    [Theory]
    [InlineData(1, "B")]
    [InlineData(0, "A")]
    [InlineData(5, "A")]
    [InlineData(-1, "A")]
    public void VariantPicksItsListsUnknownGivesFirst(int variant, string expected)
    {
        // 5 and -1 lie outside the two variants, and the expected A means such a variant falls
        // back to the first.
        var config = new BundleConfig(Json(TwoVariants));
        config.BundleVariants.SetVariant(variant);
        config.LobbyLayoutVariants.SetVariant(variant);
        config.VIPLoungeConfigsVariants.SetVariant(variant);
        AssertPicked(expected, config);
    }

    [Fact]
    public void UserModAppliesOnce()
    {
        var user = SaveUser(u => { u.Credits = 10000; u.SetResource("VIPPoints", 100); u.SetResource("Gems", 2); });
        var mod = "{'Version':1,'Absolutes':[{'Name':'Credits','Count':500},{'Name':'VIPPoints','Count':7}]," +
            "'Deltas':[{'Name':'Credits','Count':50},{'Name':'Gems','Count':3}]}";
        // Absolutes come first: Credits is set to 500 and then raised by 50 to 550, and Gems goes
        // 2 + 3 = 5; the same Version run again returns false and changes nothing.
        Assert.True(new UserMod(Json(mod)).TryExecuteMod(user));
        Assert.False(new UserMod(Json(mod)).TryExecuteMod(user));
        Assert.Equal(550, user.Credits);
        Assert.Equal(7, user.GetResource("VIPPoints").Count);
        Assert.Equal(5, user.GetResource("Gems").Count);
    }

    [Theory]
    [InlineData(999, true, 1)]
    [InlineData(1000, false, 2)]
    [InlineData(5000, false, 2)]
    [InlineData(5000, true, 4)]
    [InlineData(1e9, true, 10)]
    public void LevelUpFollowsGameConfigTable(double exp, bool allLevels, int level)
    {
        // At 5000 exp, allLevels false gives 2 but true gives 4, so without it a call climbs one
        // level; 1e9 stops at 10.
        var user = new User { Exp = exp };
        user.CheckLevelUp(allLevels);
        Assert.Equal(level, user.LevelNum);
    }

    [Fact]
    public void CollectBonusGrantsLevelBonusPlusBuff()
    {
        var user = new User { LevelNum = 3, Credits = 1000, DailyBonusCreditBuff = 50 };
        // Level 3 with a buff of 50 is expected to grant 750, so 1000 becomes 1750.
        Assert.Equal(750, user.CollectBonus().Count);
        Assert.Equal(1750, user.Credits);
        Assert.InRange(DateTime.Now - user.LastCollection, TimeSpan.Zero, TimeSpan.FromMinutes(1));
    }
}

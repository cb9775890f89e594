/*
 * Unit checks for Util helpers: credit formatting and parsing, edit distance, moving notification
 * times into the day, VIP tiers, bet fallback, bundle experiment priority, unlock tokens, config
 * version comparison and card sizes. Most run without starting the lobby, though the base class
 * still prepares the data folder and server.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Engine;
using Xunit;

public class UtilTests : LobbyTest
{
    public UtilTests()
    {
        // Fixes the separators to comma and dot, which the expected strings depend on.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    }

    /// <summary>
    /// 1500 with thousands is 1.5K, rounded to 2K under NoDecimals; OptionalDecimals drops decimals
    /// that round to zero, so 3004 is 3K but 3250 is 3.25K; with millions off 2500000 stays 2,500K;
    /// NoDecimalsOverMillion keeps two decimals only below a million.
    /// </summary>
    [Theory]
    [InlineData(1234.567, false, false, "ShowDecimals", "1,234.57")]
    [InlineData(999, true, true, "ShowDecimals", "999.00")]
    [InlineData(1234.5, false, false, "NoDecimals", "1,235")]
    [InlineData(1500, true, true, "NoDecimals", "2K")]
    [InlineData(3004, true, false, "OptionalDecimals", "3K")]
    [InlineData(3250, true, false, "OptionalDecimals", "3.25K")]
    [InlineData(2500000, true, true, "OptionalDecimals", "2.50M")]
    [InlineData(2500000, true, false, "OptionalDecimals", "2,500K")]
    [InlineData(2500000.4, false, false, "NoDecimalsOverMillion", "2,500,000")]
    [InlineData(999999.5, false, false, "NoDecimalsOverMillion", "999,999.50")]
    [InlineData(2500000, false, true, "NoDecimalsOverMillion", "2.50M")]
    public void CreditFormatScalesAndRounds(double value, bool thousands, bool millions, string decimals, string expected)
    {
        Assert.Equal(expected, Util.CreditFormat(value, thousands, millions, Enum.Parse<Util.DecimalFormat>(decimals)));
    }

    [Fact]
    public void ParseCreditFormatRoundTrips()
    {
        Assert.Equal(1234567.89, Util.ParseCreditFormat(Util.CreditFormat(1234567.89, false, false, Util.DecimalFormat.ShowDecimals)));
    }

    /// <summary>
    /// A null string counts as empty, so its distance is the other string's length.
    /// </summary>
    [Theory]
    [InlineData("", "abc", 3)]
    [InlineData("abc", null, 3)]
    [InlineData("kitten", "sitting", 3)]
    [InlineData("flaw", "lawn", 2)]
    [InlineData("same", "same", 0)]
    public void LevenshteinDistance(string a, string b, int distance)
    {
        Assert.Equal(distance, Util.CalcLevenshteinDistance(a, b));
    }

    /// <summary>
    /// Each local time goes through UTC and back; 08:00 to 22:59 is kept, earlier times move later
    /// the same morning, and 23:10 moves to 08:10 the next day, written 1.08:10.
    /// </summary>
    [Theory]
    [InlineData("05:30", "08:30")]
    [InlineData("07:59", "08:59")]
    [InlineData("08:00", "08:00")]
    [InlineData("22:59", "22:59")]
    [InlineData("23:10", "1.08:10")]
    public void EnsureGoodTimingMovesNightIntoMorning(string local, string expected)
    {
        var day = new DateTime(2024, 1, 17);
        var result = Util.EnsureGoodTiming(Util.ConvertToUTC(day + TimeSpan.Parse(local)));
        Assert.Equal(day + TimeSpan.Parse(expected), Util.ConvertToLocal(result));
    }

    /// <summary>
    /// A ninth byte leaves the result unchanged and a single byte gives 0, so only complete
    /// four-byte groups count.
    /// </summary>
    [Theory]
    [InlineData(new byte[] { 1, 0, 0, 0, 2, 0, 0, 0 }, 298u)]
    [InlineData(new byte[] { 1, 0, 0, 0, 2, 0, 0, 0, 9 }, 298u)]
    [InlineData(new byte[] { 7 }, 0u)]
    public void ModBytesReadsWholeWords(byte[] bytes, uint expected)
    {
        Assert.Equal(expected, Util.ModBytes(bytes, 1000));
    }

    [Theory]
    [InlineData(0, 0)]
    [InlineData(99, 0)]
    [InlineData(100, 1)]
    [InlineData(499, 1)]
    [InlineData(500, 2)]
    [InlineData(2000, 3)]
    [InlineData(1e6, 3)]
    public void VIPTierAtBoundaries(double points, int tier)
    {
        // The config thresholds are asserted first so the boundary cases hold; all three tier
        // calculations must agree.
        var tiers = PlatformConstants.GetConfig<VIPConfig>().Tiers;
        Assert.Equal(new double[] { 0, 100, 500, 2000 }, tiers.Select(t => t.PointRequirement));
        var user = new User();
        user.SetResource("VIPPoints", points);
        Assert.Equal(tier, Util.CalculateVIPTierByPoints(points));
        Assert.Equal(tier, user.CalculateVIPTier(tiers));
        Assert.Equal(tier, user.CalculateVIPTier());
    }

    [Theory]
    [InlineData(1, "HighRollerSlot", 3, "5")]
    [InlineData(5, "HighRollerSlot", 3, "10000,25000,50000")]
    [InlineData(5, "Lucky7", 4, "25,50,100")]
    public void GetBetsFallsBackSlotThenMachineThenLevel(int slotRow, string machine, int level, string expected)
    {
        // The slot has one bet of 5; its row at level 1 applies at level 3, while a row at level 5
        // falls back to the machine's or the level's bets.
        var slot = new SlotConfig { Name = machine, Levels = { new Level { LevelNum = slotRow, Bets = { new Bet { Amount = 5 } } } } };
        Assert.Equal(expected, string.Join(",", Util.GetBets(level, slot).Select(b => b.Amount)));
    }

    /// <summary>
    /// NewStartingMachine3 picks variant B at level 5, but adding DDEcon returns to A;
    /// DDLobbyLayout picks B only with DDEcon; LobbyUnlock drops every bundle to level 1.
    /// </summary>
    [Theory]
    [InlineData("", "A", 3)]
    [InlineData("NewStartingMachine3=1", "B", 5)]
    [InlineData("DDEcon=1,DDLobbyLayout=1", "B", 5)]
    [InlineData("DDEcon=1,NewStartingMachine3=1", "A", 3)]
    [InlineData("DDLobbyLayout=1", "A", 3)]
    [InlineData("NewStartingMachine3=1,LobbyUnlock=1", "B", 1)]
    public void BundleExperimentsPriority(string experiments, string picked, int level)
    {
        UserManager.Instance.Load();
        foreach (var e in experiments.Split(',', StringSplitOptions.RemoveEmptyEntries))
            User.Experiments[e.Split('=')[0]] = int.Parse(e.Split('=')[1]);
        var config = new BundleConfig(DataTests.Json(DataTests.TwoVariants));
        Util.SetBundleExperiments(config);
        DataTests.AssertPicked(picked, config);
        Assert.All(config.Bundles, b => Assert.Equal(level, b.Level));
    }

    [Fact]
    public void UnlockTokenHandlerRunsOnce()
    {
        UserManager.Instance.Load();
        int completed = 0;
        // Creating the handler marks the machine pending; without tokens a call does nothing, and
        // with two tokens only one call completes and spends one token.
        var handler = Util.CreateMachinePurchaseHandler(new BundleDescription { Name = "Lucky7" }, () => completed++);
        Assert.Contains("Lucky7", User.MachinesPendingUnlock);
        handler();
        Assert.Equal(0, completed);
        User.SetResource("MachineUnlockToken", 2);
        handler();
        handler();
        Assert.Equal(1, completed);
        Assert.True(Util.WasMachinePurchased("Lucky7"));
        Assert.Empty(User.MachinesPendingUnlock);
        Assert.Equal(1, User.GetResource("MachineUnlockToken").Count);
    }

    [Theory]
    [InlineData(2, 1, true)]
    [InlineData(1, 1, false)]
    [InlineData(1, 2, false)]
    [InlineData(0, null, true)]
    [InlineData(-1, null, false)]
    public void ConfigVersionCompare(int? left, int? right, bool newer)
    {
        // A null version builds no config and a negative one builds a config without FileVersion,
        // which reads as -1; versions are stored as long, the integer type MiniJSON yields.
        Func<int?, Dictionary<string, object>> config = v => v == null ? null
            : v < 0 ? new Dictionary<string, object>() : new Dictionary<string, object> { { "FileVersion", (long)v } };
        Assert.Equal(left ?? -1, Util.GetVersionFromObject(config(left)));
        // Version 0 counts as newer than no config, while a config without a version does not.
        Assert.Equal(newer, Util.IsNewerVersionThan(config(left), config(right)));
    }

    [Theory]
    [InlineData("Lucky", CardSize.Tall)]
    [InlineData("Lucky7", CardSize.Single)]
    [InlineData("Gold", CardSize.Regular)]
    public void CardSizeMatchesExactName(string machine, CardSize size)
    {
        // Sizes match whole names only: Lucky does not take Lucky7's size, and a name not in the
        // layout gets Regular. The private method is reached by reflection.
        var config = new BundleConfig(DataTests.Json("{'LobbyLayoutVariants':[[{'LobbyItems':[{'Name':'Lucky7','Size':'Single'},{'Name':'Lucky','Size':'Tall'}]}]]}"));
        var method = typeof(Util).GetMethod("GetMachineCardSizeForBundle", BindingFlags.NonPublic | BindingFlags.Static);
        Assert.Equal(size, method.Invoke(null, new object[] { machine, config }));
    }

    [ReadOnlyInEditor] public int Marked;

    [Fact]
    public void ReadOnlyInEditorMarksAFieldForTheInspector()
    {
        Assert.IsAssignableFrom<UnityEngine.PropertyAttribute>(typeof(UtilTests).GetField("Marked").GetCustomAttribute<ReadOnlyInEditor>());
    }
}

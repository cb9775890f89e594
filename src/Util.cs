/*
 * Static helpers for a Unity slot-game client: number and credit formatting, UTC/local/Pacific
 * time conversion, JSON config loading from the web, app resources or disk, platform and ad-config
 * checks, bet lookup, shake tweens, machine-unlock tokens and hashing into buckets. The main flow
 * is TryDownloadBundleAndDependencies, a coroutine that fetches a remote bundle config and
 * compares its version with the user's current one. It downloads any lobby cards the new layouts
 * need into the two static card maps and onto disk, and only then calls PromoteBundleToCurrent.
 * That call installs the config on the user, reapplies SetBundleExperiments and saves the raw
 * bytes. Most helpers read or change the shared UserManager.Instance.User, so they need a
 * logged-in user.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using MiniJSON;
using Holoville.HOTween;
using UnityEngine;

internal class Util
{
    /// <summary>
    /// Format provider with a comma group separator and zero decimal digits, fixed whatever the
    /// current culture is; callers pass it to ToString or string.Format.
    /// </summary>
    public static NumberFormatInfo NFI = new NumberFormatInfo
                                         {
                                             NumberGroupSeparator = ",",
                                             NumberDecimalDigits = 0
                                         };

    /// <summary>
    /// Shared cache of downloaded regular-size lobby card textures, keyed by bundle name.
    /// TryDownloadBundleAndDependencies fills it and reads it to skip cards it already has.
    /// </summary>
    public static Dictionary<string, Texture2D> RemoteLobbyCardMap = new Dictionary<string, Texture2D>();
    /// <summary>
    /// Deluxe-size counterpart of RemoteLobbyCardMap, holding asset bundles instead of textures
    /// under the same bundle-name keys.
    /// </summary>
    public static Dictionary<string, AssetBundle> RemoteDeluxeLobbyCardMap = new Dictionary<string, AssetBundle>();

    public static Color GetColor(int r, int g, int b, int a = 255)
    {
        // Maps 0–255 channel values onto Unity's 0–1 range without clamping, e.g. (255, 128, 0)
        // gives (1, 0.502, 0, 1) and 300 would give a channel above 1.
        return new Color(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f);
    }

    /// <summary>
    /// Classic dynamic-programming edit distance, costing O(len(a)*len(b)) in time and memory. If
    /// either string is null or empty it returns the other string's length.
    /// </summary>
    public static int CalcLevenshteinDistance(string a, string b)
    {
        if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b))
        {
            // The null coalescing lets a null string count as length zero, so ("", "abc") and
            // (null, "abc") both give 3.
            return (a ?? string.Empty).Length + (b ?? string.Empty).Length;
        }

        int lengthA = a.Length;
        int lengthB = b.Length;
        var distances = new int[lengthA + 1, lengthB + 1];
        // Row 0 and column 0 hold the cost of turning a prefix into an empty string: i deletions
        // or j insertions.
        for (int i = 0; i <= lengthA; distances[i, 0] = i++) { }
        for (int j = 0; j <= lengthB; distances[0, j] = j++) { }

        for (int i = 1; i <= lengthA; i++)
        {
            for (int j = 1; j <= lengthB; j++)
            {
                int cost = b[j - 1] == a[i - 1] ? 0 : 1;
                // Each cell takes the cheapest of a deletion, an insertion, or a
                // match/substitution, e.g. "kitten" to "sitting" ends at 3.
                distances[i, j] = Math.Min(Math.Min(distances[i - 1, j] + 1, distances[i, j - 1] + 1), distances[i - 1, j - 1] + cost);
            }
        }
        return distances[lengthA, lengthB];
    }


    public static void LogHandler(string msg, Engine.Logger.LogLevel logLevel = Engine.Logger.LogLevel.Info)
    {
        switch (logLevel)
        {
            case Engine.Logger.LogLevel.Info:
                Debug.Log(msg);
                break;
            case Engine.Logger.LogLevel.Warning:
                Debug.LogWarning(msg);
                break;
            case Engine.Logger.LogLevel.Error:
                Debug.LogError(msg);
                break;
            default:
                // Any value outside the three handled levels is still logged, as an error naming
                // the level.
                Debug.LogError("No matching LogLevel: " + logLevel);
                break;
        }
    }

    public enum DecimalFormat
    {
        NoDecimals,
        OptionalDecimals,
        NoDecimalsOverMillion,
        ShowDecimals
    }

    /// <summary>
    /// Scales before choosing decimals, so the decimal rule sees the reduced value. For example,
    /// 2,500,000 with roundToMillions and ShowDecimals becomes 2.5 with "M" and prints "2.50M".
    /// With OptionalDecimals and roundToThousands, 3000 becomes 3 and prints "3K".
    /// </summary>
    public static string CreditFormat(double value, bool roundToThousands, bool roundToMillions, DecimalFormat decimals)
    {
        string indicator = string.Empty;
        // Millions take priority; thousands scaling applies only when millions scaling is off or
        // the value is below one million, so a value is never divided twice.
        if (roundToMillions && value >= 1000000)
        {
            indicator = "M";
            value /= 1000000;
        }
        else if (roundToThousands && value >= 1000)
        {
            indicator = "K";
            value /= 1000;
        }

        bool showDecimals = true;
        switch (decimals)
        {
            case DecimalFormat.NoDecimals:
                showDecimals = false;
                break;
            case DecimalFormat.NoDecimalsOverMillion:
                // This compares the value after any scaling, so it only drops decimals when
                // millions scaling did not run, e.g. 2,000,000.5 with roundToMillions false prints
                // "2,000,001".
                if (value > 1000000)
                {
                    showDecimals = false;
                }
                break;
            case DecimalFormat.OptionalDecimals:
                // A fractional part under 0.01 counts as whole, so 12.004 prints "12" while 12.5
                // prints "12.50"; Abs covers negative values, whose remainder is negative.
                if (Math.Abs(value % 1) < 0.01)
                {
                    showDecimals = false;
                }
                break;
        }

        // The custom pattern groups thousands and uses the current culture's separators, because
        // no format provider is passed here.
        return string.Format(showDecimals ? "{0:#,###0.00}{1}" : "{0:#,###0}{1}", value, indicator);
    }

    public static double ParseCreditFormat(string value)
    {
        // Removes every comma one at a time so "1,234,567" becomes "1234567"; a null string throws
        // at Contains.
        while (value.Contains(","))
        {
			int foundCommaAtLocation = value.IndexOf(",");
			value = value.Remove(foundCommaAtLocation,1);
        }
        // Double.Parse uses the current culture and throws on any remaining non-numeric text, such
        // as a "K" or "M" suffix.
        return Double.Parse(value);
    }

    public static GameObject InstantiateOnParent(GameObject original, Transform parentTransform)
    {
        // The local position is read right after instantiation, before reparenting, so the clone
        // can take the prefab's local offset under the new parent.
        GameObject obj = UnityEngine.Object.Instantiate(original);
        var position = obj.transform.localPosition;

        // Assigning transform.parent keeps the world position, which changes localPosition; the
        // saved value is written back after the scale is reset to one.
        obj.transform.parent = parentTransform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = position;

        return obj;
    }

    public static DateTime? ToPST(DateTime? utc)
    {
        return utc.HasValue ? ToPST(utc.Value) : (DateTime?)null;
    }

    /// <summary>
    /// The input is relabelled as UTC whatever its Kind, then converted with the IANA zone id,
    /// which includes daylight-saving rules.
    /// </summary>
    public static DateTime ToPST(DateTime utc)
    {
        var time = DateTime.SpecifyKind(utc, DateTimeKind.Utc);
        try
        {
            time = TimeZoneInfo.ConvertTimeFromUtc(time, TimeZoneInfo.FindSystemTimeZoneById("America/Los_Angeles"));
        }
        catch (TimeZoneNotFoundException)
        {
            // If that zone id cannot be found, a fixed seven-hour offset is subtracted instead,
            // with no daylight-saving adjustment.
            time = time - TimeSpan.FromHours(7);
        }

        return time;
    }

    public static DateTime ToLocal(DateTime utc)
    {
        var time = DateTime.SpecifyKind(utc, DateTimeKind.Utc);
        time = time.ToLocalTime();
        return DateTime.SpecifyKind(time, DateTimeKind.Local);
    }

    /// <summary>
    /// Both dates are counted in whole days from a midnight base, so the result is the difference
    /// in calendar dates, not in elapsed 24-hour spans. For example, last = Jan 1 23:00 and now =
    /// Jan 2 01:00 gives 1.
    /// </summary>
    public static int DaysSinceDate(DateTime lastDateTime, bool isUTC = false)
    {
        DateTime nowDateTime = isUTC ? DateTime.UtcNow : DateTime.Now;

        DateTime baseDate = new DateTime(1900, 1, 1);

        int currentDays = (int)(nowDateTime - baseDate).TotalDays;

        int lastDays = (int)(lastDateTime - baseDate).TotalDays;

        return currentDays - lastDays;
    }

    public static DateTime ConvertToLocal(DateTime utc)
    {
        DateTime time = DateTime.SpecifyKind(utc, DateTimeKind.Utc);
        return time.ToLocalTime();
    }

    /// <summary>
    /// The input is treated as local time whatever its Kind, mirroring ConvertToLocal, which treats
    /// its input as UTC.
    /// </summary>
    public static DateTime ConvertToUTC(DateTime local)
    {
        DateTime time = DateTime.SpecifyKind(local, DateTimeKind.Local);
        return time.ToUniversalTime();
    }

    public static DateTime GetNextWeekday(DateTime start, DayOfWeek day)
    {
        // Adding 7 before the modulo keeps the result in 0..6. For example, from Friday (5) to
        // Monday (1): (1 - 5 + 7) % 7 = 3 days. The same weekday returns start unchanged.
        int daysToAdd = ((int)day - (int)start.DayOfWeek + 7) % 7;
        return start.AddDays(daysToAdd);
    }

    /// <summary>
    /// Checks the hour in local time but shifts the original value, so a UTC input comes back as
    /// UTC moved into the 08:00–22:59 local window.
    /// </summary>
    public static DateTime EnsureGoodTiming(DateTime time)
    {
        DateTime local = ConvertToLocal(time);
        // Hours before 8 are pushed forward to 8 with the minutes kept, e.g. 05:30 local gets +3
        // hours and becomes 08:30.
        if (local.TimeOfDay.Hours < 8)
        {
            time = time + TimeSpan.FromHours(8 - local.TimeOfDay.Hours);
        }
        else if (local.TimeOfDay.Hours > 22)
        {
            // Hour 23 gets 8 + 1 = 9 hours, landing at 08:xx the next day; hour 22 itself is left
            // alone.
            time = time + TimeSpan.FromHours(8 + (local.TimeOfDay.Hours - 22));
        }

        return time;
    }

    /// <summary>
    /// Same window rule as EnsureGoodTiming, but the input is local and the result is the shifted
    /// UTC value.
    /// </summary>
    public static DateTime EnsureGoodTimingLocal(DateTime local)
    {
        DateTime time = ConvertToUTC(local);
        if (local.TimeOfDay.Hours < 8)
        {
            time = time + TimeSpan.FromHours(8 - local.TimeOfDay.Hours);
        }
        else if (local.TimeOfDay.Hours > 22)
        {
            time = time + TimeSpan.FromHours(8 + (local.TimeOfDay.Hours - 22));
        }

        return time;
    }

    public static string EscapeUnicodeChars(string unescaped)
    {
        StringBuilder sb = new StringBuilder();
        foreach (char c in unescaped)
        {
            int i = Convert.ToInt32(c);
            // Only printable ASCII 32–126 passes through unchanged, including backslash and quote
            // characters.
            if (i >= 32 && i <= 126)
            {
                sb.Append(c);
                continue;
            }

            sb.Append(@"\u");
            sb.Append(i.ToString("x4"));
        }

        return sb.ToString();
    }

    /// <summary>
    /// Kindle and every unlisted platform map to Android, so only Windows and iOS return
    /// themselves.
    /// </summary>
    public static Engine.Platform GetPromoPlatform()
    {
        switch (PlatformConstants.HOST_PLATFORM)
        {
            case Engine.Platform.Windows:
                return Engine.Platform.Windows;
            case Engine.Platform.Android:
            case Engine.Platform.Kindle:
                return Engine.Platform.Android;
            case Engine.Platform.iOS:
                return Engine.Platform.iOS;
            default:
                return Engine.Platform.Android;
        }
    }

    public static bool HasApplovin()
    {
        return PlatformConstants.GetConfig<ApplovinConfig>() != null;
    }

    public static bool HasChartboost()
    {
        return PlatformConstants.GetConfig<ChartboostConfig>() != null;
    }

    public static bool HasAmazonAds()
    {
        return PlatformConstants.GetConfig<AmazonAdsConfig>() != null;
    }

    /// <summary>
    /// A null argument leaves its placeholder in the URL, while an empty string removes it.
    /// </summary>
    public static string SetAdjustParams(string url, string campaign = null, string adgroup = null, string creative = null)
    {
        if (campaign != null)
        {
            url = url.Replace("[CAMPAIGN]", campaign);
        }
        if (adgroup != null)
        {
            url = url.Replace("[ADGROUP]", adgroup);
        }
        if (creative != null)
        {
            url = url.Replace("[CREATIVE]", creative);
        }

        return url;
    }

    /// <summary>
    /// Any platform not listed, including Windows, reports "Android".
    /// </summary>
    public static string GetPlatformString()
    {
        switch (PlatformConstants.HOST_PLATFORM)
        {
            case Engine.Platform.Android:
                return "Android";
            case Engine.Platform.iOS:
                return "iPhone";
            case Engine.Platform.Kindle:
                return "Kindle";
            default:
                return "Android";
        }
    }

    public static string GetResourceDisplayString(Engine.Resource r)
    {
        string name = r.Name;
        switch (r.Name)
        {
            case "Exp":
                name = "Experience";
                break;
            case "VIPPoints":
                name = "VIP Points";
                break;
            case "PurchaseSweetenerToken":
                name = "Mystery Spins";
                break;
            default:
                break;
        }
        // N0 adds group separators and drops decimals, e.g. an Exp resource with Count 12500 gives
        // "12,500 Experience"; unlisted names are shown as they are.
        return string.Format("{0:N0} {1}", r.Count, name);
    }

    /// <summary>
    /// GameLocation is set even when no scene is loaded; nothing loads if the user, the bundle
    /// config, a bundle with this name or a handled view type is missing.
    /// </summary>
    public static void LoadSlotLevel(string slotName)
    {
        StatsManager.Instance.GameLocation = slotName;
        if (UserManager.Instance.User != null && UserManager.Instance.User.LastBundleConfig != null)
        {
            var bundles = UserManager.Instance.User.LastBundleConfig.Bundles;
            var bundleDescription = bundles.Find(b => b.Name == slotName);
            if (bundleDescription != null)
            {
                switch (bundleDescription.ViewType)
                {
                    case Engine.ViewType.ThreeReel:
                        Application.LoadLevel("Slot");
                        break;
                    case Engine.ViewType.FiveReel:
                        // The target machine is assigned before the load call because the
                        // MultiSlot scene is shared by all five-reel machines.
                        MultiSlotLoader.TargetMachine = slotName;
                        Application.LoadLevel("MultiSlot");
                        break;
                    case Engine.ViewType.SingleReel:
                        Application.LoadLevel("SimpleSlot");
                        break;
                }
            }
        }
    }

    public static bool HasLifestreetAds()
    {
        return PlatformConstants.GetConfig<LifestreetConfig>() != null;
    }

    public static bool HasAdMobAds()
    {
        return PlatformConstants.GetConfig<AdMobConfig>() != null;
    }

    public static bool NetworkReachableViaLocalAreaNetwork()
    {
        return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    /// <summary>
    /// Coroutine that must be started with StartCoroutine, and needs UserManager.Instance.User and
    /// its LastBundleConfig to be non-null once the download succeeds. Network or parse failures,
    /// an older or equal version, or an incomplete card download all end it without changing the
    /// user's config.
    /// </summary>
    public static IEnumerator TryDownloadBundleAndDependencies(RemoteAssetManager assetManager, tk2dSpriteCollectionData localLobbyCardSprites)
    {
        var now = DateTime.UtcNow;
        // Seconds since the Unix epoch go into the query string, so the request URL differs from
        // one second to the next.
        var timeSpan = now.Subtract(new DateTime(1970, 1, 1));
        int timestamp = (int)(timeSpan.TotalSeconds);
		WWW bundlewww = new WWW(string.Format("{0}/Content/{1}/Bundles.bytes?t={2}", PlatformConstants.REMOTE_GAME_BASE, PlatformConstants.GAME_VERSION, timestamp));

        yield return bundlewww;

        if (!string.IsNullOrEmpty(bundlewww.error))
        {
            Debug.Log("Could not load bundle file from net: " + bundlewww.error);
            yield break;
        }

        Engine.BundleConfig bundleConfig;
        try
        {
            Stream s = new MemoryStream(bundlewww.bytes);
            bundleConfig = new Engine.BundleConfig(s);
            Debug.Log("Bundle file loaded from Net");
        }
        catch (Exception e)
        {
            Debug.LogError("Exception while retrieving bundle file from net:\n" + e);
            yield break;
        }

        // The version check is strict, so a remote config with the same ConfigVersion is ignored;
        // after it, experiment variants are applied to the downloaded config before its layouts
        // are read below.
        int lastBundleConfigVersion = UserManager.Instance.User.LastBundleConfig.ConfigVersion;
        int webVersion = bundleConfig.ConfigVersion;

        if (lastBundleConfigVersion >= webVersion)
        {
            yield break;
        }

        //found newer BundleConfig, let's set experiments and download
        SetBundleExperiments(bundleConfig);

        if (localLobbyCardSprites == null)
        {
            Debug.Log("No Local Lobby Card Sprites defined in lobby so no way to check if any should be remotely downloaded");

            PromoteBundleToCurrent(bundleConfig, bundlewww.bytes);
            yield break;
        }

        //found newer BundleConfig, let's download all the new stuff
        var bundles = bundleConfig.Bundles;
        // Collects every machine name placed in any lobby layout; bundles not shown in a layout
        // never need a card.
        var machineLayoutMap = new HashSet<string>();
        var enumerator = bundleConfig.LobbyLayouts.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var layoutConfig = enumerator.Current;
            for (int i = 0; i < layoutConfig.LobbyItems.Count; i++)
            {
                machineLayoutMap.Add(layoutConfig.LobbyItems[i].Name);
            }
        }

        var remoteCards = new List<Engine.BundleDescription>();
        for (int i = 0; i < bundles.Count; i++)
        {
            var bundle = bundles[i];
            if (!machineLayoutMap.Contains(bundle.Name))
            {
                continue;
            }

            // A sprite already in the local collection means the card ships with the app, so only
            // names missing there are considered for download.
            int foundAtIndex = localLobbyCardSprites.GetSpriteIdByName(bundle.Name, -1);
            if (foundAtIndex == -1)
            {
                //differing card sizes need to refetch
                Engine.CardSize currentCardSize = GetMachineCardSizeForBundle(bundle.Name, UserManager.Instance.User.LastBundleConfig);
                Engine.CardSize newCardSize = GetMachineCardSizeForBundle(bundle.Name, bundleConfig);
                bool cardSizeChanged = currentCardSize != newCardSize;
                // A card is fetched if its size class differs between the current and new config,
                // or if the map for its new size has no entry yet, so a deluxe card already cached
                // as a texture is still fetched.
                if (cardSizeChanged ||
                    (newCardSize != Engine.CardSize.Deluxe && !RemoteLobbyCardMap.ContainsKey(bundle.Name)) ||
                    (newCardSize == Engine.CardSize.Deluxe && !RemoteDeluxeLobbyCardMap.ContainsKey(bundle.Name)))
                {
                    remoteCards.Add(bundle);
                    Debug.Log("Need to send HTTP request for remote lobby card: " + bundle.Name);
                }
            }
        }

        // With nothing to fetch, the new config is promoted straight away.
        if (remoteCards.Count == 0)
        {
            PromoteBundleToCurrent(bundleConfig, bundlewww.bytes);
            yield break;
        }

        Dictionary<Engine.BundleDescription, RemoteTexture> bundleToCardMap = new Dictionary<Engine.BundleDescription, RemoteTexture>();
        Dictionary<Engine.BundleDescription, RemoteAssetBundle> bundleToDeluxeCardMap = new Dictionary<Engine.BundleDescription, RemoteAssetBundle>();
        RemoteDownloadCollection collection = new RemoteDownloadCollection();

        for (int i = 0; i < remoteCards.Count; i++)
        {
            var remoteCardBundle = remoteCards[i];
            Engine.CardSize cardsize = GetMachineCardSizeForBundle(remoteCardBundle.Name, bundleConfig);
            string url = RemoteAssetManager.GetLobbyCardUrl(remoteCardBundle, cardsize);
            // Deluxe cards come as asset bundles and all others as textures; each request joins
            // one collection so the coroutine can wait on them together.
            if (cardsize == Engine.CardSize.Deluxe)
            {
                //get remote asset bundle
                RemoteAssetBundle remoteAssetBundle = assetManager.Load<RemoteAssetBundle>(url, remoteCardBundle.Version);
                bundleToDeluxeCardMap.Add(remoteCardBundle, remoteAssetBundle);
                collection.Add(remoteAssetBundle);
            }
            else
            {
                //get remote texture
                RemoteTexture remoteTexture = assetManager.Load<RemoteTexture>(url, remoteCardBundle.Version);
                bundleToCardMap.Add(remoteCardBundle, remoteTexture);
                collection.Add(remoteTexture);
            }
        }

        // Polls once per frame until every download in the collection has finished, successfully
        // or not.
        while (collection.IsDownloading)
        {
            yield return null;
        }

        // If any download failed, the new config is not promoted; a later run will try again
        // because the stored version is still the old one.
        if (collection.DidComplete())
        {
            try
            {
                //regular cards
                foreach (KeyValuePair<Engine.BundleDescription, RemoteTexture> kvp in bundleToCardMap)
                {
                    // A missing texture stops the whole run without promotion, but cards handled
                    // earlier in this loop stay in the map and on disk.
                    if (kvp.Value == null || kvp.Value.Texture == null)
                    {
                        yield break;
                    }

                    RemoteLobbyCardMap[kvp.Key.Name] = kvp.Value.Texture;
                    // The raw downloaded bytes are saved as <bundle name>.png in
                    // persistentDataPath.
                    File.WriteAllBytes(Path.Combine(Application.persistentDataPath, kvp.Key.Name + ".png"), kvp.Value.WWW.bytes);
                }

                //deluxe cards
                foreach (KeyValuePair<Engine.BundleDescription, RemoteAssetBundle> kvp in bundleToDeluxeCardMap)
                {
                    if (kvp.Value == null || kvp.Value.AssetBundle == null)
                    {
                        yield break;
                    }

                    RemoteDeluxeLobbyCardMap[kvp.Key.Name] = kvp.Value.AssetBundle;
                    File.WriteAllBytes(Path.Combine(Application.persistentDataPath, kvp.Key.Name + ".unity3d"), kvp.Value.WWW.bytes);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to save remote lobby cards to disk: " + e.Message);
                yield break;
            }

            // Promotion runs only after every card has been cached and written, so the installed
            // config never points at cards that failed to arrive.
            PromoteBundleToCurrent(bundleConfig, bundlewww.bytes);
        }
    }

    /// <summary>
    /// Removes BOM (http://en.wikipedia.org/wiki/Byte_Order_Mark)
    /// from WWW (remote file) if BOM is found. Then, returns it as a string.
    /// </summary>
    /// <returns>Contents of the www.</returns>
    /// <param name="remoteFile">Remote file.</param>
    public static string RemoveBOMFromData(WWW remoteFile)
    {
        string dataString = string.Empty;
        // Checks for the three-byte UTF-8 byte order mark and decodes only the bytes after it;
        // shorter data or data without the mark is decoded whole.
        if (remoteFile.bytes.Length >= 3 &&
            remoteFile.bytes[0] == 0xef &&
            remoteFile.bytes[1] == 0xbb &&
            remoteFile.bytes[2] == 0xbf)
        {
            dataString = Encoding.UTF8.GetString(remoteFile.bytes, 3, remoteFile.bytes.Length - 3);
        }
        else
        {
            dataString = Encoding.UTF8.GetString(remoteFile.bytes);
        }

        return dataString;
    }

    /// <summary>
    /// Loads the deserialized config object from web.
    /// </summary>
    /// <returns>The deserialized config object, or null if the download failed.</returns>
    /// <param name="remoteFile">Remote file.</param>
    /// <param name="saveToDiskAs">Save this object to Disk as this file name in the appPersistentDataPath; empty to skip saving.</param>
    public static Dictionary<string, object> LoadDeserializedConfigObjectFromWeb(WWW remoteFile, string saveToDiskAs = "")
    {
        if (!string.IsNullOrEmpty(remoteFile.error))
        {
            return null;
        }

        string text = RemoveBOMFromData(remoteFile);

        // The as cast gives null when the JSON's top level is not an object.
        Dictionary<string, object> obj = Json.Deserialize(text) as Dictionary<string, object>;

        // The raw bytes, including any byte order mark, are saved even when parsing gave null.
        if (saveToDiskAs != string.Empty)
        {
            System.IO.File.WriteAllBytes(Application.persistentDataPath + "/" + saveToDiskAs, remoteFile.bytes);
        }

        return obj;
    }

    public static Dictionary<string, object> LoadDeserializedConfigObjectFromApp(string configName)
    {
        TextAsset textAsset = Resources.Load(configName) as TextAsset;
        if (textAsset != null)
        {
            try
            {
                // Resources.Load takes a path relative to a Resources folder, without extension.
                return Json.Deserialize(textAsset.text) as Dictionary<string, object>;
            }
            catch (Exception)
            {
                // After a parse exception, control falls through to the second warning below and
                // returns null.
                Debug.LogWarning("Exception deserializing: " + configName);
            }
        }

        Debug.LogWarning("Could not load app config: " + configName);
        return null;
    }

    public static Dictionary<string, object> LoadDeserializedConfigObjectFromDisk(string configName)
    {
        // Null is returned for a missing file or for any read or parse exception, so callers
        // cannot tell these cases apart.
        if (!System.IO.File.Exists(Application.persistentDataPath + "/" + configName))
        {
            return null;
        }

        try
        {
            string dataString = System.IO.File.ReadAllText(Application.persistentDataPath + "/" + configName);

            return Json.Deserialize(dataString) as Dictionary<string, object>;
        }
        catch (Exception)
        {
            return null;
        }
    }

    public static bool IsNewerVersionThan(Dictionary<string, object> left, Dictionary<string, object> right)
    {
        // A null config or one without FileVersion counts as -1, so any versioned config is newer
        // than a missing one, e.g. left 3 and right null gives true.
        int leftVersion = GetVersionFromObject(left);
        int rightVersion = GetVersionFromObject(right);
        return leftVersion > rightVersion;
    }

    public static int GetVersionFromObject(Dictionary<string, object> configObject)
    {
        if (configObject != null && configObject.ContainsKey("FileVersion"))
        {
            // Convert.ToInt32 accepts whatever boxed numeric type the JSON parser produced.
            return Convert.ToInt32(configObject["FileVersion"]);
        }
        else
        {
            return -1;
        }
    }



    /// <summary>
    /// Mutates the given config in place. The DD economy variant takes priority and excludes the
    /// starting-machine variant; ad throttles and watch-to-earn are set independently of both.
    /// </summary>
    public static void SetBundleExperiments(Engine.BundleConfig config)
    {
        if (UserManager.Instance.GetDDEconStatus() != DDEconStatus.Off)
        {
            int ddVariant = UserManager.Instance.GetExperiment("DDLobbyLayout");
            config.BundleVariants.SetVariant(ddVariant);
            config.VIPLoungeConfigsVariants.SetVariant(ddVariant);
            config.LobbyLayoutVariants.SetVariant(ddVariant);
        }
        else if (UserManager.Instance.HasExperiment("NewStartingMachine3"))
        {
            int variant = UserManager.Instance.GetExperiment("NewStartingMachine3");
            config.BundleVariants.SetVariant(variant);
            config.LobbyLayoutVariants.SetVariant(variant);
            config.VIPLoungeConfigsVariants.SetVariant(variant);
        }

        if (UserManager.Instance.HasExperiment("AdThrottles"))
        {
            config.AdThrottleVariants.SetVariant(UserManager.Instance.GetExperiment("AdThrottles"));
        }

        if (UserManager.Instance.HasExperiment("WatchToEarnBalance"))
        {
            config.WatchToEarnConfigVariants.SetVariant(UserManager.Instance.GetExperiment("WatchToEarnBalance"));
        }

        // With LobbyUnlock above zero, every bundle's Level is set to 1.
        if (UserManager.Instance.HasExperiment("LobbyUnlock") && UserManager.Instance.GetExperiment("LobbyUnlock") > 0)
        {
            foreach (var bundle in config.Bundles)
            {
                bundle.Level = 1;
            }
        }
    }

    /// <summary>
    /// Falls back to Regular for a null config, an empty name, or a name in no layout.
    /// </summary>
    private static Engine.CardSize GetMachineCardSizeForBundle(string machineName, Engine.BundleConfig bundleConfig)
    {
        if (bundleConfig == null || string.IsNullOrEmpty(machineName))
        {
            return Engine.CardSize.Regular;
        }

        var layoutEnumerator = bundleConfig.LobbyLayouts.GetEnumerator();
        while (layoutEnumerator.MoveNext())
        {
            var layoutConfig = layoutEnumerator.Current;
            // The first layout with an item of exactly this name wins.
            var match = layoutConfig.LobbyItems.FirstOrDefault(m => m.Name == machineName);
            if (match != null)
            {
                return match.Size;
            }
        }

        return Engine.CardSize.Regular;
    }


    /// <summary>
    /// Requires an active GameObject named BundleTracker with a BundleTracker component, because it
    /// is looked up and used without a null check.
    /// </summary>
    private static void PromoteBundleToCurrent(Engine.BundleConfig bundleConfig, byte[] bytes)
    {
        if (bundleConfig == null)
        {
            return;
        }

        UserManager.Instance.User.LastBundleConfig = bundleConfig;
        // Experiments are applied again on the installed config, so variants match the current
        // user even when the caller skipped that step.
        SetBundleExperiments(UserManager.Instance.User.LastBundleConfig);
        File.WriteAllBytes(Application.persistentDataPath + "/" + PreLobbyLogic.DISK_BUNDLE_BYTES_NAME, bytes);
        PreLobbyLogic.CONFIG_LOADED_FROM = "Web";
        BundleTracker bundleTracker = GameObject.Find("BundleTracker").GetComponent<BundleTracker>();
        bundleTracker.updateText();
    }

    public static void ConsumeUnlockToken(string machineName)
    {
        // The unlock marker is set to 1 rather than incremented, so unlocking the same machine
        // twice leaves it at 1.
        UserManager.Instance.User.SetResource("MachineUnlock_" + machineName, 1);
        UserManager.Instance.User.MachinesPendingUnlock.RemoveAll(delegate(string name) { return name == machineName; });
        // Passes a Count of -1 for MachineUnlockToken through UpdateResource.
        UserManager.Instance.User.UpdateResource(new Engine.Resource { Name = "MachineUnlockToken", Count = -1 });
    }

    public static Action CreateMachinePurchaseHandler(Engine.BundleDescription bundle, Action onCompleteAction)
    {
        var machineName = bundle.Name;
        // The machine is marked pending when the handler is created, not when it runs; if the
        // handler returns early, the entry remains.
        UserManager.Instance.User.MachinesPendingUnlock.Add(machineName);
        return delegate
        {
            // The handler does nothing without an unlock token, or if this machine already has its
            // unlock marker, so repeated calls use at most one token.
            if ((int)UserManager.Instance.User.GetResource("MachineUnlockToken").Count == 0)
            {
                return;
            }

            var resourceName = "MachineUnlock_" + machineName;
            if ((int)UserManager.Instance.User.GetResource(resourceName).Count != 0)
            {
                return;
            }


            ConsumeUnlockToken(machineName);

            if (onCompleteAction != null)
            {
                onCompleteAction();
            }
        };
    }

    public static bool WasMachinePurchased(string machineName)
    {
        return UserManager.Instance.User.GetResource("MachineUnlock_" + machineName).Count > 0;
    }

    public static Sequence MakeShake(Transform transform, float duration, float amplitude, float period)
    {
        var sequence = new Sequence();

        var basePosition = transform.localPosition;
        // Step count is (duration - period) / period truncated, e.g. duration 1 and period 0.25
        // give 3 random steps plus the return step: four tweens, one second in total. If duration
        // is under twice the period, only the return step is added.
        for (int i = 0, n = (int)((duration - period) / period); i < n; i++)
        {
            // Zeroing z after sampling the unit sphere keeps the shake in the XY plane, with each
            // axis offset within ±amplitude.
            Vector3 randomOffset = UnityEngine.Random.insideUnitSphere;
            randomOffset.z = 0;
            randomOffset.x *= amplitude;
            randomOffset.y *= amplitude;

            sequence.Append(
                HOTween.To(transform, period,
                    new TweenParms().Prop("localPosition", basePosition + randomOffset)));
        }

        // The last tween returns the transform to the position it had when the sequence was built.
        sequence.Append(
            HOTween.To(transform, period,
                new TweenParms().Prop("localPosition", basePosition)));

        return sequence;
    }

    /// <summary>
    /// slotConfig must be non-null here, because its Name is read before the fallback overload
    /// runs.
    /// </summary>
    public static List<Engine.Bet> GetBets(int level, Engine.SlotConfig slotConfig)
    {
        return GetBets(level, slotConfig.Name, slotConfig);
    }

    public static List<Engine.Bet> GetBets(int level, string machineName, Engine.SlotConfig slotConfig = null)
    {
        // Lookup order: the slot config's bets for this level, then the machine-specific list in
        // GameConfig, then the global bets for the level. A null or empty list moves on to the
        // next source.
        var bets = (slotConfig != null) ? slotConfig.GetBetsForLevel(level) : null;
        if (bets != null && bets.Count > 0)
        {
            return bets;
        }

        var match = Engine.GameConfig.Instance.MachineBets.FirstOrDefault(m => m.Name == machineName);
        if (match != null && match.Bets != null && match.Bets.Count > 0)
        {
            return match.Bets;
        }
        return Engine.GameConfig.Instance.GetBetsForLevel(level);
    }

    public static List<LobbyCard> FindAllLobbyCards()
    {
        // FindObjectsOfType returns only active LobbyPage objects, but the true argument also
        // collects inactive cards under them.
        var lobbyPages = UnityEngine.Object.FindObjectsOfType<LobbyPage>();
        return lobbyPages.SelectMany(page => page.gameObject.GetComponentsInChildren<LobbyCard>(true)).ToList();
    }

    /// <summary>
    /// Escape the specified URL. This wraps the Unity 3D EscapeURL and encodes spaces as %20.
    /// </summary>
    public static string EscapeURL(string url)
    {
        var result = WWW.EscapeURL(url);

        // Unity adds a plus-sign for spaces; after this call, you always get a %20 instead.
        result = result.Replace("+", "%20");

        return result;
    }

    /// <summary>
    /// Returns the highest tier index whose requirement the points meet, assuming ascending
    /// requirements; tier 0's requirement is never checked. For example, with requirements [0, 100,
    /// 500], 250 points give 1 and 600 give 2. A missing config gives 0 and an empty tier array
    /// gives -1.
    /// </summary>
    public static int CalculateVIPTierByPoints(double points)
    {
        var config = PlatformConstants.GetConfig<VIPConfig>();
        if (config == null)
        {
            return 0;
        }

        var tiers = config.Tiers;
        for (int i = 1; i < tiers.Length; i++)
        {
            if (points < tiers[i].PointRequirement)
            {
                return i - 1;
            }
        }

        return tiers.Length - 1;
    }

    public static byte[] HashString(string input)
    {
        // Produces the 20-byte SHA-1 digest of the string's UTF-8 bytes, suitable as input to
        // ModBytes.
        var sha = new SHA1CryptoServiceProvider();
        return sha.ComputeHash(Encoding.UTF8.GetBytes(input));
    }

    /// <summary>
    /// Reads the bytes as a big number in base 2^32, with earlier words more significant, and
    /// returns it modulo modulus. Each word is read with BitConverter's machine byte order. A
    /// modulus of 0 throws.
    /// </summary>
    public static uint ModBytes(byte[] bytes, uint modulus)
    {
        // Only whole four-byte words count, so 1–3 trailing bytes are ignored; a SHA-1 digest
        // gives exactly five words.
        int n = bytes.Length / 4;
        ulong r = 0;
        for (int i = 0; i < n; i++)
        {
            // r is always below modulus, which fits in 32 bits, so shifting it left by 32 and
            // adding a word cannot overflow the ulong.
            var numerator = (r << 32) | BitConverter.ToUInt32(bytes, i * 4);
            r = numerator % modulus;
        }

        return (uint)r;
    }

    public static DateTime FromUnixTimestamp(double timestamp, DateTimeKind kind = DateTimeKind.Utc)
    {
        // The timestamp is seconds after the Unix epoch, relabelled as UTC, e.g. 86400 gives Jan 2
        // 1970 00:00 UTC; only Local asks for conversion, and any other kind returns UTC.
        var utc = DateTime.SpecifyKind(new DateTime(1970, 1, 1) + TimeSpan.FromSeconds(timestamp), DateTimeKind.Utc);
        return (kind == DateTimeKind.Local) ? ToLocal(utc) : utc;
    }
}

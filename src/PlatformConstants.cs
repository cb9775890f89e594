using System.Collections.Generic;

/// <summary>Platform settings and config sections from Resources/PlatformConfig.json.</summary>
public static class PlatformConstants
{
    public static string REMOTE_GAME_BASE;
    public static string GAME_VERSION;
    public static Engine.Platform HOST_PLATFORM;

    internal static readonly Dictionary<string, object> config;

    static PlatformConstants()
    {
        config = Util.LoadDeserializedConfigObjectFromApp("PlatformConfig");
        REMOTE_GAME_BASE = (string)config["REMOTE_GAME_BASE"];
        GAME_VERSION = (string)config["GAME_VERSION"];
        HOST_PLATFORM = (Engine.Platform)JsonFields.Read(typeof(Engine.Platform), config["HOST_PLATFORM"]);
    }

    /// <summary>The section named like T (e.g. "VIPConfig"), or null when the platform has none.</summary>
    public static T GetConfig<T>() where T : class, new()
    {
        object section;
        return config.TryGetValue(typeof(T).Name, out section) ? JsonFields.Read<T>(section) : null;
    }
}

using System.Collections.Generic;
using System.IO;
using Engine;
using MiniJSON;

/// <summary>
/// An admin change to one user (Users/&lt;UserID&gt;/UserMod.bytes, JSON): resources set or added,
/// experiments, and a message to show. Each Version applies once.
/// </summary>
public class UserMod
{
    public int Version;
    public string Message;
    public List<Resource> Absolutes = new List<Resource>();
    public List<Resource> Deltas = new List<Resource>();
    public List<Experiment> Experiments = new List<Experiment>();

    public UserMod(Stream stream)
    {
        JsonFields.Fill(this, Json.Deserialize(new StreamReader(stream).ReadToEnd()));
    }

    /// <summary>Applies the mod unless this or a later version was applied; false when not applied.</summary>
    public bool TryExecuteMod(User user)
    {
        var applied = user.GetResource("UserModVersion");
        if (Version <= applied.Count)
        {
            return false;
        }
        applied.Count = Version;

        foreach (var resource in Absolutes)
        {
            Apply(user, resource, false);
        }
        foreach (var resource in Deltas)
        {
            Apply(user, resource, true);
        }
        return true;
    }

    static void Apply(User user, Resource resource, bool delta)
    {
        if (resource.Name == "Credits")
        {
            user.Credits = (delta ? user.Credits : 0) + resource.Count;
        }
        else if (delta)
        {
            user.UpdateResource(resource);
        }
        else
        {
            user.SetResource(resource.Name, resource.Count);
        }
    }
}

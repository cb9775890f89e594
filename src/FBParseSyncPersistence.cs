using Engine;
using Engine.Datastore;

/// <summary>
/// Keeps the Parse (cloud) copy of a Facebook user's Exp up with the local user on each save.
/// </summary>
public class FBParseSyncPersistence : IPersistence
{
    private ParsePersistence parse;
    private User cloudUser;

    public static FBParseSyncPersistence FromParsePersistence(ParsePersistence parse, User cloudUser)
    {
        return new FBParseSyncPersistence() { parse = parse, cloudUser = cloudUser };
    }

    public void Save(User user)
    {
        if (user.Exp <= cloudUser.Exp)
            return;
        cloudUser.Exp = user.Exp;
        cloudUser.CheckLevelUp(true);
        parse.SaveUser(cloudUser, null);
    }
}

/*
 * A RemoteAsset whose bytes are parsed into a JSON dictionary; a null result marks it Failed.
 */
using System.Collections.Generic;

public class RemoteJSON : RemoteAsset
{
    public Dictionary<string, object> Data;

    protected override bool Parse()
    {
        Data = Util.LoadDeserializedConfigObjectFromWeb(WWW);
        return Data != null;
    }
}

using System.Collections.Generic;
using MiniJSON;

public class RemoteJSON : RemoteAsset
{
    public Dictionary<string, object> Data;

    protected override bool Parse()
    {
        Data = Json.Deserialize(Util.RemoveBOMFromData(WWW)) as Dictionary<string, object>;
        return Data != null;
    }
}

/// <summary>
/// What a trigger passes along when it fires.
/// </summary>
public class TriggerParams
{
}

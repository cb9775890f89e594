/// <summary>
/// An event that notifications and offers are keyed to, by the name of its type.
/// </summary>
public abstract class Trigger
{
}

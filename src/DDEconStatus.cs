/// <summary>Whether the user is in the "DD" economy (experiment "DDEcon").</summary>
public enum DDEconStatus
{
    Off,
    On
}

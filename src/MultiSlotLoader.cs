/// <summary>
/// Carries the machine to load into the MultiSlot level.
/// </summary>
public static class MultiSlotLoader
{
    public static string TargetMachine;
}

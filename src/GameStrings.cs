public static class GameStrings
{
    // {0}: the formatted credit amount.
    public const string HighRollerRequirementText = "You need {0} credits to enter the High Roller room!";
}

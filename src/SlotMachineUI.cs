using UnityEngine;

/// <summary>
/// The credit display of a running machine.
/// </summary>
public class SlotMachineUI
{
    public double Credits;

    public void UpdateCredits(double credits)
    {
        Credits = credits;
        Debug.Log("Machine credits: " + credits);
    }
}

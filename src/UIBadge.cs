using UnityEngine;

/// <summary>
/// A count badge, shown only for a positive amount.
/// </summary>
public class UIBadge : MonoBehaviour
{
    public int Amount;

    public void Show(int amount)
    {
        Amount = amount;
        gameObject.SetActive(amount > 0);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}

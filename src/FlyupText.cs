using UnityEngine;

/// <summary>
/// A short-lived text that floats over the lobby.
/// </summary>
public class FlyupText : MonoBehaviour
{
    public string Text;

    public void Fire(string text, Vector3 position)
    {
        Text = text;
        transform.localPosition = position;
        gameObject.SetActive(true);
        Debug.Log("Flyup: " + text);
        Invoke("Remove", 1.5f);
    }

    void Remove()
    {
        Destroy(gameObject);
    }
}

using UnityEngine;
/// <summary>
/// This property attribute can be added to a public or SerializeField field, allowing it to be displayed and marked as read only in the inspector
/// </summary>
public class ReadOnlyInEditor : PropertyAttribute
{
}

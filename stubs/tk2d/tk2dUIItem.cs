// Stand-in for 2D Toolkit's tk2dUIItem: a clickable UI element; the host presses it with Click().
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public event Action OnClick;

    public void Click() => OnClick?.Invoke();
}

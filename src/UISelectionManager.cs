using System;
using UnityEngine;

/// <summary>
/// Raises the static Updated event once a frame, so menu parts can retry their selection until it
/// takes.
/// </summary>
public class UISelectionManager : MonoBehaviour
{
    public static event Action Updated;

    protected void Update()
    {
        if (Updated != null)
        {
            Updated();
        }
    }
}

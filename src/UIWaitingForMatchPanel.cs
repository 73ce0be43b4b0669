using UnityEngine;

/// <summary>
/// The panel shown while match making looks for a match. UIMainMenu shows and hides it.
/// </summary>
public class UIWaitingForMatchPanel : MonoBehaviour
{
}

/*
 * Shows the arena preview and fills it whenever any arena selector is submitted.
 */
using UnityEngine;

public class UIArenaPreviewActivator : MonoBehaviour
{
    [SerializeField] private UIArenaPreview arenaPreview;

    private void Awake()
    {
        UIArenaSelector.Submit += UIArenaSelectorOnSubmit;
    }

    private void OnDestroy()
    {
        // The event is static and outlives this object, so the handler is removed here to stop
        // calls into a destroyed component.
        UIArenaSelector.Submit -= UIArenaSelectorOnSubmit;
    }

    private void UIArenaSelectorOnSubmit(UIArenaSelector arenaSelector, UIInteractiveObject interactiveObject, UICursor cursor)
    {
        this.arenaPreview.gameObject.SetActive(true);
        this.arenaPreview.Arena = arenaSelector.Arena;
    }
}

/*
 * Tracks whether a set of sprite renderers has come into view and then left it. After Reset,
 * Update marks the object as entered once any renderer is visible. VisibilityLost is true only
 * after that and while no renderer is visible. With no renderers assigned, it reports false.
 */
using UnityEngine;

public class SpriteVisibilityChecker
{
    public SpriteRenderer[] SpriteRenderers;

    private bool updateFirstVisibilityState;
    private bool enteredTheScene;

    public void Reset()
    {
        updateFirstVisibilityState = true;
        enteredTheScene = false;
    }

    public void Update()
    {
        if (SpriteRenderers == null)
            return;

        if (updateFirstVisibilityState)
        {
            // Once a visible renderer is found, checking stops until the next Reset, so entered
            // stays true.
            for (int i = 0; i < SpriteRenderers.Length; i++)
            {
                enteredTheScene = SpriteRenderers[i].isVisible;
                if (enteredTheScene)
                {
                    updateFirstVisibilityState = false;
                    break;
                }
            }
        }
    }

    public bool VisibilityLost
    {
        get
        {
            if (SpriteRenderers == null)
                return false;

            // Starting at true makes an empty array count as still visible.
            bool isVisible = true;
            for (int i = 0; i < SpriteRenderers.Length; i++)
            {
                isVisible = SpriteRenderers[i].isVisible;
                if (isVisible)
                    break;
            }

            return enteredTheScene && !isVisible;
        }
    }
}

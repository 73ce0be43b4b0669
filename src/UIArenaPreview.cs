/*
 * Shows an arena's preview sprite in an Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIArenaPreview : MonoBehaviour
{
    PlayableArena arena;

    [SerializeField] protected Image previewImage;

    public PlayableArena Arena
    {
        get { return this.arena; }
        set
        {
            this.arena = value;
            // A null arena clears the sprite. The sprite reflects IsLocked only at the moment the
            // arena is assigned.
            this.Preview = value != null ? value.Preview : null;
        }
    }

    public Sprite Preview
    {
        get { return this.previewImage.sprite; }
        private set { this.previewImage.sprite = value; }
    }
}

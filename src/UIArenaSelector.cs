/*
 * Menu entry for one arena. It shows the arena's preview and name and forwards its
 * UIInteractiveObject's submit to the static Submit event, with itself as the sender, so a single
 * listener can handle every selector.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIArenaSelector : MonoBehaviour
{
    private PlayableArena arena;
    
    [SerializeField] protected UIInteractiveObject interactiveObject;
    [SerializeField] protected Image previewImage;
    [SerializeField] protected TextMeshProUGUI nameText;

    public static event SubmitHandler Submit;
    public delegate void SubmitHandler(UIArenaSelector arenaSelector, UIInteractiveObject interactiveObject, UICursor cursor);

    public Sprite Preview
    {
        get { return this.previewImage.sprite; }
        private set { this.previewImage.sprite = value; }
    }

    public string Name
    {
        get { return this.nameText.text; }
        private set { this.nameText.text = value; }
    }

    public PlayableArena Arena
    {
        get { return this.arena; }
        set
        {
            this.arena = value;
            this.Preview = value != null ? value.Preview : null;
            // A null arena shows "?", a locked arena shows "Locked" and hides its real name, and
            // any other arena shows its own name.
            this.Name = value != null ? value.IsLocked ? "Locked" : value.ArenaName : "?";
        }
    }

    protected void Reset()
    {
        this.interactiveObject = this.GetComponent<UIInteractiveObject>();
        // Reset matches child components by GameObject name, so the prefab needs children named
        // ArenaPreview and NameText.
        this.previewImage = this.GetComponentsInChildren<Image>().FirstOrDefault(i => i.name == "ArenaPreview");
        this.nameText = this.GetComponentsInChildren<TextMeshProUGUI>().FirstOrDefault(i => i.name == "NameText");
    }

    protected void Awake()
    {
        this.interactiveObject.SubmitEvent += OnSubmit;
    }

    private void OnSubmit(UIInteractiveObject interactiveObject, UICursor cursor)
    {
        // Skips raising the event when nobody has subscribed, because the event is null in that
        // case.
        if (Submit != null)
        {
            Submit(this, interactiveObject, cursor);
        }
    }
}

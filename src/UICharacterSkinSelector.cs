/*
 * Menu entry for one character skin. It shows the skin's portrait and name, and when its
 * UIInteractiveObject is submitted it assigns an unlocked skin to the player behind the submitting
 * cursor.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UICharacterSkinSelector : MonoBehaviour
{
    [SerializeField] private CharacterSkin characterSkin;
    
    [SerializeField] protected UIInteractiveObject interactiveObject;
    [SerializeField] protected Image portraitImage;
    [SerializeField] protected TextMeshProUGUI nameText;

    public Sprite Portrait
    {
        get { return this.portraitImage.sprite; }
        private set { this.portraitImage.sprite = value; }
    }

    public string Name
    {
        get { return this.nameText.text; }
        private set { this.nameText.text = value; }
    }

    public CharacterSkin CharacterSkin
    {
        get { return this.characterSkin; }
        set
        {
            this.characterSkin = value;
            this.Portrait = value != null ? value.Portrait : null;
            // A null skin shows "?", a locked skin shows "Locked", and any other skin shows its
            // own name.
            this.Name = value != null ? value.IsLocked ? "Locked" : value.SkinName : "?";
        }
    }

    protected void Reset()
    {
        this.interactiveObject = this.GetComponent<UIInteractiveObject>();
        this.portraitImage = this.GetComponentsInChildren<Image>().FirstOrDefault(i => i.name == "Portrait");
        this.nameText = this.GetComponentsInChildren<TextMeshProUGUI>().FirstOrDefault(i => i.name == "NameText");
    }

    protected void Awake()
    {
        this.interactiveObject.SubmitEvent += OnSubmit;
        // Reassigning the serialized skin through the property fills in the portrait and name at
        // startup.
        this.CharacterSkin = this.characterSkin;
    }

    private void OnSubmit(UIInteractiveObject interactiveObject, UICursor cursor)
    {
        if (!this.CharacterSkin.IsLocked)
        {
            // The cursor's InputPlayerID is the index into the player infos, and that player joins
            // play with this skin. A locked skin changes nothing.
            PlayerInfo playerInfo = CircleOfSumo.GetPlayerInfoAtIndex(cursor.InputPlayerID);
            playerInfo.IsInPlay = true;
            playerInfo.CharacterSkin = this.CharacterSkin;
        }
    }
}

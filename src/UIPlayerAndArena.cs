using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// One player slot in the player and arena selection screens: shows the slot's skin and the
/// preview of its selected arena, and takes the arena that the slot's player submits.
/// </summary>
public class UIPlayerAndArena : MonoBehaviour
{
    /// <summary>
    /// Slots out of play get random arenas; these are shown only while this is set, so they can be
    /// revealed one by one.
    /// </summary>
    public static bool CanShowArenaForNotInPlayPlayers;

    [SerializeField] protected int playerIndex;
    [SerializeField] protected Image portraitImage;
    [SerializeField] protected TextMeshProUGUI nameText;
    [SerializeField] protected UIArenaPreview arenaPreview;

    private PlayerInfo Slot
    {
        get { return CircleOfSumo.GetPlayerInfoAtIndex(this.playerIndex); }
    }

    protected void Awake()
    {
        // Both events are static, so the handlers are removed in OnDestroy.
        PlayerInfo.Modified += this.PlayerInfoOnModified;
        UIArenaSelector.Submit += this.UIArenaSelectorOnSubmit;
    }

    protected void OnDestroy()
    {
        PlayerInfo.Modified -= this.PlayerInfoOnModified;
        UIArenaSelector.Submit -= this.UIArenaSelectorOnSubmit;
    }

    protected void OnEnable()
    {
        this.UpdateUI();
    }

    private void PlayerInfoOnModified(PlayerInfo info)
    {
        if (info == this.Slot)
        {
            this.UpdateUI();
        }
    }

    private void UIArenaSelectorOnSubmit(UIArenaSelector arenaSelector, UIInteractiveObject interactiveObject, UICursor cursor)
    {
        PlayerInfo playerInfo = this.Slot;
        if (playerInfo.IsInPlay && playerInfo.InputPlayerID == cursor.InputPlayerID)
        {
            playerInfo.SelectedArena = arenaSelector.Arena;
        }
    }

    private void UpdateUI()
    {
        PlayerInfo playerInfo = this.Slot;
        CharacterSkin skin = playerInfo.CharacterSkin;
        this.portraitImage.sprite = skin != null ? skin.Portrait : null;
        this.nameText.text = skin != null ? skin.SkinName : "?";

        PlayableArena arena = playerInfo.IsInPlay || CanShowArenaForNotInPlayPlayers ? playerInfo.SelectedArena : null;
        this.arenaPreview.gameObject.SetActive(arena != null);
        this.arenaPreview.Arena = arena;
    }
}

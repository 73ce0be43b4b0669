using System;
using System.Collections.Generic;

/// <summary>
/// One player slot of the game controller's roster: the Rewired player behind it, whether it
/// plays, its skin, its arena pick and its teammates.
/// </summary>
[Serializable]
public class PlayerInfo
{
    /// <summary>
    /// Raised whenever the play state, skin, arena or teammates of a slot change.
    /// </summary>
    public static event Action<PlayerInfo> Modified;

    /// <summary>
    /// The Rewired player that controls this slot.
    /// </summary>
    public int InputPlayerID;

    private bool isInPlay;
    private CharacterSkin characterSkin;
    private PlayableArena selectedArena;
    // Teammates are other slots of the roster, so they are referenced rather than serialized.
    private List<PlayerInfo> teamMates = new List<PlayerInfo>();

    public bool IsInPlay
    {
        get { return isInPlay; }
        set
        {
            isInPlay = value;
            OnModified();
        }
    }

    public CharacterSkin CharacterSkin
    {
        get { return characterSkin; }
        set
        {
            characterSkin = value;
            OnModified();
        }
    }

    public PlayableArena SelectedArena
    {
        get { return selectedArena; }
        set
        {
            selectedArena = value;
            OnModified();
        }
    }

    public int TeamMatesCount
    {
        get { return teamMates.Count; }
    }

    public PlayerInfo GetTeamMateAtIndex(int index)
    {
        return teamMates[index];
    }

    /// <summary>
    /// The input player IDs of the whole team: this slot's first, then its teammates'.
    /// </summary>
    public List<int> GetPlayerIDsInTeam()
    {
        var playerIDs = new List<int> {InputPlayerID};
        for (int i = 0; i < teamMates.Count; i++)
        {
            playerIDs.Add(teamMates[i].InputPlayerID);
        }

        return playerIDs;
    }

    /// <summary>
    /// Leaves the slot out of play, with no skin, no arena and no teammates.
    /// </summary>
    public void Reset()
    {
        isInPlay = false;
        characterSkin = null;
        selectedArena = null;
        teamMates.Clear();
        OnModified();
    }

    private void OnModified()
    {
        if (Modified != null)
        {
            Modified(this);
        }
    }
}

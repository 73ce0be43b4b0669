using System.Collections.Generic;

/// <summary>
/// A team of a match: its ID and the input player IDs of its members.
/// </summary>
public class PlayerTeam
{
    public PlayerTeam(int id, List<int> players)
    {
        ID = id;
        Players = players;
    }

    public int ID { get; private set; }

    public List<int> Players { get; private set; }
}

/// <summary>
/// States of the game controller, from the menus through match making to the match and its
/// scoreboard.
/// </summary>
public enum GameState
{
    MainMenu,
    StartingMatch,
    FindingMatch,
    CreatedLobby,
    Game,
    Scoreboard
}

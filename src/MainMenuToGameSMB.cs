/// <summary>
/// Animator state behaviour with no members of its own beyond SMBEvents.
/// </summary>
public class MainMenuToGameSMB : SMBEvents
{
}

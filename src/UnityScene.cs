using System;

/// <summary>
/// A serializable reference to a scene asset by its path, e.g. "Assets/Scenes/MainMenu.unity".
/// </summary>
[Serializable]
public class UnityScene
{
    public string Path;

    public bool HasValue
    {
        get { return !string.IsNullOrEmpty(Path); }
    }

    /// <summary>
    /// Matches Scene.path.GetHashCode() of the loaded scene.
    /// </summary>
    public int FullPathHash
    {
        get { return Path.GetHashCode(); }
    }

    /// <summary>
    /// The path, as SceneManager.LoadScene and NetworkManager.ServerChangeScene take it.
    /// </summary>
    public static implicit operator string(UnityScene scene)
    {
        return scene.Path;
    }
}

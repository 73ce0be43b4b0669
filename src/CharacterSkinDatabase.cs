using System.Collections.Generic;
using FullInspector;
using UnityEngine;

/// <summary>
///   Stores all the registered character skins.
/// </summary>
[CreateAssetMenu(menuName = "Circle of Sumo/Skins/Character Skin Database", fileName = "CharacterSkinDatabase")]
public class CharacterSkinDatabase : BaseScriptableObject
{
  public List<CharacterSkin> CharacterSkins;
  
  /// <summary>
  ///   The folder path to where the character skins reside.
  /// </summary>
  public string FolderPath
  {
    // A path inside the project's Resources folder, starting and ending with a slash.
    get
    {
      return "/Resources/CharacterSkins/";
    }
  }
}

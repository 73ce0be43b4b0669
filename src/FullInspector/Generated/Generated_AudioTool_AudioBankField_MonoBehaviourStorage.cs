/*
 * Empty container MonoBehaviour for AudioTool.AudioBankField. The empty name in AddComponentMenu
 * hides it from the Add Component menu.
 */
using UnityEngine;

namespace FullInspector.Generated
{
    [AddComponentMenu("")]
    public class Generated_AudioTool_AudioBankField_MonoBehaviourStorage : FullInspector.Internal.fiPropertyDrawerMonoBehaviorContainer<AudioTool.AudioBankField>
    {
    }
}

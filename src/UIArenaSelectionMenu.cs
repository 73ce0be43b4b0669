/*
 * Builds the arena menu with one selector per database arena, in list order. Each selector comes
 * from a prefab pool and is placed under a panel.
 */
using System.Linq;
using UnityEngine;

public class UIArenaSelectionMenu : MonoBehaviour
{
    public UIArenaSelector ArenaSelectorPrefab;
    [SerializeField] protected RectTransform arenaSelectorsPanel;

    protected void Reset()
    {
        // Picks the first RectTransform named Panel, searching this object and its children.
        this.arenaSelectorsPanel = this.GetComponentsInChildren<RectTransform>().FirstOrDefault(rt => rt.name == "Panel");
    }

    protected void Awake()
    {
        PrefabPool<UIArenaSelector> pool = GamePools.GetPoolsCollection("Pool", true).GetPrefabPool(this.ArenaSelectorPrefab);

        foreach (PlayableArena playableArena in CircleOfSumo.PlayableArenaDatabase.PlayableArenas)
        {
            UIArenaSelector arenaSelector = pool.Spawn();
            // Passing false keeps the selector's local layout values instead of preserving its
            // world position.
            arenaSelector.transform.SetParent(this.arenaSelectorsPanel, false);
            arenaSelector.Arena = playableArena;
        }
    }
}

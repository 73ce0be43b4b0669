/*
 * Gives scene-wide access to the main Canvas, its StageCover and its countdown panel through
 * static properties that read through the singleton Instance. Reset fills any missing references
 * in the editor, and OnAwake runs it again at runtime before spawning the demo text prefab under
 * the canvas.
 */
using TMPro;
using UnityEngine;

public class GameUI : Singleton<GameUI>
{
    [SerializeField] protected Canvas canvas;
    [SerializeField] protected StageCover stageCover;
    [SerializeField] protected UICountdownPanel countdownPanel;

    [SerializeField] protected TextMeshProUGUI alphaDemoTextPrefab;

    public static Canvas Canvas
    {
        get { return Instance.canvas; }
    }

    public static StageCover StageCover
    {
        get { return Instance.stageCover; }
    }

    public static UICountdownPanel CountdownPanel
    {
        get { return Instance.countdownPanel; }
    }

    protected void Reset()
    {
        if (this.canvas == null)
        {
            this.canvas = FindObjectOfType<Canvas>();
        }

        if (this.stageCover == null)
        {
            // A Canvas must exist in the scene, because this lookup and the one below both go
            // through this.canvas.
            this.stageCover = this.canvas.GetComponentInChildren<StageCover>();
        }

        if (this.countdownPanel == null)
        {
            // Passing true includes inactive children, because the countdown panel turns itself
            // off after each countdown.
            UICountdownPanel[] panels = this.canvas.GetComponentsInChildren<UICountdownPanel>(true);
            this.countdownPanel = panels != null && panels.Length > 0 ? panels[0] : null;
        }
    }

    protected override void OnAwake()
    {
        base.OnAwake();

        if (Application.isPlaying)
        {
            this.Reset();
        }

        if (Application.isPlaying && this.alphaDemoTextPrefab != null && this.canvas != null)
        {
            Instantiate(this.alphaDemoTextPrefab, this.canvas.transform);
        }
    }
}

using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The curtain that hides the stage during transitions. Move() slides it over the screen and
/// raises StageHidden once covered; after the next scene load it slides away and raises
/// StageShown. It runs on unscaled time, so it also moves while the game is paused.
/// </summary>
public class StageCover : MonoBehaviour
{
    /// <summary>
    /// Visibility of the cover itself: Shown while it hides the stage.
    /// </summary>
    public enum StageVisibility
    {
        Hidden,
        Moving,
        Shown
    }

    [Tooltip("Seconds")]
    public float MoveDuration = 0.5f;

    private bool isCovered;
    private bool isMoving;
    private bool isCovering;
    private float moveTimer;

    public static event Action StageHidden;
    public static event Action StageShown;

    /// <summary>
    /// Shared by every cover, so a cover of a newly loaded scene knows the stage is covered.
    /// </summary>
    public static StageVisibility StageCurrentVisibility { get; set; }

    protected void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;

        // A cover enabled while the stage is covered starts over the screen, and uncovers with the
        // others after the scene load.
        isCovered = StageCurrentVisibility == StageVisibility.Shown;
        SetCoverage(isCovered ? 1 : 0);
    }

    protected void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        isMoving = false;
    }

    /// <summary>
    /// Covers the stage.
    /// </summary>
    public void Move()
    {
        gameObject.SetActive(true);
        StartMoving(true);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        if (isCovered)
        {
            StartMoving(false);
        }
    }

    private void StartMoving(bool cover)
    {
        isCovered = false;
        isMoving = true;
        isCovering = cover;
        moveTimer = 0;
        StageCurrentVisibility = StageVisibility.Moving;
    }

    protected void Update()
    {
        if (!isMoving)
        {
            return;
        }

        moveTimer += Time.unscaledDeltaTime;
        float progress = Mathf.Clamp01(moveTimer / MoveDuration);
        SetCoverage(isCovering ? progress : 1 - progress);
        if (progress < 1)
        {
            return;
        }

        isMoving = false;
        if (isCovering)
        {
            isCovered = true;
            StageCurrentVisibility = StageVisibility.Shown;
            if (StageHidden != null)
            {
                StageHidden();
            }
        }
        else
        {
            // Every cover of the scene uncovers together; only the first to finish tells.
            bool wasHidden = StageCurrentVisibility == StageVisibility.Hidden;
            StageCurrentVisibility = StageVisibility.Hidden;
            gameObject.SetActive(false);
            if (!wasHidden && StageShown != null)
            {
                StageShown();
            }
        }
    }

    /// <summary>
    /// Places the cover from just above the screen (0) to over its centre (1).
    /// </summary>
    private void SetCoverage(float coverage)
    {
        transform.position = new Vector3(Screen.width * 0.5f, Screen.height * (1.5f - coverage));
    }
}

/*
 * Sets up a CanvasScaler and an AspectRatioFitter on the same GameObject so the UI keeps a target
 * aspect ratio, 16:9 by default. Reset finds or adds both components in the editor, and Start
 * applies the configuration once from the current screen size.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasConfigurator : MonoBehaviour
{
    [SerializeField] private CanvasScaler canvasScaler;
    [SerializeField] private AspectRatioFitter aspectRatioFitter;
    public float AspectRatio = 16f / 9f;

    protected void Reset()
    {
        this.canvasScaler = GetComponent<CanvasScaler>();
        this.aspectRatioFitter = GetComponent<AspectRatioFitter>();

        if (this.canvasScaler == null)
        {
            this.canvasScaler = gameObject.AddComponent<CanvasScaler>();
        }

        if (this.aspectRatioFitter == null)
        {
            this.aspectRatioFitter = gameObject.AddComponent<AspectRatioFitter>();
        }
    }

    protected void Start()
    {
        this.ConfigureCanvas();
    }

    protected void OnDestroy()
    {

    }

    public void ConfigureCanvas()
    {
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;

        float screenAspectRatio = screenWidth/screenHeight;

        // A screen as wide as the target or narrower, such as 1024x768 at 1.33, scales by width
        // (0) and keeps the target ratio. A wider one, such as 2560x1080 at 2.37, scales by height
        // (1) and fits the screen's own ratio.
        if (screenAspectRatio <= AspectRatio)
        {
            this.canvasScaler.matchWidthOrHeight = 0f;
            this.aspectRatioFitter.aspectRatio = this.AspectRatio;
        }
        else
        {
            this.canvasScaler.matchWidthOrHeight = 1f;
            this.aspectRatioFitter.aspectRatio = screenAspectRatio;
        }
    }
}

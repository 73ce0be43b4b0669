/*
 * Drifts a sprite to the right at a speed picked once between MinSpeed and MaxSpeed, and wraps it
 * back to the left edge once it has passed OutOfStageThreshold and no camera is rendering it.
 */
using UnityEngine;

public class Cloud : MonoBehaviour
{
    public bool RandomYPosition;
    public float MinSpeed = 0.1f;
    public float MaxSpeed = 1;
    public float OutOfStageThreshold = 30;
    public float YSpawnRange = 1;

    [SerializeField]
    private SpriteRenderer spriteRenderer;
    private float currentSpeed;

    private void Reset()
    {
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
    }

    private void Awake()
    {
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
        currentSpeed = Random.Range(MinSpeed, MaxSpeed);
    }

    private void Update()
    {
        Vector3 position = transform.position;
        position.x += currentSpeed * Time.deltaTime;
        transform.position = position;

        // The sprite's lower-left bounds corner is taken to world space, so the whole sprite must
        // be past the threshold before it wraps.
        var cloudPosition = (Vector2)transform.TransformPoint(new Vector2(spriteRenderer.sprite.bounds.min.x, spriteRenderer.sprite.bounds.min.y));
        if (cloudPosition.x > OutOfStageThreshold && !spriteRenderer.isVisible)
        {
            // The cloud reappears half its width beyond the negative threshold; with threshold 30
            // and width 4 that is x = -32.
            position.x = -(OutOfStageThreshold + spriteRenderer.bounds.size.x * 0.5f);
            if (RandomYPosition)
            {
                position.y = Random.Range(-YSpawnRange, YSpawnRange);
            }
            transform.position = position;
        }
    }
}

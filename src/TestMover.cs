/*
 * Moves the object back and forth around its starting position along Direction, and the length of
 * Direction sets the amplitude.
 */
using UnityEngine;

public class TestMover : MonoBehaviour
{
    public float Period = 5f;
    public Vector2 Direction = new Vector2(1f, 0f);
    
    private Vector3 startingPosition;
    private float timer;

    protected void Awake()
    {
        startingPosition = this.transform.position;
    }

    protected void Update()
    {
        timer += UnityEngine.Time.deltaTime;

        // Sin(timer/Period) makes one full cycle take 2π·Period seconds, which is about 31.4 s at
        // the default of 5.
        this.transform.position = this.startingPosition + (Direction*UnityEngine.Mathf.Sin(timer/Period)).ToVector3();
    }
}

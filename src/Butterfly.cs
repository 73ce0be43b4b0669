/*
 * Moves this object around inside the XMin..XMax, YMin..YMax rectangle by adding a velocity (x,y)
 * to its local position each physics step. Crossing an edge picks a new random component pointing
 * back inside. Every TimeMin..TimeMax seconds a fully random velocity is chosen. Each change turns
 * the sprite to match the heading and sets the animator's fast-moving flag.
 */
using UnityEngine;

public class Butterfly : MonoBehaviour
{
	[SerializeField]
	private Animator animator;

	public float MaxSpeed;
	public float XMax;
	public float YMax;
	public float XMin;
	public float YMin;
	public float TimeMin;
	public float TimeMax;

	private float x;
	private float y;
	private float time;
	private float timeForNextCycle;
	private float angle;

	private int isMovingFastHash = Animator.StringToHash("IsMovingFast");
	void Start()
	{
		x = Random.Range(-MaxSpeed, MaxSpeed);
		y = Random.Range(-MaxSpeed, MaxSpeed);
		// Example: x 0 and y 1 give an Atan2 of 90°, plus 90, for a z rotation of 180°.
		angle = (Mathf.Atan2(y, x) * Mathf.Rad2Deg) + 90;
		transform.localRotation = Quaternion.Euler(0, 0, angle);
		timeForNextCycle = Random.Range(TimeMin, TimeMax);
	}

	void FixedUpdate()
	{
		time = time + Time.fixedDeltaTime;
		if (transform.localPosition.x > XMax)
		{
			// Only x is replaced, by a value in [-MaxSpeed, 0], so the object heads back left
			// while keeping its vertical motion.
			x = Random.Range(-MaxSpeed, 0);
			angle = (Mathf.Atan2(y, x) * Mathf.Rad2Deg) + 90;
			transform.localRotation = Quaternion.Euler(0, 0, angle);
			// Each bounce restarts the timer, which postpones the next random change of direction.
			time = 0;
		}
		if (transform.localPosition.x < XMin)
		{
			x = Random.Range(0, MaxSpeed);
			angle = (Mathf.Atan2(y, x) * Mathf.Rad2Deg) + 90;
			transform.localRotation = Quaternion.Euler(0, 0, angle);
			time = 0;
		}
		if (transform.localPosition.y > YMax)
		{
			y = Random.Range(-MaxSpeed, 0);
			angle = (Mathf.Atan2(y, x) * Mathf.Rad2Deg) + 90;
			transform.localRotation = Quaternion.Euler(0, 0, angle);
			time = 0;
		}
		if (transform.localPosition.y < YMin)
		{
			y = Random.Range(0, MaxSpeed);
			angle = (Mathf.Atan2(y, x) * Mathf.Rad2Deg) + 90;
			transform.localRotation = Quaternion.Euler(0, 0, angle);
			time = 0;
		}
		if (time > timeForNextCycle)
		{
			x = Random.Range(-MaxSpeed, MaxSpeed);
			y = Random.Range(-MaxSpeed, MaxSpeed);
			angle = (Mathf.Atan2(y, x) * Mathf.Rad2Deg) + 90;
			transform.localRotation = Quaternion.Euler(0, 0, angle);
			time = 0;
			timeForNextCycle = Random.Range(TimeMin, TimeMax);
		}
		// The flag is off only when both components lie strictly within ±0.02 units per step.
		if (x < 0.02 && x > -0.02 && y < 0.02 && y > -0.02){
			animator.SetBool(isMovingFastHash,false);
		}
		else {
			animator.SetBool(isMovingFastHash, true);
		}
		// The displacement is added per step without Time.fixedDeltaTime, so real speed depends on
		// the physics rate.
		transform.localPosition = new Vector3(transform.localPosition.x + x, transform.localPosition.y + y, transform.localPosition.z);
	}
}

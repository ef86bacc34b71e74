using UnityEngine;

// This class manages the camera movement, setting the camera in a static location,
// but also kind of shakes the screen if the player gets hit, and allows smooth transitions
// into the two camera positions:
// (1) Start camera position - The one that you see when a level starts, before the game starts.
// (2) InGame camera position - The one you see when the game is actually being played
public class MainCamera : MonoBehaviour {

	public Vector2 maxAmplitude;
    public Vector2 frequencyMultiplier;

	public bool IsMoving  { get; private set; }
	public bool IsShaking { get; private set; }

	private float movingStartTimestamp;
	private float movingEndTimestamp;
	private Vector2 movingStartPosition;
	private Vector2 targetPosition;
	private float shakingAmplitudePercentage;
	private float shakingStartTimestamp;
	private float shakingEndTimestamp;
	private Vector2 currentPosition;
	private Vector2 shakingPositionOffset;

	void Awake()
	{
		currentPosition = this.transform.position;
	}

	void Start()
	{
		IsShaking = false;
        IsMoving = false;
	}

	void Update()
	{
		// Taken before the updates so the frame that ends a move or shake still writes the final
		// position and the cleared offset.
		bool modified = IsMoving || IsShaking;
		float amount;

		if (IsMoving)
		{
			if (Time.time < movingEndTimestamp)
			{
				amount = (Time.time - movingStartTimestamp) / (movingEndTimestamp - movingStartTimestamp);
                // SmoothStep eases in and out, and currentPosition excludes the shake offset, so
                // shaking never drifts the base position.
                this.currentPosition = new Vector2(Mathf.SmoothStep(this.movingStartPosition.x, this.targetPosition.x, amount), Mathf.SmoothStep(this.movingStartPosition.y, this.targetPosition.y, amount));
			}
			else
			{
				StopMoving();
			}
		}

		if (IsShaking)
		{
			if (Time.time < shakingEndTimestamp)
			{
				amount = (Time.time - shakingStartTimestamp) / (shakingEndTimestamp - shakingStartTimestamp);
				// The amplitude decays linearly from its peak to zero over the shake, for example
				// a 50% shake of maxAmplitude 2 starts at 1.
				var offsetMax = new Vector2(Mathf.Lerp((this.maxAmplitude.x * shakingAmplitudePercentage / 100.0f), 0, amount), Mathf.Lerp((this.maxAmplitude.y * shakingAmplitudePercentage / 100.0f), 0, amount));
				shakingPositionOffset = new Vector2(Mathf.Sin(Time.time * this.frequencyMultiplier.x) * offsetMax.x,
				                                    Mathf.Sin(Time.time * this.frequencyMultiplier.y) * offsetMax.y);
			}
			else
			{
				StopShaking();
			}
		}

		if (modified)
		{
			Vector3 currentPosition3D = new Vector3(this.currentPosition.x + shakingPositionOffset.x, this.currentPosition.y + shakingPositionOffset.y, this.transform.position.z);
			this.transform.position = currentPosition3D;
		}
	}


	// Moves the camera smoothly to the given position
	public void MoveTo(Vector2 position, float duration)
	{
        // Moving starts from the position without the shake offset.
        this.movingStartPosition = this.currentPosition;
        this.targetPosition = position;
        this.movingStartTimestamp = Time.time;
        movingEndTimestamp = Time.time + duration;
        IsMoving = true;
	}

	public void StartShaking(float amplitudePercentage, float duration)
	{
		// A shake started during another one keeps the running timing, so repeated hits do not
		// extend it.
		if (!IsShaking)
		{
			this.shakingStartTimestamp = Time.time;
			this.shakingEndTimestamp = Time.time + duration;	
		}

		// A weaker hit never lowers a stronger shake already running; the value is held between 0
		// and 100.
		this.shakingAmplitudePercentage = Mathf.Max(Mathf.Clamp(amplitudePercentage, 0.0f, 100.0f), this.shakingAmplitudePercentage);
		IsShaking = true;
	}

	public void StopShaking()
	{
		IsShaking = false;
		this.shakingPositionOffset = Vector2.zero;
		this.shakingAmplitudePercentage = 0.0f;
	}

	public void StopMoving()
	{
		IsMoving = false;
		// Snaps to the exact target because the last interpolated frame can stop short of it.
		this.currentPosition = targetPosition;
	}
}

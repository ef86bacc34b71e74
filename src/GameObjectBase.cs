using UnityEngine;

/// <summary>
/// Base for scene objects; on Start it sets depth from height, then runs the subclass setup.
/// </summary>
public abstract class GameObjectBase : MonoBehaviour
{
    protected abstract void StartInternal();

	protected void SetDepth()
	{
		var newPosition = transform.position;
		// Copies y into z so objects lower on screen sort in front of those above them; this runs
		// only once, so moving objects keep their starting depth.
		newPosition.z = newPosition.y;
		transform.position = newPosition;
	}

	// Start is called before the first frame update
	void Start()
    {
		SetDepth();

		StartInternal();
	}
}

/*
 * Plays a flame effect that destroys itself after a random number of finished loops.
 */
using UnityEngine;

public class FlameParticle : MonoBehaviour
{
	public int minNumberOfLoops, maxNumberOfLoops;
	int numberOfLoops, numberOfFinishedLoops;

    // Start is called before the first frame update
    void Start()
    {
		// The integer Random.Range excludes its maximum, so the +1 makes both bounds possible; min
		// 2 and max 4 give 2, 3 or 4.
		numberOfLoops = Random.Range(minNumberOfLoops, maxNumberOfLoops + 1);
    }

	void OnLoopFinished()
	{
		numberOfFinishedLoops += 1;
		if (numberOfFinishedLoops == numberOfLoops) 
		{
			Destroy(this.gameObject);
		}
	}
}

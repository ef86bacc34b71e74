/*
 * Drives a crafted truck sideways into the tree with the lowest HP, reports the hit to GameLogic,
 * then reverses out and destroys itself. Initialize picks the tree, works out the start and stop
 * points, and starts the "In" animation and arrival sound. Update is a three-state machine timed
 * from startTimestamp: ComingIn moves toward the tree, WaitingForSfx holds until the arrival clip
 * ends, and BackingOut moves back out. The back-out time equals the back-out clip's length, so the
 * motion and the sound end together.
 */
using UnityEngine;

public class Firetruck : CraftingItemBase
{
	public AudioClip comingInSfx;
	public AudioClip backOutSfx;
	public float comingInDuration;
	float backOutDuration;
	public float cameraShakeAmplitudePercentage;
	public float cameraShakeDuration;

	enum FiretruckState
	{
		ComingIn,
		WaitingForSfx,
		BackingOut
	}

	GameLogic gameLogic;
	TreeObject targetTree;
	Vector3 targetPosition, startPosition;
	bool fromRightToLeft;
	float startTimestamp;
	AudioSource audiosource;
	Animator animator;
	FiretruckState state;

	public override void Initialize(CraftingSlot slot)
	{
		gameLogic = GameObject.Find("GameLogic").GetComponent<GameLogic>();

		var trees = gameLogic.GetTrees();
		var lowestHPIndex = 0;
		// Linear scan from index 1, since index 0 is the first candidate; on equal HP the earlier
		// tree is kept.
		for (var i = 1; i < trees.Length; ++i)
		{
			if (trees[i].HP < trees[lowestHPIndex].HP) lowestHPIndex = i;
		}
		targetTree = trees[lowestHPIndex];
		fromRightToLeft = targetTree.transform.position.x < 0f;
		targetPosition = targetTree.transform.position;
		// The stop point is the tree's edge on the approach side: a tree at x=-3 with half-width 1
		// gives a target x of -2, while a tree at x=4 gives 3.
		targetPosition.x += targetTree.GetComponent<BoxCollider2D>().bounds.extents.x * (!fromRightToLeft ? -1 : 1);
		startPosition = targetPosition;
		// The start point is 25 units further out on that same side, e.g. x=23 for a target at -2.
		startPosition.x += 25f * (!fromRightToLeft ? -1 : 1);
		// A truck heading left to right is mirrored so that it faces the way it moves.
		if (!fromRightToLeft) transform.localScale = new Vector3(-1f, 1f, 1f);

		startTimestamp = Time.time;

		audiosource = GetComponent<AudioSource>();
		audiosource.clip = comingInSfx;
		audiosource.loop = false;
		audiosource.Play();

		animator = GetComponent<Animator>();
		animator.Play("In", 0);

		state = FiretruckState.ComingIn;
		backOutDuration = backOutSfx.length;
	}

	void Update()
	{
		switch (state)
		{
			case FiretruckState.ComingIn:
				var timeSinceStarted = Time.time - startTimestamp;
				if (timeSinceStarted <= comingInDuration)
				{
					var t = timeSinceStarted / comingInDuration;
					// Squaring twice gives t⁴, an ease-in: at half the duration t is 0.0625, so
					// the truck has covered only about 6% of the way and speeds up toward the
					// tree.
					t *= t;
					t *= t;
					var newPosition = new Vector3(Mathf.Lerp(startPosition.x, targetPosition.x, t), targetPosition.y, targetPosition.z);
					transform.position = newPosition;
				}
				else
				{

					// This runs only on the frame the state changes, so the hit is reported once,
					// and the snap removes any overshoot from the last frame.
					gameLogic.OnFiretruckHitTree(this, targetTree, fromRightToLeft);
					animator.Play("Idle", 0);
					transform.position = targetPosition;
					state = FiretruckState.WaitingForSfx;
				}
				break;

			case FiretruckState.WaitingForSfx:
				// The arrival clip was set to not loop, so this becomes true once it finishes.
				if (!audiosource.isPlaying)
				{
					animator.Play("Out", 0);
					state = FiretruckState.BackingOut;
					audiosource.clip = backOutSfx;
					audiosource.Play();
					// Resets the clock so that BackingOut measures its time from this frame.
					startTimestamp = Time.time;
				}
				break;

			case FiretruckState.BackingOut:
				timeSinceStarted = Time.time - startTimestamp;
				if (timeSinceStarted <= backOutDuration)
				{
					var newPosition = new Vector3(Mathf.Lerp(targetPosition.x, startPosition.x, timeSinceStarted / backOutDuration), startPosition.y, startPosition.z);
					transform.position = newPosition;
				}
				else
				{
					Destroy(gameObject);
				}
				break;

			default: break;
		}
	}
}

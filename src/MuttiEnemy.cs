/*
 * An enemy that, while attacking, walks a waypoint path and every delayBetweenSpawnings seconds
 * stops to play a spawning animation that creates a new enemy; it releases enemiesToSpawnUponDeath
 * more when it dies. UpdateAttackingState starts a spawn by setting isSpawning, which makes later
 * attacking updates do nothing. OnSpawn and OnSpawningAnimationFinished are not called in this
 * code; OnSpawn creates the enemy through gameLogic.SpawnNewbornEnemy, and walking resumes only
 * once OnSpawningAnimationFinished clears isSpawning.
 */
using UnityEngine;

public class MuttiEnemy : Enemy {
    public AudioClip[] spawnSfx;
    public GameObject enemyToSpawn;
    public float delayBetweenSpawnings;
    public int enemiesToSpawnUponDeath;

    private bool isSpawning;
    private float lastSpawnTimestamp;
    private Transform babySpawnPosition;
    private bool spawningDirectionLeft;

    void Awake()
    {
        babySpawnPosition = this.transform.Find("enemySpawnPosition");
    }

    protected override void StartInternal()
    {
        base.StartInternal();
        isSpawning = false;
        // Starting the timer here puts the first spawn a full delayBetweenSpawnings after start
        // instead of on the first attacking frame.
        lastSpawnTimestamp = Time.time;
    }

    protected override void UpdateInternal() {
		if (IsAlive()) {
			switch (this.currentState) {
			case Enemy.EnemyState.Attacking:
				this.UpdateAttackingState();
				break;
				
			case Enemy.EnemyState.Climbing:
				this.UpdateClimbingState();
				break;
				
			case Enemy.EnemyState.SittingOnTree:
				this.UpdateSittingOnTreeState();
				break;
				
			case Enemy.EnemyState.FlyingOutOfScreen:
				this.UpdateFlyingOutOfScreenState();
				break;
			}
		} else { // Corpse
			// The corpse fades out over its last half second, with alpha = corpseTimeLeft * 2. For
			// example, 0.25 s left gives alpha 0.5.
			float corpseTimeLeft = this.deathTimestamp + this.removeCorpseAfter - Time.time;
			if (corpseTimeLeft <= 0) {
				Destroy(this.gameObject);
			} else if (corpseTimeLeft <= 0.5f) {
				this.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, corpseTimeLeft * 2.0f);
			}
		}
    }

    protected override void UpdateAttackingState() 
    {
        if (!isSpawning) 
        {
            Animator animator = GetComponent<Animator>();
            Rigidbody2D rigidbody2D = GetComponent<Rigidbody2D>();

            bool spawnNewbornEnemy = Time.time - lastSpawnTimestamp >= delayBetweenSpawnings;

            if (spawnNewbornEnemy)
            {
                isSpawning = true;

                var velocity = rigidbody2D.velocity;
                // Moving left flips the sprite and records spawningDirectionLeft = false for the
                // later OnSpawn call. Mathf.Sign(0) is 1, so a standing enemy counts as moving
                // right.
                if (Mathf.Sign(velocity.x) < 0)
                {
                    this.transform.localScale = new Vector3(-1, 1, 1);
                    spawningDirectionLeft = false;
                }
                else
                {
                    this.transform.localScale = Vector3.one;
                    spawningDirectionLeft = true;
                }

                if (this.audiosource != null)
                {
                    // The int overload of Random.Range excludes its upper bound, so every clip can
                    // be picked. spawnSfx must not be empty when an audio source is set.
                    int index = Random.Range(0, spawnSfx.Length);
                    this.audiosource.clip = spawnSfx[index];
                    this.audiosource.Play();
                }

                animator.Play("Spawning", 0);
                lastSpawnTimestamp = Time.time;
                // Returning here skips movement on the frame the spawn begins.
                return;
            }

            if (Time.time - lastPathRefreshTimestamp >= recalculatePathInterval)
            {
                FindPath();
            }

            Vector2 currentPosition = new Vector2(transform.position.x, transform.position.y);
            float distanceToWaypoint = (currentPosition - targetPositions[targetPositionIndex]).magnitude;
            if (distanceToWaypoint <= 0.50f)
            {
                // If we reached the target waypoint let's make sure to use the next position (or the same if there's no more in the list yet...)
                targetPositionIndex = Mathf.Clamp(targetPositionIndex + 1, 0, targetPositions.Count - 1);
            }

            Vector2 direction = (targetPositions[targetPositionIndex] - currentPosition).normalized;
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            // PingPong yields 0..deviation; doubling it and subtracting deviation sweeps the
            // heading across ±deviation. With a deviation of 10, the heading moves between -10 and
            // +10 degrees.
            angle += Mathf.PingPong(Time.time * walkingDirectionDeviationSpeed, walkingDirectionDeviation) * 2 - walkingDirectionDeviation;
            direction = new Vector2(Mathf.Cos(Mathf.Deg2Rad * angle), Mathf.Sin(Mathf.Deg2Rad * angle));

            // The force scales with walkingSpeedPercentage, so a value of 50 applies half of
            // forceMultiplier.
            Vector2 newVelocity = direction * this.forceMultiplier * (this.walkingSpeedPercentage / 100.0f) * Time.deltaTime;
            rigidbody2D.AddForce(newVelocity);

            Vector2 velocity2d = rigidbody2D.velocity;
            // The animation follows the dominant velocity axis, so diagonal motion picks whichever
            // component is larger.
            if (Mathf.Abs(velocity2d.x) > Mathf.Abs(velocity2d.y))
            {
                animator.Play((Mathf.Sign(velocity2d.x) > 0) ? "Right" : "Left", 0);
            }
            else
            {
                animator.Play((Mathf.Sign(velocity2d.y) > 0) ? "Up" : "Down", 0);
            }

            HandleRandomSfx();

            Debug.DrawLine(currentPosition, currentPosition + direction * 2, Color.red, 0.0f);
            Debug.DrawLine(currentPosition, targetPositions[targetPositionIndex], Color.cyan, 0.0f);
        }
    }

    protected override void OnDeath()
    {
        base.OnDeath();

        for (int i = 0; i < enemiesToSpawnUponDeath; i++)
        {
            // Random.Range(0, 2) returns 0 or 1, so each enemy spawned on death faces a random
            // direction.
            this.gameLogic.SpawnNewbornEnemy(enemyToSpawn, this.transform.position, Random.Range(0, 2) == 0);
        }
    }

    void OnSpawn()
    {
        this.gameLogic.SpawnNewbornEnemy(enemyToSpawn, babySpawnPosition.position, spawningDirectionLeft);
    }

    void OnSpawningAnimationFinished()
    {
        // This undoes the flip applied when the spawn started.
        this.transform.localScale = Vector3.one;
        isSpawning = false;
    }
}

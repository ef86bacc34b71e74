using System;
using System.Collections.Generic;
using UnityEngine;

// Enemy class, basis for all Enemy types
// @file Enemy.cs
public abstract class Enemy : DynamicGameObjectBase
{
    /// <summary>
    /// Possible states the enemy can be in
    /// </summary>
    public enum EnemyState
    {
        Newborn,
        Attacking,
        Climbing,
        SittingOnTree,
        FlyingOutOfScreen
    }

    // Properties
    public RuntimeAnimatorController[] animationControllers;
    public float maxHealth;
    public int score;
    public float forceMultiplier;
    public float climbingSpeed;
    public float removeCorpseAfter;
    public float recalculatePathInterval;
    
    public int minWalkingDirectionDeviation;
    public int maxWalkingDirectionDeviation;
    public int minWalkingDirectionDeviationSpeed;
    public int maxWalkingDirectionDeviationSpeed;
    public int minWalkingSpeedPercentage;
    public int maxWalkingSpeedPercentage;

    public float minFlyingOutDistance;
    public float maxFlyingOutDistance;
    public float minFlyingAmplitude;
    public float maxFlyingAmplitude;
    public float flyingOutDuration;

    public float minDelayBeforeRandomSfx = 4f;
    public float maxDelayBeforeRandomSfx = 10f;

    public AudioClip[] randomSfx;
    private float nextRandomSfxTimestamp;

    public AudioClip[] deathSfx;
    
    protected GameLogic gameLogic;
    protected AudioSource audiosource;
    protected float currentHealth;
    protected EnemyState currentState;
    protected float deathTimestamp;
    protected bool hasReachedSittingPosition;
    protected int walkingDirectionDeviation = 1;
    protected int walkingDirectionDeviationSpeed;
    protected int walkingSpeedPercentage;
    protected List<Vector2> targetPositions;
    protected int targetPositionIndex;
    public TreeObject targetTree { get; private set; }

    // Fade-in animation data
    private float newbornAnimationStartTimestamp;
    private float newbornAnimationEndTimestamp;
    private Vector2 newbornAnimationStartPosition;

    // 'Flying into sky' animation data
    private float flyingOutStartTimestamp;
    private float flyingOutAmplitude;
    private Vector3 flyingOutStartPosition;
    private Vector3 flyingOutTargetPosition;
    protected float lastPathRefreshTimestamp;

    protected override void StartInternal()
    {
        audiosource = GetComponent<AudioSource>();

        nextRandomSfxTimestamp = Time.time + UnityEngine.Random.Range(minDelayBeforeRandomSfx, maxDelayBeforeRandomSfx);

        currentHealth = maxHealth;
        var animator = GetComponent<Animator>();
        // animationControllers must hold at least one entry, since Range(0, 0) yields 0 and
        // indexing an empty array throws.
        var index = UnityEngine.Random.Range(0, animationControllers.Length);
        animator.runtimeAnimatorController = animationControllers[index];
    }

    protected override void UpdateInternal()
    {
        if (IsAlive())
        {
            switch (currentState)
            {
                case EnemyState.Newborn:
                    UpdateNewbornState();
                    break;
                case EnemyState.Attacking:
                    UpdateAttackingState();
                    break;
                case EnemyState.Climbing:
                    UpdateClimbingState();
                    break;
                case EnemyState.SittingOnTree:
                    UpdateSittingOnTreeState();
                    break;
                case EnemyState.FlyingOutOfScreen:
                    UpdateFlyingOutOfScreenState();
                    break;
            }
        }
        else
        {
            float corpseTimeLeft = (deathTimestamp + removeCorpseAfter) - Time.time;

            // Despawn corpse
            if (corpseTimeLeft <= 0f)
            {
                Destroy(gameObject);
                return;
            }

            // Corpse fade-out animation
            else if (corpseTimeLeft <= 0.5f)
            {
                var sr = GetComponent<SpriteRenderer>();

                // Alpha is twice the remaining time, so the corpse fades over the last half
                // second: 0.5 s left gives 1, 0.25 s gives 0.5.
                sr.color = new Color(1f, 1f, 1f, corpseTimeLeft * 2f);
            }
        }
    }

    /// <summary>
    /// Gets called when the enemy dies - override in subclass for inheriting death behaviour
    /// </summary>
    protected virtual void OnDeath()
    {
        PlayDeathSfx();
    }

    protected void PlayDeathSfx()
    {
        if (audiosource != null && deathSfx.Length > 0)
        {
            var index = UnityEngine.Random.Range(0, deathSfx.Length);

            audiosource.clip = deathSfx[index];
            audiosource.Play();
        }
    }

    protected virtual void UpdateNewbornState()
    {
        // When the jump ends the enemy becomes a normal physics body on the ground and starts
        // walking a fresh path.
        if (Time.time >= newbornAnimationEndTimestamp)
        {
            // Enable gravity
            var rb = GetComponent<Rigidbody2D>();

            // Clears the horizontal drift from the newborn Initialize so gravity and walking
            // forces start from rest.
            rb.velocity = Vector2.zero;
            rb.isKinematic = false;

            // Disable collider trigger
            var bc = GetComponent<BoxCollider2D>();

            bc.isTrigger = false;

            // Find path to climbing position
            targetPositions = gameLogic.pathFinder.FindPath(transform.position, targetTree.climbingStartPoint);
            targetPositionIndex = 0;

            // Set state to attacking, now that the enemy is on the ground
            currentState = EnemyState.Attacking;

            return;
        }

        float age = Time.time - newbornAnimationStartTimestamp;

        // Jump animation
        Vector3 newPosition = transform.position;
        // Bounces by |cos(age * 5)| with a height that shrinks linearly to zero at age 2, shifted
        // down by 1. At age 0 this gives the start y; at age 2 it gives start y - 1.
        newPosition.y = newbornAnimationStartPosition.y + Mathf.Abs(Mathf.Cos(age * 5f) * ((2f - age)/2f)) - 1f;
        // z follows y so enemies lower on screen are drawn in front.
        newPosition.z = newPosition.y;

        transform.position = newPosition;

        // Scale-up animation
        if (age <= 0.2)
        {
            // Stretches the height from 0 to full over the first 0.2 s, e.g. age 0.1 gives 0.5.
            // Children are reset to 1 each frame.
            transform.localScale = new Vector3(1f, age * 5f, 1f);

            foreach (Transform child in transform)
            {
                child.localScale = Vector3.one;
            }
        }

        // Reset scale afterwards
        else
        {
            transform.localScale = Vector3.one;
        }
    }

    protected virtual void UpdateAttackingState()
    {
        // Re-calculate the path periodically
        if (Time.time - lastPathRefreshTimestamp >= recalculatePathInterval)
        {
            FindPath();
        }        

        // Using physics
        var position = (Vector2) transform.position;
        // targetPositions must be non-empty here or indexing throws.
        float distanceFromPoint = (position - targetPositions[targetPositionIndex]).magnitude;

        if (distanceFromPoint <= 0.5f)
        {
            // Get next point
            targetPositionIndex = Mathf.Clamp(targetPositionIndex + 1, 0, targetPositions.Count - 1);
        }
        
        Vector2 direction = (targetPositions[targetPositionIndex] - position).normalized;
        
        // Go at an angle
        // Compute base angle
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

        // Add deviation
        angle += Mathf.PingPong(Time.time * walkingDirectionDeviationSpeed, walkingDirectionDeviation) * 2f - walkingDirectionDeviation;

        // Calculate new movement vector
        direction = new Vector2(Mathf.Cos(Mathf.Deg2Rad * angle), Mathf.Sin(Mathf.Deg2Rad * angle));

        // Force is scaled by deltaTime and by the per-enemy speed percentage, so 80 applies 0.8 of
        // forceMultiplier.
        var velocity = direction * forceMultiplier * (walkingSpeedPercentage / 100f) * Time.deltaTime;

        var rb = GetComponent<Rigidbody2D>();
        rb.AddForce(velocity);

        // Animate
        var vel = rb.velocity;
        var animator = GetComponent<Animator>();

        // Ties between |x| and |y| fall to the vertical animations.
        if (Mathf.Abs(vel.x) > Mathf.Abs(vel.y))
        {
            animator.Play(Mathf.Sign(vel.x) > 0f ? "Right" : "Left");
        }
        else
        {
            animator.Play(Mathf.Sign(vel.y) > 0f ? "Up" : "Down");
        }

        HandleRandomSfx();

        Debug.DrawLine(position, position + direction * 2, Color.red, 0f);
        Debug.DrawLine(position, targetPositions[targetPositionIndex], Color.cyan, 0f);
    }

    protected virtual void UpdateClimbingState()
    {        
        Vector2 direction = new Vector2(0f, 1f);
        
        var velocity = direction * climbingSpeed * Time.deltaTime;

        var rb = GetComponent<Rigidbody2D>();
        // Velocity is set, not added, and this runs while the body is kinematic after
        // OnEnterClimbingStart.
        rb.velocity = velocity;
    }

    protected virtual void UpdateSittingOnTreeState()
    {
        if(!hasReachedSittingPosition)
        {
            // Using physics
            var position = (Vector2)transform.position;

            var rb = GetComponent<Rigidbody2D>();

            // targetPositions[0] holds the sitting spot picked in OnLeaveClimbingEnd, not a path
            // point.
            Vector2 distanceFromPoint = targetPositions[0] - position;

            if (distanceFromPoint.magnitude > 0.2f)
            {
                Vector2 direction = (targetPositions[0] - position).normalized;

                var velocity = direction * climbingSpeed * Time.deltaTime;
                rb.velocity = velocity;
            }
            else
            {
                // Snaps to the exact spot within 0.2 units, then removes the body and collider.
                // Later frames do nothing because hasReachedSittingPosition stays true.
                transform.position = new Vector3(targetPositions[0].x, targetPositions[0].y, transform.position.z);

                Destroy(rb);
                Destroy(GetComponent<BoxCollider2D>());

                var anim = GetComponent<Animator>();
                anim.Play("Down");
                // Freezes the sprite on the first frame of "Down".
                anim.speed = 0f;

                hasReachedSittingPosition = true;
            }
        }        
    }

    protected virtual void UpdateFlyingOutOfScreenState()
    {
        var now = Time.time;

        var passedTime = now - flyingOutStartTimestamp;
        var progress = passedTime / flyingOutDuration;

        // progress runs from 0 to 1 over flyingOutDuration. x moves linearly, and y rises on a
        // half sine arc, peaking at progress 0.5 and landing back at the start height.
        if(progress <= 1)
        {
            Vector3 newPosition = new Vector3(Mathf.Lerp(flyingOutStartPosition.x, flyingOutTargetPosition.x, progress),
                                              flyingOutStartPosition.y + Mathf.Sin(progress * Mathf.PI) * flyingOutAmplitude,
                                              flyingOutTargetPosition.z);

            transform.position = newPosition;
                                                                        
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Initialize enemy with a reference to the tree it is supposed to climb to
    /// </summary>
    /// <param name="target">The tree</param>
    /// <param name="gl">The game logic</param>
    public void Initialize(TreeObject target, GameLogic gl)
    {
        currentHealth = maxHealth;
        currentState = EnemyState.Attacking;
        targetTree = target;
        gameLogic = gl;

        // The integer Range excludes its maximum, so the + 1 makes the configured maximum
        // reachable.
        walkingDirectionDeviation = UnityEngine.Random.Range(minWalkingDirectionDeviation, maxWalkingDirectionDeviation + 1);
        walkingDirectionDeviationSpeed = UnityEngine.Random.Range(minWalkingDirectionDeviationSpeed, maxWalkingDirectionDeviationSpeed + 1);

        walkingSpeedPercentage = UnityEngine.Random.Range(minWalkingSpeedPercentage, maxWalkingSpeedPercentage + 1);

        // This also sets the refresh timestamp, so the next recalculation is a full interval away.
        FindPath();
    }

    /// <summary>
    /// Initialize enemy with a reference to the tree it is supposed to climb to - with 'born' animation
    /// </summary>
    /// <param name="target">The tree</param>
    /// <param name="gl">The game logic</param>
    /// <param name="newbornAnimationDuration">The duration of the fade-in animation</param>
    public void Initialize(TreeObject target, GameLogic gl, float newbornAnimationDuration, float horizontalSpeed)
    {
        // The base overload sets Attacking and computes a path. The state is then overwritten, and
        // the path is recomputed when the jump ends.
        Initialize(target, gl);
        currentState = EnemyState.Newborn;

        // Disable gravity
        var rb = GetComponent<Rigidbody2D>();

        // Kinematic with a trigger collider, the enemy drifts horizontally without gravity or
        // collisions during the jump.
        rb.isKinematic = true;
        rb.velocity = new Vector2(horizontalSpeed, 0f);

        // Enable collider trigger
        var bc = GetComponent<BoxCollider2D>();

        bc.isTrigger = true;

        newbornAnimationStartTimestamp = Time.time;
        newbornAnimationEndTimestamp = Time.time + newbornAnimationDuration;
        newbornAnimationStartPosition = transform.position;

        var animator = GetComponent<Animator>();
        animator.Play(horizontalSpeed < 0f ? "Left" : "Right");
    }

    /// <summary>
    /// Enables the enemy to seamlessly transition to an animation-only state, in which the enemy will fly into the sky after dying
    /// </summary>
    /// <param name="directionLeft"></param>
    public void InitializeFlyingOutState(bool directionLeft)
    {
        currentState = EnemyState.FlyingOutOfScreen;
        flyingOutStartTimestamp = Time.time;
        // Target starts as a copy of the start and only its x is offset, so both y and z stay
        // fixed except for the arc.
        flyingOutStartPosition = flyingOutTargetPosition = transform.position;
        flyingOutTargetPosition.x += UnityEngine.Random.Range(minFlyingOutDistance, maxFlyingOutDistance) * (directionLeft ? -1 : 1);

        flyingOutAmplitude = UnityEngine.Random.Range(minFlyingAmplitude, maxFlyingAmplitude);

        var sr = GetComponent<SpriteRenderer>();
        // Drawing on the UI layer keeps the flying enemy above the scene.
        sr.sortingLayerName = "UI";

        // Disable unnecessary components
        var rb = GetComponent<Rigidbody2D>();
        // Null checks are needed because a sitting enemy has already destroyed its body and
        // collider.
        if (rb != null)
        {
            Destroy(rb);
        }

        var collider = GetComponent<BoxCollider2D>();
        if(collider != null)
        {
            Destroy(collider);
        }

        // Play death sound
        PlayDeathSfx();

    }

    /// <summary>
    /// Returns the enemy's current state
    /// </summary>
    /// <returns>The enemy's current state</returns>
    public EnemyState GetCurrentState()
    {
        return currentState;
    }

    /// <summary>
    /// Checks whether the enemy is alive (currentHealth > 0)
    /// </summary>
    /// <returns>True, if the enemy is alive - false otherwise</returns>
    public bool IsAlive()
    {
        return currentHealth > 0f;
    }

    /// <summary>
    /// Replaces the pathfinding physics-controlled mode with the scripted climbing animation & behaviour
    /// </summary>
    /// <param name="reachedTree"></param>
    public void OnEnterClimbingStart(TreeObject reachedTree)
    {
        // This guards against repeated trigger calls resetting an enemy that is already climbing.
        if (currentState == EnemyState.Climbing) return;

        targetTree = reachedTree;

        Debug.Log("Starting climbing");

        currentState = EnemyState.Climbing;

        // Disable all inputs
        var rb = GetComponent<Rigidbody2D>();

        rb.isKinematic = true;
        rb.velocity = Vector2.zero;

        var bc = GetComponent<BoxCollider2D>();
        bc.isTrigger = true;

        var animator = GetComponent<Animator>();
        animator.Play("Climb");

        this.enableDynamicSorting = false;

        hasReachedSittingPosition = false;
    }

    /// <summary>
    /// Sets the enemy to a scripted state in which it sits on the tree trunk, generating fire on its own
    /// </summary>
    public void OnLeaveClimbingEnd()
    {
        // Only a climbing enemy may switch to sitting, so duplicate calls are ignored.
        if (currentState != EnemyState.Climbing) return;


        Debug.Log("Finished climbing");

        // Notify tree that enemy arrived, so it can start burning soon
        this.targetTree.OnEnemyArrived();

        currentState = EnemyState.SittingOnTree;        

        GetComponent<BoxCollider2D>().enabled = false;

        // Generate random end position
        float angleDegrees = (UnityEngine.Random.Range(0, 8) * 20 + 20);
        
        // The distance is 0.25, 0.75 or 1.25 units.
        float distance = (UnityEngine.Random.Range(0, 3) / 2f + 0.25f);

        targetPositions[0] = transform.position + new Vector3(Mathf.Cos(Mathf.Deg2Rad * angleDegrees), Mathf.Sin(Mathf.Deg2Rad * angleDegrees), 0f) * distance;

        // Rotates the sprite so its up axis points along the chosen angle, e.g. 90 degrees gives
        // no rotation.
        transform.rotation = Quaternion.AngleAxis(angleDegrees - 90, new Vector3(0f, 0f, 1f));
    }

    /// <summary>
    /// Generates Fire GameObject (depending on damage, different variations/colors apply) to make it burn. If health drops to (or below) 0, the enemy is killed.
    /// </summary>
    /// <param name="damage">The fire damage</param>
    /// <param name="flameParticle">The particle to instantiate</param>
    public void OnBurned(float damage, GameObject flameParticle, int playerIndex = -1)
    {
        // If enemy is already sitting on the tree or dead, return immediately
        if (!IsAlive() || currentState == EnemyState.SittingOnTree) return;

        currentHealth -= damage;

        // Add flame particle system
        if(flameParticle != null)
        {
            var flame = Instantiate(flameParticle, transform);
            // Compute position
            var bounds = GetComponent<BoxCollider2D>().bounds;

            float width = bounds.max.x - bounds.min.x;
            float height = bounds.max.y - bounds.min.y;
            // The flame is placed in the middle half of the width and the lower half of the
            // height, slightly in front in z.
            flame.transform.position = new Vector3(bounds.center.x + UnityEngine.Random.Range(-width / 4f, width / 4f), bounds.min.y + UnityEngine.Random.Range(0f, height / 2f), transform.position.z - 0.1f);
        }
        
       
        if (!IsAlive())
        {
            OnDeath();

            gameLogic.OnEnemyDied(this, playerIndex);

            // Play dying animation
            var anim = GetComponent<Animator>();
            anim.Play("Death");

            deathTimestamp = Time.time;

            var rb = GetComponent<Rigidbody2D>();
            rb.isKinematic = true;
            rb.velocity = Vector2.zero;

            var bc = GetComponent<BoxCollider2D>();
            bc.isTrigger = true;

            // Only move in front of other GameObjects, if the Enemy is not climbing
            if(currentState != EnemyState.Climbing)
            {
                var sr = GetComponent<SpriteRenderer>();
                sr.sortingLayerName = "GroundDecorations";
            }
        }
    }

    /// <summary>
    /// Automatically kills the enemy (e.g. by a trap, system kill etc.)
    /// </summary>
    public void KillByTrap()
    {
        // OnDeath is not called here, so no death sound plays for this kind of death.
        if (!IsAlive()) return;

        currentHealth = 0f;

        gameLogic.OnEnemyDied(this, -1);

        // Play dying animation
        var anim = GetComponent<Animator>();
        // The body is frozen on the climb pose instead of playing the death animation.
        anim.Play("Climb");
        anim.speed = 0;

        deathTimestamp = Time.time;

        var rb = GetComponent<Rigidbody2D>();
        rb.isKinematic = true;
        rb.velocity = Vector2.zero;

        var bc = GetComponent<BoxCollider2D>();
        bc.isTrigger = true;

        // Only move in front of other GameObjects, if the Enemy is not climbing
        if (currentState != EnemyState.Climbing)
        {
            var sr = GetComponent<SpriteRenderer>();
            sr.sortingLayerName = "GroundDecorations";
        }
    }

    /// <summary>
    /// Handles random sfx as well as the trigger by animation of sound after an 'unpredictable' amount of time
    /// </summary>
    protected void HandleRandomSfx()
    {
        if (Time.time >= nextRandomSfxTimestamp && audiosource != null)
        {
            // randomSfx must be non-empty once the timestamp passes, or indexing throws.
            var index = UnityEngine.Random.Range(0, randomSfx.Length);

            audiosource.clip = randomSfx[index];
            audiosource.Play();
            
            nextRandomSfxTimestamp = Time.time + UnityEngine.Random.Range(minDelayBeforeRandomSfx, maxDelayBeforeRandomSfx);
        }
    }

    protected void FindPath()
    {
        lastPathRefreshTimestamp = Time.time;
        // Paths always run to the tree's climbing start point from the current position, and the
        // index restarts at 0.
        targetPositions = gameLogic.pathFinder.FindPath(transform.position, targetTree.climbingStartPoint);
        targetPositionIndex = 0;
    }

}

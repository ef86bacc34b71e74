/*
 * A heavy enemy that walks the path to its target tree like the base enemy, but stops to punch
 * when it touches a barrel or a player comes within a set distance. A minimum delay between
 * punches applies. The isPunching flag gates UpdateAttackingState: once a punch starts, no walking
 * force or walk animation is applied until OnPunchAnimationFinished clears the flag. OnPunch
 * passes the moment of impact to the game logic. The two collision callbacks keep
 * isTouchingObstacle in step with contact against objects tagged "Barrel".
 */
using System;
using UnityEngine;

// Heavy enemy that punches barrels and nearby players
// @file FattyEnemy.cs
public class FattyEnemy : Enemy
{
    /// <summary>
    /// How much the camera will be shaken when the fatty enemy punches the barrel
    /// </summary>
    public float cameraShakeAmplitudePercentage;
    public float cameraShakeDuration;
    public float explosionShockwaveRadius;
    public float explosionShockwaveMaxForce;
    public float minimumDelayBetweenPunches;
    public float distanceFromPlayerToTriggerPunching;
    public AudioClip[] punchSfx;

    // Properties
    private bool isPunching;
    private bool isTouchingObstacle;
    private float lastPunchTimestamp;

    /// <summary>
    /// Base setup runs first (audio source, health, animator controller), then the punch state is
    /// reset. With lastPunchTimestamp at 0, the first punch is allowed once Time.time reaches
    /// minimumDelayBetweenPunches.
    /// </summary>
    protected override void StartInternal()
    {
        base.StartInternal();

        isTouchingObstacle = isPunching = false;
        lastPunchTimestamp = 0f;
    }

    protected override void UpdateInternal()
    {
        if (IsAlive())
        {
            // Newborn is not handled, so a FattyEnemy in that state does not move by this code.
            switch (currentState)
            {                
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

                // Alpha falls linearly from 1 at half a second left to 0 at removal; for example,
                // 0.25 s left gives alpha 0.5.
                sr.color = new Color(1f, 1f, 1f, corpseTimeLeft * 2f);
            }
        }
    }

    /// <summary>
    /// Override movement behaviour to allow for punching 
    /// </summary>
    protected override void UpdateAttackingState()
    {
        var animator = GetComponent<Animator>();
        var rb = GetComponent<Rigidbody2D>();

        // While a punch is running, this whole method does nothing, so the enemy gets no steering
        // force and keeps its punch animation.
        if (!isPunching)
        {
            bool playerInPunchingRange = false;
            foreach(var player in gameLogic.GetPlayers())
            {
                // Touching a barrel already triggers a punch on its own, so the player distance
                // check is skipped in that case. Otherwise the loop stops at the first player in
                // range.
                if (!isTouchingObstacle)
                {
                    float distanceToPlayer = (player.transform.position - transform.position).magnitude;
                    if (distanceToPlayer <= distanceFromPlayerToTriggerPunching)
                    {
                        playerInPunchingRange = true;
                        break;
                    }
                }
            }


            // Entering punching state
            if ((playerInPunchingRange || isTouchingObstacle) && Time.time - lastPunchTimestamp >= minimumDelayBetweenPunches)
            {
                // A punch also needs minimumDelayBetweenPunches to have passed since the last
                // punch started. If it hasn't, the enemy keeps walking even when a target is in
                // reach.
                isPunching = true;

                // The dominant velocity axis picks the direction, and ties go to horizontal. For
                // example, velocity (-1, 0.5) gives Punch_Left and (0.2, -3) gives Punch_Down.
                // Mathf.Sign returns 1 for zero, so a standing enemy punches right.
                string animation = "Punch_Right";
                if (Mathf.Abs(rb.velocity.x) >= Mathf.Abs(rb.velocity.y))
                {
                    if (Mathf.Sign(rb.velocity.x) < 0)
                    {
                        animation = "Punch_Left";
                    }
                    else
                    {
                        animation = "Punch_Right";
                    }
                }
                else
                {
                    if (Mathf.Sign(rb.velocity.y) < 0)
                    {
                        animation = "Punch_Down";
                    }
                    else
                    {
                        animation = "Punch_Up";
                    }
                }

                if(audiosource != null)
                {
                    // punchSfx must hold at least one clip whenever an AudioSource is present,
                    // because Random.Range(0, 0) returns 0.
                    var index = UnityEngine.Random.Range(0, punchSfx.Length);

                    audiosource.clip = punchSfx[index];
                    audiosource.Play();
                }
                
                animator.Play(animation);

                // The delay is measured from the start of a punch, not from the end of its
                // animation.
                lastPunchTimestamp = Time.time;
            }

            // Still attacking
            else
            {
                // Re-calculate the path periodically
                if (Time.time - lastPathRefreshTimestamp >= recalculatePathInterval)
                {
                    // FindPath also resets targetPositionIndex to 0 and stamps
                    // lastPathRefreshTimestamp.
                    FindPath();
                }

                

                // Using physics again
                var position = (Vector2)transform.position;
                float distanceFromPoint = (position - targetPositions[targetPositionIndex]).magnitude;

                // A waypoint counts as reached within 0.5 units. The clamp holds the index on the
                // last point, so the enemy keeps steering at the final waypoint.
                if (distanceFromPoint <= 0.5f)
                {
                    // Get next point
                    targetPositionIndex = Mathf.Clamp(targetPositionIndex + 1, 0, targetPositions.Count - 1);
                }

                // The heading is then wobbled. With deviation 10, PingPong ranges from 0 to 10,
                // and doubling it minus 10 swings the angle between -10 and +10 degrees.
                Vector2 direction = (targetPositions[targetPositionIndex] - position).normalized;

                // Go at an angle
                // Compute base angle
                float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

                // Add deviation
                angle += Mathf.PingPong(Time.time * walkingDirectionDeviationSpeed, walkingDirectionDeviation) * 2f - walkingDirectionDeviation;

                // Calculate new movement vector
                direction = new Vector2(Mathf.Cos(Mathf.Deg2Rad * angle), Mathf.Sin(Mathf.Deg2Rad * angle));

                // For example, forceMultiplier 500 at 80% speed with deltaTime 0.02 adds a force
                // of magnitude 8 this frame.
                var velocity = direction * forceMultiplier * (walkingSpeedPercentage / 100f) * Time.deltaTime;

                rb.AddForce(velocity);

                // Animate
                var vel = rb.velocity;

                // Unlike the punch choice, a tie between the axes picks a vertical walk animation
                // here.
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
        }

        
    }

    /// <summary>
    /// Called by the punching animation at the moment of impact
    /// </summary>
    private void OnPunch()
    {
        gameLogic.OnFattyEnemyPunched(this);
    }

    private void OnPunchAnimationFinished()
    {
        // Clearing the flag lets the next frame check range and walk again.
        isPunching = false;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Barrel"))
        {
            // A single flag covers every barrel, so leaving any barrel clears it.
            isTouchingObstacle = true;
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Barrel"))
        {
            isTouchingObstacle = false;
        }
    }
}

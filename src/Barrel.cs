/*
 * A destructible barrel that loses health when burned, shakes faster the more damaged it is,
 * regenerates toward full health while above zero, and plays its explosion animation once health
 * reaches zero or below. Health is set in StartInternal, drained by OnBurned and refilled in
 * UpdateInternal, and OnExplosionStarted passes the explosion to the GameLogic object found by
 * name in Awake.
 */
using UnityEngine;

public class Barrel : DynamicGameObjectBase
{
    public float maxHealth;
    public float healthRefillPerSecond;
    public float maxShakingSpeedMultiplier; // If healt == 0, speed is maxShakingSpeedMultiplier + original speed
    public float cameraShakeAmplitudePercentage;
    public float cameraShakeDuration;
    public float explosionShockwaveRadius;
    public float explosionShockwaveMaxForce;
    public float explosionMaxDamageOnEnemies;
    public float explosionMaxDamageOnBarrels;
    // Visual
    public int explosionMaxNumberOfFlameParticles;
    public GameObject explosionFlameParticle;

    private float currentHealth;
    private GameLogic gameLogic;

    private void Awake()
    {
        gameLogic = GameObject.Find("GameLogic").GetComponent<GameLogic>();
    }

    protected override void StartInternal()
    {
        currentHealth = maxHealth;
    }

    protected override void UpdateInternal()
    {
        // Refill only while damaged but still alive; at zero or below the barrel is exploding and
        // its health stays where it is.
        if (currentHealth > 0f && currentHealth < maxHealth - Mathf.Epsilon)
        {
            float healthToAdd = healthRefillPerSecond * Time.deltaTime;

            currentHealth += healthToAdd;

            Animator animator = GetComponent<Animator>();

            if (currentHealth >= maxHealth - Mathf.Epsilon)
            {
                currentHealth = maxHealth;
                animator.Play("Idle");
                animator.speed = 1f;
            }
            else
            {
                // Shake speed grows linearly with lost health: with maxShakingSpeedMultiplier 2
                // and half health left, speed is 1 + 0.5 × 2 = 2.
                float speedMultiplier = (1f - (currentHealth / maxHealth)) * maxShakingSpeedMultiplier;
                animator.speed = 1f + speedMultiplier;
            }
        }
    }

    private void Kill()
    {
        Destroy(gameObject);
    }

    public void OnBurned(float damage, GameObject flameParticle)
    {
        // Burns on a barrel already at zero or below are ignored, so the explosion animation is
        // started only once.
        if (currentHealth > 0)
        {
            currentHealth -= damage;

            if (flameParticle != null)
            {
                GameObject flame = Instantiate(flameParticle, transform);
                Bounds colliderBounds = GetComponent<BoxCollider2D>().bounds;
                float colliderWidth = colliderBounds.max.x - colliderBounds.min.x;
                float colliderHeight = colliderBounds.max.y- colliderBounds.min.y;
                // The flame lands at a random x across the collider width and a random y from its
                // bottom up to twice its height, with z 0.1 less than the barrel's.
                flame.transform.position = new Vector3(colliderBounds.center.x + Random.Range(-(colliderWidth / 2), (colliderWidth / 2)), colliderBounds.min.y + Random.Range(0, colliderHeight*2), transform.position.z - 0.1f);
            }

            Animator animator = GetComponent<Animator>();

            if (currentHealth <= 0)
            {
                animator.Play("Explosion");
                animator.speed = 1f;
            }
            else
            {
                animator.Play("Shaking");
            }
        }
    }

    private void OnExplosionStarted()
    {
        if (gameLogic != null)
        {
            gameLogic.OnBarrelExploded(this);
        }
    }
}

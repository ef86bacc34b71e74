/*
 * A flame projectile that moves in a straight line at a speed set in the Inspector, scaled per
 * shot. When its trigger touches an Enemy- or Barrel-tagged object, it burns that object, and
 * enemy damage is credited to the player who owns the weapon that created it.
 */
using UnityEngine;

public class FlamethrowerParticle : GameObjectBase
{
	public float enemyDamage;
	public float barrelDamage;
	public float speed;
	public GameObject flameParticle;

	Vector2 movingDirection;
	Weapon creatorWeapon;

	protected override void StartInternal()
	{		
	}

	void Update()
	{
		transform.position += new Vector3(movingDirection.x, movingDirection.y) * Time.deltaTime * speed;
	}

	public void Initialize(Vector2 direction, float lifetimeModifier, float speedModifier, Weapon creator)
	{
		creatorWeapon = creator;
		movingDirection = direction.normalized;
		// Dividing the animator speed stretches the animation: a modifier of 2 plays it at half
		// speed, so it lasts twice as long.
		GetComponent<Animator>().speed /= lifetimeModifier;
		speed *= speedModifier;
	}

	void Kill()
	{
		Destroy(this.gameObject);
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.gameObject.CompareTag("Enemy"))
		{
			var enemy = collision.gameObject.GetComponent<Enemy>();
			// Damage is applied on every trigger entry, so one particle can burn several enemies
			// as it passes.
			enemy.OnBurned(enemyDamage, flameParticle, creatorWeapon.OwnerPlayer.PlayerIndex);
		}

		else if (collision.gameObject.CompareTag("Barrel"))
		{
			var barrel = collision.gameObject.GetComponent<Barrel>();
			barrel.OnBurned(barrelDamage, flameParticle);
		}
	}
}

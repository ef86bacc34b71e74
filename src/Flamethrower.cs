/*
 * While firing, the weapon burns fuel and emits flame particles at a set rate, keeping leftover
 * fractions of particles between frames. Once a frame's fuel cost can't be paid, the fuel drops to
 * zero and particles are emitted at the lower "empty" rate with the empty sound. Every write to
 * FuelAmount reports the fill percentage to the owning player, and SetAimingDirection supplies the
 * aim.
 */
using UnityEngine;

public class Flamethrower : Weapon
{
	public float flameParticlesPerSecond;
	public float flameParticlesPerSecondWhenEmpty;

	public float flameParticleLifetimeMultiplierMin, flameParticleLifetimeMultiplierMax;
	public float flameParticleSpeedMultiplierMin, flameParticleSpeedMultiplierMax;

	public float flameParticleDirectionModifierMin, flameParticleDirectionModifierMax;

	public FlamethrowerParticle particle;

	public AudioClip[] sfxNormal;
	public AudioClip[] sfxEmpty;

	/// <summary>
	/// Fractional accumulator: at 30 per second and 0.02-second frames it goes 0.6, then 1.2 (one
	/// spawn, leaving 0.2), then 0.8, then 1.4 (one spawn, leaving 0.4).
	/// </summary>
	float numOfParticlesToBeInstantiated;
	Vector2 aimingDirection;

	public float fuelConsumptionPerSecond;
	public float fuelMax;

	float currentFuelAmount;

	bool wasFiring;

	public float FuelAmount
	{
		get
		{
			return currentFuelAmount;
		}

		private set
		{
			currentFuelAmount = value;
			// Reported as a percentage, e.g. 25 out of 100 fuel reports 25.
			OwnerPlayer.OnWeaponFuelLevelChanged(currentFuelAmount / fuelMax * 100f);
		}
	}

	protected override void Start()
	{
		base.Start();
		wasFiring = false;

		numOfParticlesToBeInstantiated = 0f;
		// This goes through the setter, so the owner is told 100% at start.
		FuelAmount = fuelMax;
	}

	void Update()
	{
		var audiosource = GetComponent<AudioSource>();
		var playEmptySfx = false;

		if (isFiring)
		{
			var fuelConsumption = fuelConsumptionPerSecond * Time.deltaTime;
			// If the fuel left can't pay for a whole frame, the remainder is dropped and the tank
			// is set to zero.
			if (FuelAmount >= fuelConsumption)
			{
				FuelAmount -= fuelConsumption;
				numOfParticlesToBeInstantiated += flameParticlesPerSecond * Time.deltaTime;
				playEmptySfx = false;
			}
			else
			{
				FuelAmount = 0f;
				numOfParticlesToBeInstantiated += flameParticlesPerSecondWhenEmpty * Time.deltaTime;
				playEmptySfx = true;
			}

			while (numOfParticlesToBeInstantiated >= 1f)
			{
				numOfParticlesToBeInstantiated -= 1f;

				var newParticle = Instantiate(particle, this.transform.position, Quaternion.identity);
				// The particle is parented to the weapon, so it is carried along with it.
				newParticle.transform.parent = this.transform;

				// The aim angle in degrees plus a random offset, turned back into a unit vector on
				// the next line.
				var angleDeg = Mathf.Atan2(aimingDirection.y, aimingDirection.x) * Mathf.Rad2Deg + Random.Range(flameParticleDirectionModifierMin, flameParticleDirectionModifierMax);
				newParticle.Initialize(new Vector2(Mathf.Cos(angleDeg * Mathf.Deg2Rad), Mathf.Sin(angleDeg * Mathf.Deg2Rad)), Random.Range(flameParticleLifetimeMultiplierMin, flameParticleLifetimeMultiplierMax), Random.Range(flameParticleSpeedMultiplierMin, flameParticleSpeedMultiplierMax), this);
			}
		}

		if (isFiring)
		{
			// A clip is picked only on the frame firing begins and only if nothing is playing, so
			// the choice between normal and empty sound holds for the whole press.
			if (!wasFiring && !audiosource.isPlaying)
			{
				if (playEmptySfx)
				{
					audiosource.clip = sfxEmpty[Random.Range(0, sfxEmpty.Length)];
				}
				else
				{
					audiosource.clip = sfxNormal[Random.Range(0, sfxNormal.Length)];
				}
				audiosource.Play();
			}
		}
		else
		{
			audiosource.Stop();
		}
		wasFiring = isFiring;
	}

	public void SetAimingDirection(Vector2 direction)
	{
		aimingDirection = direction;
	}

	public void RefillFuel(float refilledAmount)
	{
		// Clamped to the range from 0 to fuelMax, and reported through the setter.
		FuelAmount = Mathf.Clamp(FuelAmount + refilledAmount, 0f, fuelMax);
	}
}

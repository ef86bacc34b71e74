/*
 * Runs a match. Awake gathers the players, spawn points, trees, HUD, camera and fire station, and
 * hands padded building and tree rectangles to the PathFinder. Start loads the wave data and
 * begins wave 0. Each frame checks whether a tree has died, then runs either Fighting, which
 * spawns the chosen pool's enemies one per delay and switches to Crafting once none are still
 * active, or Crafting, which counts down and starts the next wave. Other objects call the public
 * On… handlers for kills, barrel explosions, punches, traps and truck impacts, which push and
 * damage whatever is in range, scaled by distance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameLogic : MonoBehaviour
{
	public GameObject[] enemyTypes;
	public float safeZoneAroundBuildings;
	public float craftingStateDuration;
	public Vector2 craftingStateCameraPosition;

	public AudioClip musicFighting;
	public float musicFightingVolume;
	public AudioClip musicCrafting;
	public float musicCraftingVolume;

	Vector2[] enemySpawnPoints;
	TreeObject[] trees;
	GameObject enemyContainer;
	GameObject barrelContainer;
	public PathFinder pathFinder;
	/// <summary>
	/// Sized by StaticData.numOfPlayers and filled in Awake in the order FindObjectsOfType returns.
	/// </summary>
	Player[] players = new Player[StaticData.numOfPlayers];
	enum GameStates
	{
		Fighting,
		Crafting
	}

	HUD hud;
	MainCamera mainCamera;
	FireStation fireStation;

	AudioSource audiosource;

	GameStates currentState;

	int[] killCount = new int[StaticData.numOfPlayers];
	int currentScore;
	int currentWaveNumber;

	float currentDelayBetweenEnemySpawns;
	string[] enemiesToBeSpawnedInCurrentWave;
	int indexOfEnemyToBeSpawned;
	float lastEnemySpawnTimestamp;

	float craftingStateStartTimestamp;

	void Awake()
	{
		enemyContainer = GameObject.Find("Enemies");
		barrelContainer = GameObject.Find("Barrels");

		var foundPlayers = FindObjectsOfType<Player>();
		for (var i = 0; i < foundPlayers.Length; i ++)
		{
			players[i] = foundPlayers[i];
		}

		// Only the positions are stored, once; moving the spawn markers later has no effect.
		enemySpawnPoints = GameObject.FindGameObjectsWithTag("EnemySpawnPoint").Select(item => (Vector2)item.transform.position).ToArray();
		Debug.Log("Found " + enemySpawnPoints.Length + " enemy spawn points");

		trees = GameObject.FindGameObjectsWithTag("Tree").Select(item => item.GetComponent<TreeObject>()).ToArray();
		Debug.Log("Found " + trees.Length + " trees");

		hud = GameObject.Find("HUD").GetComponent<HUD>();
		mainCamera = GameObject.Find("MainCamera").GetComponent<MainCamera>();
		fireStation = GameObject.Find("FireStation").GetComponent<FireStation>();

		pathFinder = FindObjectOfType<PathFinder>();
		var colliders = FindObjectsOfType<BoxCollider2D>();
		var listOfObstacles = new List<Rect>();
		foreach (var currentCollider in colliders)
		{
			if (!currentCollider.isTrigger)
			{
				if (currentCollider.gameObject.CompareTag("Building") || currentCollider.gameObject.CompareTag("Tree"))
				{
					// The rectangle grows by the safe zone on each axis while keeping the same
					// centre: a 2×3 collider at min (0,0) with a safe zone of 1 becomes min
					// (-0.5,-0.5) and size 3×4.
					var rect = new Rect(currentCollider.bounds.min + new Vector3(-safeZoneAroundBuildings / 2f, -safeZoneAroundBuildings / 2f, 0f), currentCollider.bounds.size + new Vector3(safeZoneAroundBuildings, safeZoneAroundBuildings, 0f));
					listOfObstacles.Add(rect);
				}
			}
		}
		pathFinder.SetListOfObstacles(listOfObstacles);

		audiosource = GetComponent<AudioSource>();
	}

	// Start is called before the first frame update
	void Start()
	{
		Cursor.visible = false;

		StaticData.LoadEnemyWaves();
		StartFirstWave();
	}

	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape)) SceneManager.LoadSceneAsync("MainMenu");

		foreach (var tree in trees)
		{
			// Game over waits until the dead tree's sound has finished.
			if (tree.HP <= 0 && !tree.IsPlayingSfx())
			{
				OnGameOver();
				break;
			}
		}

		switch (currentState)
		{
			case GameStates.Fighting: UpdateFightingState(); break;
			case GameStates.Crafting: UpdateCraftingState(); break;
		}
	}

	void OnGameOver()
	{
		StaticData.lastSessionScore = currentScore;
		SceneManager.LoadSceneAsync("GameOver");
		// The load takes some frames; Update and the waves stop here so that it is asked for only once.
		enabled = false;
	}

	void StartFirstWave()
	{
		for (var i = 0; i < StaticData.numOfPlayers; ++i)
		{
			killCount[i] = 0;
			hud.UpdateKillCount(killCount[i], i);
		}
		// Starts at -1 so that the increment in StartNextWave gives wave 0.
		currentWaveNumber = -1;
		StartNextWave();
	}

	void StartNextWave()
	{
		currentState = GameStates.Fighting;

		currentWaveNumber += 1;
		// Beyond the last defined wave, the last one repeats: with 3 waves, wave 5 uses index 2.
		var currentWaveSetup = StaticData.waves.waves[Mathf.Clamp(currentWaveNumber, 0, StaticData.waves.waves.Length - 1)];

		currentDelayBetweenEnemySpawns = currentWaveSetup.delayBetweenEnemySpawns;
		// A random pool ID from the wave is matched against the pools' poolID, and the first match
		// wins.
		var currentPoolID = currentWaveSetup.poolIDs[Random.Range(0, currentWaveSetup.poolIDs.Length)];
		EnemyPool currentPool = null;
		for (var i = 0; i < StaticData.waves.pools.Length; ++i)
		{
			if (StaticData.waves.pools[i].poolID.Equals(currentPoolID))
			{
				currentPool = StaticData.waves.pools[i];
				break;
			}
		}
		enemiesToBeSpawnedInCurrentWave = new string[currentPool.enemies.Length];
		// The names are copied, so spawning works on its own array and not on the pool's.
		currentPool.enemies.CopyTo(enemiesToBeSpawnedInCurrentWave, 0);
		indexOfEnemyToBeSpawned = 0;

		mainCamera.MoveTo(Vector2.zero, 1f);
		hud.HideCraftingCountdownTimer();
		fireStation.CloseDoors();
		fireStation.ToggleCraftingSlotArrows(false);

		audiosource.clip = musicFighting;
		audiosource.volume = musicFightingVolume;
		audiosource.Play();
		audiosource.loop = true;

		Debug.Log("Starting wave " + currentWaveNumber + ", using pool " + currentPoolID);
	}

	void SwitchToCraftingState()
	{
		currentState = GameStates.Crafting;
		craftingStateStartTimestamp = Time.time;

		mainCamera.MoveTo(craftingStateCameraPosition, 1f);
		hud.ShowCraftingCountdownTimer();
		fireStation.OpenDoors();

		audiosource.clip = musicCrafting;
		audiosource.volume = musicCraftingVolume;
		audiosource.Play();
		audiosource.loop = true;

		Debug.Log("Switching to crafting state");
	}

	void UpdateFightingState()
	{
		// Every enemy in the wave has been spawned; the wave ends when no living enemy remains
		// outside SittingOnTree and the camera has stopped shaking.
		if (indexOfEnemyToBeSpawned >= enemiesToBeSpawnedInCurrentWave.Length)
		{
			var currentEnemies = enemyContainer.GetComponentsInChildren<Enemy>();
			var numberOfEnemies = currentEnemies.Count(e => (e.IsAlive() && e.GetCurrentState() != Enemy.EnemyState.SittingOnTree));
			if (numberOfEnemies == 0 && !mainCamera.IsShaking)
			{
				SwitchToCraftingState();
			}
		}
		else
		{
			// For the first spawn of a wave, the clock counts from the last spawn of the previous
			// wave, or from 0 at the start.
			var timeSinceLastSpawn = Time.time - lastEnemySpawnTimestamp;
			if (timeSinceLastSpawn >= currentDelayBetweenEnemySpawns)
			{
				SpawnEnemy();
				lastEnemySpawnTimestamp = Time.time;
				indexOfEnemyToBeSpawned += 1;
			}
		}

		UpdateRefillIndicators();
	}

	void UpdateCraftingState()
	{
		var timeSinceStarted = Time.time - craftingStateStartTimestamp;
		// Clamped so the HUD timer never shows a negative value.
		var timeLeft = Mathf.Max(0f, craftingStateDuration - timeSinceStarted);
		hud.UpdateCraftingCountdownTimer(timeLeft);

		UpdateRefillIndicators();
		UpdateCraftingSlotArrows();

		if (timeSinceStarted >= craftingStateDuration)
		{
			StartNextWave();
		}
	}

	void UpdateRefillIndicators()
	{
		var needFlamethrowerFuelRefill = false;
		for (var i = 0; i < players.Length; ++i)
		{
			// If any single player has less than 5 units of fuel, the refill indicators turn on.
			needFlamethrowerFuelRefill = needFlamethrowerFuelRefill || players[i].flamethrower.FuelAmount < 5f;
		}
		fireStation.ToggleRefillAreaIndicators(needFlamethrowerFuelRefill);
	}

	void UpdateCraftingSlotArrows()
    {
		// Arrows show while all crafting slots are idle.
		var noPlayerCrafting = true;
		for (var i = 0; i < players.Length; ++i)
		{
			if (players[i].IsCrafting)
			{
				noPlayerCrafting = false;
				break;
			}
		}
		fireStation.ToggleCraftingSlotArrows(noPlayerCrafting);

	}

	Enemy SpawnEnemy()
	{
		var enemySpawnPointIndex = Random.Range(0, enemySpawnPoints.Length);
		// The random type is used only if the name below matches none of the three; matching is
		// case-insensitive, so "Fatty" picks index 1, and enemyTypes must be ordered basic, fatty,
		// mutti.
		var enemyTypeIndex = Random.Range(0, enemyTypes.Length);
		// The target tree is random and has no link to the spawn point.
		var targetTreePointIndex = Random.Range(0, trees.Length);

		var currentEnemyName = enemiesToBeSpawnedInCurrentWave[indexOfEnemyToBeSpawned];
		if (currentEnemyName.ToLower().Equals("basic")) enemyTypeIndex = 0;
		else if (currentEnemyName.ToLower().Equals("fatty")) enemyTypeIndex = 1;
		else if (currentEnemyName.ToLower().Equals("mutti")) enemyTypeIndex = 2;

		var newEnemyGameObject = GameObject.Instantiate(enemyTypes[enemyTypeIndex], enemyContainer.transform);
		newEnemyGameObject.transform.position = enemySpawnPoints[enemySpawnPointIndex];

		var newEnemy = newEnemyGameObject.GetComponent<Enemy>();
		newEnemy.Initialize(trees[targetTreePointIndex], this);
		return newEnemy;
	}

	public void SpawnNewbornEnemy(GameObject enemyToSpawn, Vector3 position, bool directionLeft)
	{
		var targetTreePointIndex = Random.Range(0, trees.Length);
		var newEnemyGameObject = GameObject.Instantiate(enemyToSpawn, enemyContainer.transform);
		newEnemyGameObject.transform.position = position;
		var newEnemy = newEnemyGameObject.GetComponent<Enemy>();
		// The sign of the last argument follows directionLeft, e.g. 1.2 becomes -1.2 when it is
		// true.
		newEnemy.Initialize(trees[targetTreePointIndex], this, 2f, Random.Range(0.8f, 1.6f) * (!directionLeft ? 1 : -1));
	}

	public void OnEnemyDied(Enemy enemy, int playerIndex)
	{
		Debug.Log("Enemy '" + enemy.GetType().ToString() + "' killed by player " + playerIndex + " , score gained: " + enemy.score);
		currentScore += enemy.score;
		hud.SetScore(currentScore);

		// A negative index, such as the -1 used for explosion damage here, adds score but no kill.
		if (playerIndex >= 0)
		{
			killCount[playerIndex] += 1;
			hud.UpdateKillCount(killCount[playerIndex], playerIndex);
		}
	}

	public void OnBarrelExploded(Barrel barrel)
	{
		mainCamera.StartShaking(barrel.cameraShakeAmplitudePercentage, barrel.cameraShakeDuration);
		// Enemy shockwave stuff

		var enemies = enemyContainer.GetComponentsInChildren<Enemy>().Where(e => (e.IsAlive() && e.GetCurrentState() == Enemy.EnemyState.Attacking)).ToArray();
		foreach (var enemy in enemies)
		{
			var diff = enemy.transform.position - barrel.transform.position;
			var magnitude = diff.magnitude;
			if (magnitude <= barrel.explosionShockwaveRadius)
			{
				// Force falls linearly from the maximum at the barrel to zero at the radius: with
				// radius 4 and maximum 10, an enemy at distance 1 gets 7.5.
				var factor = Mathf.Lerp(barrel.explosionShockwaveMaxForce, 0f, magnitude / barrel.explosionShockwaveRadius);
				enemy.GetComponent<Rigidbody2D>().AddForce(diff.normalized * factor, ForceMode2D.Impulse);

				var damage = Mathf.Lerp(barrel.explosionMaxDamageOnEnemies, 0f, magnitude / barrel.explosionShockwaveRadius);
				var numOfParticlesToBeSpawned = Mathf.RoundToInt(Mathf.Lerp(barrel.explosionMaxNumberOfFlameParticles, 0f, magnitude / barrel.explosionShockwaveRadius));
				// Each flame particle is added by its own zero-damage OnBurned call, and then the
				// damage is applied once with no particle; -1 credits no player.
				for (var i = 0; i < numOfParticlesToBeSpawned; ++i)
				{
					enemy.OnBurned(0f, barrel.explosionFlameParticle, -1);
				}

				enemy.OnBurned(damage, null, -1);
			}
		}

		foreach (var player in players)
		{
			var diff = player.transform.position - barrel.transform.position;
			var magnitude = diff.magnitude;
			if (magnitude <= barrel.explosionShockwaveRadius)
			{
				var factor = Mathf.Lerp(barrel.explosionShockwaveMaxForce, 0f, magnitude / barrel.explosionShockwaveRadius);
				player.GetComponent<Rigidbody2D>().AddForce(diff.normalized * factor, ForceMode2D.Impulse);
			}
		}

		// Every barrel except the exploding one, compared by instance ID.
		var  globalBarrels = barrelContainer.GetComponentsInChildren<Barrel>().Where(b => (b.GetInstanceID() != barrel.GetInstanceID())).ToArray();
		foreach (var otherBarrel in globalBarrels)
		{
			var diff = otherBarrel.transform.position - barrel.transform.position;
			var magnitude = diff.magnitude;
			if (magnitude <= barrel.explosionShockwaveRadius)
			{
				var factor = Mathf.Lerp(barrel.explosionShockwaveMaxForce, 0f, magnitude / barrel.explosionShockwaveRadius);
				otherBarrel.GetComponent<Rigidbody2D>().AddForce(diff.normalized * factor, ForceMode2D.Impulse);

				var damage = Mathf.Lerp(barrel.explosionMaxDamageOnBarrels, 0f, magnitude / barrel.explosionShockwaveRadius);
				var numOfParticlesToBeSpawned = Mathf.RoundToInt(Mathf.Lerp(barrel.explosionMaxNumberOfFlameParticles, 0f, magnitude / barrel.explosionShockwaveRadius));
				for (var i = 0; i < numOfParticlesToBeSpawned; ++i)
				{
					otherBarrel.OnBurned(0f, barrel.explosionFlameParticle);
				}

				otherBarrel.OnBurned(damage, null);
			}
		}

		// The explosion sound lives on the barrel container and is not restarted while playing, so
		// explosions that overlap share one playback.
		var audiosource = barrelContainer.GetComponent<AudioSource>();
		if (audiosource != null)
		{
			if (!audiosource.isPlaying)
			{
				audiosource.Play();
			}
		}
	}

	public void OnFattyEnemyPunched(FattyEnemy enemy)
	{
		mainCamera.StartShaking(enemy.cameraShakeAmplitudePercentage, enemy.cameraShakeDuration);

		// The punched enemy itself is left out, and the shockwave only pushes, with no damage.
		var enemies = enemyContainer.GetComponentsInChildren<Enemy>().Where(e => (e.IsAlive() && e.GetCurrentState() == Enemy.EnemyState.Attacking && e.GetInstanceID() != enemy.GetInstanceID())).ToArray();
		foreach (var otherEnemy in enemies)
		{
			var diff = otherEnemy.transform.position - enemy.transform.position;
			var magnitude = diff.magnitude;
			if (magnitude <= enemy.explosionShockwaveRadius)
			{
				var factor = Mathf.Lerp(enemy.explosionShockwaveMaxForce, 0f, magnitude / enemy.explosionShockwaveRadius);
				otherEnemy.GetComponent<Rigidbody2D>().AddForce(diff.normalized * factor, ForceMode2D.Impulse);
			}
		}

		foreach (var player in players)
		{
			var diff = player.transform.position - enemy.transform.position;
			var magnitude = diff.magnitude;
			if (magnitude <= enemy.explosionShockwaveRadius)
			{
				var factor = Mathf.Lerp(enemy.explosionShockwaveMaxForce, 0f, magnitude / enemy.explosionShockwaveRadius);
				player.GetComponent<Rigidbody2D>().AddForce(diff.normalized * factor, ForceMode2D.Impulse);
			}
		}

		var globalBarrels = barrelContainer.GetComponentsInChildren<Barrel>();
		foreach (var barrel in globalBarrels)
		{
			var diff = barrel.transform.position - enemy.transform.position;
			var magnitude = diff.magnitude;
			if (magnitude <= enemy.explosionShockwaveRadius)
			{
				var factor = Mathf.Lerp(enemy.explosionShockwaveMaxForce, 0f, magnitude / enemy.explosionShockwaveRadius);
				barrel.GetComponent<Rigidbody2D>().AddForce(diff.normalized * factor, ForceMode2D.Impulse);
			}
		}
	}

	public void OnTrapClosed(Trap trap)
    {
		var trapCenter = trap.GetComponent<BoxCollider2D>().bounds.center;
		// The range comes from the sprite's half-width, but the test uses the full 2D distance
		// between collider centres, so the area is a circle.
		var trapEffectiveXRange = trap.GetComponent<SpriteRenderer>().bounds.extents.x;

		var enemies = enemyContainer.GetComponentsInChildren<Enemy>().Where(e => (e.IsAlive() && e.GetCurrentState() == Enemy.EnemyState.Attacking)).ToArray();
		foreach (var enemy in enemies)
        {
			var distance = (trapCenter - enemy.GetComponent<BoxCollider2D>().bounds.center).magnitude;
			if (distance <= trapEffectiveXRange)
			{
				enemy.KillByTrap();
				var newPos = enemy.transform.position;
				newPos.x = trap.transform.position.x + Random.Range(-0.2f, 0.2f);
				enemy.transform.position = newPos;
				// A random x scale from 0.15 to 0.3 squashes the trapped enemy sideways.
				enemy.transform.localScale = new Vector3(Random.Range(0.15f, 0.3f), 1f, 1f);
			}
		}
	}

	public void OnFiretruckHitTree(Firetruck truck, TreeObject tree, bool directionLeft)
    {
		mainCamera.StartShaking(truck.cameraShakeAmplitudePercentage, truck.cameraShakeDuration);

		// The impact restores the tree to full HP.
		tree.HP = tree.maxHP;
		// Only enemies sitting on or climbing this tree are thrown off, in the truck's direction
		// of travel; IsAlive is not checked here.
		var enemies = enemyContainer.GetComponentsInChildren<Enemy>().Where(e => (e.GetCurrentState() == Enemy.EnemyState.SittingOnTree || e.GetCurrentState() == Enemy.EnemyState.Climbing) && e.targetTree.Equals(tree)).ToArray();
		foreach (var enemy in enemies)
        {
			enemy.InitializeFlyingOutState(directionLeft);
        }
    }

	/// <summary>
	/// Both getters return the internal arrays themselves, so callers share them with this class.
	/// </summary>
	public Player[] GetPlayers() { return players; }
	public TreeObject[] GetTrees() { return trees; }
}

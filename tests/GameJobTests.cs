/*
 * Plays the Game scene through Host commands and checks how waves, players, the flamethrower,
 * enemies, crafting, the firetruck, barrels, traps and the camera behave, using timing windows and
 * object counts. Each test starts fresh with Play.Game, advances frames with Host.Wait or
 * Play.Until, and reads scene objects through Play.Find and Play.All. Every wait is bounded:
 * Play.Until fails its assertion once its time limit passes, so a slow or missing event shows up
 * as a failure rather than a hang. The time windows allow a small tolerance around the expected
 * value for frame steps.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 5 to 16 and 19 of shared/JOBS.md, played in the host's Game scene.</summary>
public class GameJobTests
{
    /// <summary>
    /// Looks the player up by object name on every call, so it returns the player of whichever Game
    /// scene is loaded.
    /// </summary>
    static Player P(int i) => Play.Find<Player>("player_" + i);
    /// <summary>
    /// A property rather than a stored field, so each read finds the counter text in the scene
    /// loaded at that moment.
    /// </summary>
    static Text CraftingText => Play.Find<Text>("crafting_counter_text");

    /// <summary>Keeps player 0 just above the enemy, facing down, and fires until it is dead.</summary>
    static void BurnToDeath(Enemy enemy)
    {
        Host.Execute("button FireArrows 1");
        // The lambda moves the player before each check, so the player follows the enemy as it
        // walks; if the enemy still lives after 5 s, the assertion inside Play.Until fails.
        Play.Until(() => { Play.Place(P(0), enemy.transform.position.x, enemy.transform.position.y + 1f); return !enemy.IsAlive(); }, 5f);
        // Releases the button so later steps start with the flamethrower idle.
        Host.Execute("button FireArrows 0");
    }

    [Fact]
    public void WavesSpawnFromTheirPoolThenCraftingThenTheNextWave()
    {
        Play.Game();
        // Three waves are expected in the static wave data.
        Assert.Equal(3, StaticData.waves.waves.Length);
        // The positions are cast to Vector2 so the spawn check below compares x and y only.
        var spawnPoints = GameObject.FindGameObjectsWithTag("EnemySpawnPoint").Select(s => (Vector2)s.transform.position).ToArray();

        Play.Until(() => Play.All<Enemy>().Length == 1);
        var first = Play.All<Enemy>()[0];
        Assert.IsType<BasicEnemy>(first);
        Assert.Contains((Vector2)first.transform.position, spawnPoints);
        float firstSpawn = Time.time;
        Play.Until(() => Play.All<Enemy>().Length == 2);
        // The second enemy comes about 1.5 s after the first, within 0.05 s either way.
        Assert.InRange(Time.time - firstSpawn, 1.45f, 1.55f);
        Assert.Single(Play.All<FattyEnemy>());
        // The wave also waits for the camera to be still.
        var camera = Play.Find<MainCamera>("MainCamera");
        camera.StartShaking(1f, 15f);
        // End of the 15 s shake; crafting is expected no earlier than this.
        float stillAt = Time.time + 15f;

        Play.Until(() => CraftingText.enabled);
        Assert.True(Time.time >= stillAt);
        // When crafting opens, each enemy is either dead or sitting on a tree.
        Assert.All(Play.All<Enemy>(), e => Assert.True(!e.IsAlive() || e.GetCurrentState() == Enemy.EnemyState.SittingOnTree));
        float craftingStart = Time.time;
        Play.Until(() => !CraftingText.enabled);
        // Crafting lasts 10 s, checked to within 0.05 s.
        Assert.InRange(Time.time - craftingStart, 9.95f, 10.05f);
        // After crafting ends, the next wave's first enemy, a MuttiEnemy, appears within 1 s.
        Play.Until(() => Play.All<MuttiEnemy>().Length == 1, 1f);
    }

    [Fact]
    public void EnemiesClimbTreesCostingHPUntilGameOver()
    {
        Play.Game();
        var tree = Play.Find<TreeObject>("tree_0");
        // Waits until tree_0 is down to 2 HP; at that moment exactly one enemy in the scene is
        // expected to sit on a tree, and its target must be this tree.
        Play.Until(() => tree.HP == 2);
        var sitter = Play.All<Enemy>().Single(e => e.GetCurrentState() == Enemy.EnemyState.SittingOnTree);
        Assert.Same(tree, sitter.targetTree);
        // One frame lets the HP bar redraw before its fillers are counted, one per remaining HP.
        Host.Wait(Host.FrameTime);
        Assert.Equal(2, tree.transform.Find("hp_bar/fillers").childCount);

        // Sitting enemies keep taking HP until the run ends in GameOver, within 120 s.
        Play.Until(() => Host.Scene == "GameOver", 120f);
        Host.Wait(Host.FrameTime);
        Assert.True(StaticData.lastSessionScore > 0);
        // The 00000000 format pads to eight digits, so a score of 450 reads 00000450.
        Assert.Equal(StaticData.lastSessionScore.ToString("00000000"), Play.Find<Text>("text_score_number").text);
    }

    [Fact]
    public void PlayersWalkInEightDirectionsByTheirProfiles()
    {
        Play.Game();
        var start = P(0).transform.position;
        // Left (-1) and up (+1) together give the up-left walk.
        Host.Execute("axis HorizontalArrows -1");
        Host.Execute("axis VerticalArrows 1");
        Host.Wait(0.5f);
        // After 0.5 s the player has moved more than 0.2 units both left and up.
        Assert.True(P(0).transform.position.x < start.x - 0.2f && P(0).transform.position.y > start.y + 0.2f);
        Assert.Equal("WalkingUpleft", Play.State(P(0)));
        Host.Execute("axis HorizontalArrows 0");
        Host.Execute("axis VerticalArrows 0");
        // The last frame with a move was up alone.
        Assert.Equal("IdleUp", Play.State(P(0)));

        // The profile changes after the scene has started; player 1 is then expected to follow the
        // LeftStickVertical1 axis.
        StaticData.playerControlProfiles[1] = ControlProfiles.Joystick1;
        float y1 = P(1).transform.position.y;
        Host.Execute("axis LeftStickVertical1 -1");
        Host.Wait(0.5f);
        Assert.True(P(1).transform.position.y < y1 - 0.2f);
        Assert.Equal("WalkingDown", Play.State(P(1)));
    }

    [Fact]
    public void FiringSpendsFuelEmitsParticlesAndTheStationRefills()
    {
        Play.Game();
        var gun = P(0).flamethrower;
        var needle = Play.Find<Image>("fuel_meter_needle_0");
        var indicator = Play.Find<SpriteRenderer>("refill_0");
        // The tank starts full at 30.
        Assert.Equal(30f, gun.FuelAmount);
        Assert.False(indicator.enabled);

        Host.Execute("button FireArrows 1");
        Host.Wait(1f);
        // One second of firing burns about 10 units.
        Assert.InRange(gun.FuelAmount, 19.5f, 20.2f);
        Assert.NotEmpty(Play.All<FlamethrowerParticle>());
        // The needle angle is lerped from 90 degrees when empty to -90 when full: 20 units gives
        // 20/30 = 0.67 and 90 - 180 × 0.67 = -30 degrees. Only the quaternion's z is compared, to
        // four decimals.
        Assert.Equal(Quaternion.Euler(0f, 0f, Mathf.Lerp(90f, -90f, gun.FuelAmount / 30f)).z, needle.rectTransform.rotation.z, 4);

        Host.Wait(2.5f);
        // By 3.5 s of firing the tank is empty and the refill indicator shows.
        Assert.Equal(0f, gun.FuelAmount);
        Assert.True(indicator.enabled);
        Host.Execute("button FireArrows 0");
        // (-4, 4) is the refill spot: half a second there brings the fuel back to about 20,
        // roughly 40 units a second, and hides the indicator.
        Play.Place(P(0), -4f, 4f);
        Host.Wait(0.5f);
        Assert.InRange(gun.FuelAmount, 18f, 21f);
        Assert.False(indicator.enabled);

        // A second player on the spot doesn't refill the claimant twice.
        float before = gun.FuelAmount;
        Play.Place(P(1), -4f, 4f);
        Host.Wait(0.1f);
        // 0.1 s at the same rate gives about 4 units, where a doubled rate would give about 8.
        Assert.InRange(gun.FuelAmount - before, 3.5f, 4.5f);
    }

    [Fact]
    public void BurnedEnemyDiesAddsScoreAndKillAndFades()
    {
        Play.Game();
        Play.Until(() => Play.All<BasicEnemy>().Length == 1);
        var enemy = Play.All<BasicEnemy>()[0];
        BurnToDeath(enemy);

        Assert.Equal("Death", Play.State(enemy));
        // The kill goes to player 0, whose flame caused it; the label keeps three spaces before
        // the count.
        Assert.Equal("killz   1", Play.Find<Text>("player_killcount_0").text);
        Assert.Equal("killz   0", Play.Find<Text>("player_killcount_1").text);
        var score = Play.Find<Text>("score_counter_text");
        // The score label rolls toward the new total instead of jumping, so right after the kill
        // it has not reached 100; 1.1 s later it has.
        Assert.NotEqual("score 000100", score.text);
        Host.Wait(1.1f);
        Assert.Equal("score 000100", score.text);
        Host.Wait(0.6f);
        // About 1.7 s after death the sprite is part-way faded.
        Assert.InRange(enemy.GetComponent<SpriteRenderer>().color.a, 0.01f, 0.99f);
        Host.Wait(0.4f);
        // After 2.1 s the enemy is destroyed, and the check relies on a destroyed object comparing
        // equal to null.
        Assert.True(enemy == null);
    }

    [Fact]
    public void FattyPunchesANearbyPlayerShakingTheCamera()
    {
        Play.Game();
        Play.Until(() => Play.All<FattyEnemy>().Length == 1);
        var fatty = Play.All<FattyEnemy>()[0];
        var camera = Play.Find<MainCamera>("MainCamera");
        // Puts player 1 0.8 units to the fatty's right, close enough to be punched.
        Play.Place(P(1), fatty.transform.position.x + 0.8f, fatty.transform.position.y);

        // The punch is detected by the camera starting to shake.
        Play.Until(() => camera.IsShaking, 1f);
        Assert.StartsWith("Punch_", Play.State(fatty));
        // The punched player is thrown to the right, away from the fatty.
        Assert.True(P(1).GetComponent<Rigidbody2D>().velocity.x > 0.5f);
    }

    [Fact]
    public void MuttiGivesBirthPeriodicallyAndReleasesBabiesOnDeath()
    {
        Play.Game();
        Play.Until(() => Play.All<MuttiEnemy>().Length == 1);
        var mutti = Play.All<MuttiEnemy>()[0];
        // Within 4 s the mutti gives birth; while exactly one newborn exists, the mutti's clip is
        // Spawning.
        Play.Until(() => Play.All<BasicEnemy>().Any(e => e.GetCurrentState() == Enemy.EnemyState.Newborn), 4f);
        Assert.Equal("Spawning", Play.State(mutti));
        Assert.Single(Play.All<BasicEnemy>(), e => e.GetCurrentState() == Enemy.EnemyState.Newborn);

        // The burn starts only after the Spawning clip has ended.
        Play.Until(() => Play.State(mutti) != "Spawning", 1f);
        BurnToDeath(mutti);
        var newborns = Play.All<BasicEnemy>().Where(e => e.GetCurrentState() == Enemy.EnemyState.Newborn).ToArray();
        // Death releases two babies, counted as newborns within 0.5 units of the spot where the
        // mutti died.
        Assert.Equal(2, newborns.Count(e => (e.transform.position - mutti.transform.position).magnitude < 0.5f));
    }

    [Fact]
    public void CraftingPhaseOpensTheStationAndASlotCraftsAnItem()
    {
        Play.Game();
        Play.Until(() => CraftingText.enabled);
        // At 1.1 s into the 10 s phase, the camera sits at (0, 4), all station doors are open, and
        // the countdown shows 08, the remaining 8.9 s in whole seconds.
        Host.Wait(1.1f);
        Assert.Equal(new Vector2(0f, 4f), (Vector2)GameObject.Find("MainCamera").transform.position);
        Assert.All(Play.All<FireStationDoor>(), d => Assert.Equal(FireStationDoor.State.Open, d.currentState));
        Assert.Equal("next wave in 08", CraftingText.text);
        // The arrow on door_0 is lit before anyone crafts and goes off once player 0 works a slot.
        var arrow = GameObject.Find("FireStation").transform.Find("door_0/arrow").GetComponent<SpriteRenderer>();
        Assert.True(arrow.enabled);

        var slot = Play.Find<CraftingSlot>("slot_barrel");
        Play.Place(P(0), slot.transform.position.x, slot.transform.position.y);
        Host.Wait(1f);
        Assert.True(P(0).IsCrafting);
        Assert.False(arrow.enabled);
        // Standing on the slot for 1 s fills about half of it, so a barrel takes about 2 s.
        Assert.InRange(slot.ProgressPercentage, 45f, 52f);
        Play.Until(() => Play.All<CraftingItemBarrel>().Length == 1, 1.1f);
        // Once the barrel is made, progress starts again from near 0.
        Assert.InRange(slot.ProgressPercentage, 0f, 2f);
    }

    [Fact]
    public void CraftedBarrelAndTrapFlyToTheirAreasAndBecomeReal()
    {
        Play.Game();
        Play.Until(() => CraftingText.enabled);
        var barrelSlot = Play.Find<CraftingSlot>("slot_barrel");
        var trapSlot = Play.Find<CraftingSlot>("slot_trap");
        Play.Place(P(0), barrelSlot.transform.position.x, barrelSlot.transform.position.y);
        Play.Place(P(1), trapSlot.transform.position.x, trapSlot.transform.position.y);
        // Waits for the trap item, then moves both players off the slots so they stop crafting.
        Play.Until(() => Play.All<CraftingItemTrap>().Length == 1, 2.5f);
        Play.Place(P(0), 0f, -3f);
        Play.Place(P(1), 1f, -3f);
        // Counts are taken before the items land, for comparison afterward.
        int barrels = Play.All<Barrel>().Length, traps = Play.All<Trap>().Length;

        // Crafted items take about a second to fly to their areas and turn into a real Barrel and
        // Trap.
        Host.Wait(1.1f);
        var barrel = Play.All<Barrel>().Last();
        var trap = Play.All<Trap>().Last();
        Assert.Equal((barrels + 1, traps + 1), (Play.All<Barrel>().Length, Play.All<Trap>().Length));
        // The new barrel is expected to be parented under the Barrels object.
        Assert.Equal(GameObject.Find("Barrels").transform, barrel.transform.parent);
        Assert.True(Inside(barrel.transform.position, "craftedBarrelsArea"));
        Assert.True(Inside(trap.transform.position, "craftedTrapsArea"));
    }

    /// <summary>
    /// Tests p against the area's collider bounds widened by 0.1 on each side: for bounds from x 2
    /// to 4, both x 1.95 and x 4.1 pass.
    /// </summary>
    static bool Inside(Vector3 p, string area)
    {
        var box = Play.Find<BoxCollider2D>(area).bounds;
        return p.x >= box.min.x - 0.1f && p.x <= box.max.x + 0.1f && p.y >= box.min.y - 0.1f && p.y <= box.max.y + 0.1f;
    }

    [Fact]
    public void FiretruckRestoresTheWeakestTreeThrowsItsEnemiesOffAndLeaves()
    {
        Play.Game();
        Play.Until(() => CraftingText.enabled);
        // Picks the tree with the least HP and the one fatty sitting on it.
        var tree = Play.All<TreeObject>().OrderBy(t => t.HP).First();
        var fatty = Play.All<FattyEnemy>().Single(e => e.targetTree == tree && e.GetCurrentState() == Enemy.EnemyState.SittingOnTree);
        var slot = Play.Find<CraftingSlot>("slot_truck");
        Play.Place(P(0), slot.transform.position.x, slot.transform.position.y);
        // The truck is crafted within 3.1 s, and player 0 then leaves the slot.
        Play.Until(() => Play.All<Firetruck>().Length == 1, 3.1f);
        Play.Place(P(0), 0f, -3f);
        var truck = Play.All<Firetruck>()[0];

        // The truck restores the tree to full HP within 1.6 s; hit marks that moment.
        Play.Until(() => tree.HP == tree.maxHP, 1.6f);
        float hit = Time.time;
        // At the restore the fatty is thrown off the tree, flying out of the screen while the
        // camera shakes.
        Assert.Equal(Enemy.EnemyState.FlyingOutOfScreen, fatty.GetCurrentState());
        Assert.True(Play.Find<MainCamera>("MainCamera").IsShaking);
        // The thrown fatty leaves, so no live enemy is left off the trees and the wave can end.
        Play.Until(() => fatty == null, 1.6f);
        Assert.DoesNotContain(Play.All<Enemy>(), e => e.IsAlive() && e.GetCurrentState() != Enemy.EnemyState.SittingOnTree);

        Play.Until(() => truck == null, 5f);
        // The truck stays more than 2 s after the hit before it is destroyed.
        Assert.True(Time.time - hit > 2f);
    }

    [Fact]
    public void BurnedBarrelShakesExplodesAndSetsOffItsNeighbour()
    {
        Play.Game();
        // Sorting by x makes barrels[0] the leftmost and barrels[1] the next one to its right.
        var barrels = Play.All<Barrel>().OrderBy(b => b.transform.position.x).ToArray();
        var camera = Play.Find<MainCamera>("MainCamera");
        // Player 0 stands 1 unit above the leftmost barrel, where the flame reaches it.
        Play.Place(P(0), barrels[0].transform.position.x, barrels[0].transform.position.y + 1f);
        Host.Execute("button FireArrows 1");
        Play.Until(() => Play.State(barrels[0]) == "Shaking", 1f);
        // Two frames give the animator time to speed up for the shaking.
        Host.Wait(Host.FrameTime * 2);
        Assert.True(barrels[0].GetComponent<Animator>().speed > 1f);

        // The explosion shakes the camera within 2 s of the shaking starting.
        Play.Until(() => camera.IsShaking, 2f);
        Host.Execute("button FireArrows 0");
        // The blast throws player 0 upward, away from the barrel below.
        Assert.True(P(0).GetComponent<Rigidbody2D>().velocity.y > 1f);
        // The explosion sets off barrels[1], and the chain ends with no barrel left.
        Play.Until(() => Play.State(barrels[1]) == "Explosion", 1f);
        Play.Until(() => Play.All<Barrel>().Length == 0, 2f);
    }

    [Fact]
    public void TrapClosesOnAnAttackerKillsAndSquashesItThenFades()
    {
        Play.Game();
        var trap = Play.All<Trap>().Single();
        // The trap closes on an enemy within 20 s, and its collider is disabled while it closes.
        Play.Until(() => !trap.GetComponent<BoxCollider2D>().enabled, 20f);
        Assert.Equal("Closing", Play.State(trap));
        Play.Until(() => Play.All<Enemy>().Any(e => !e.IsAlive()), 0.5f);
        var victim = Play.All<Enemy>().Single(e => !e.IsAlive());
        // The victim is squashed to between 0.15 and 0.3 of its width and held within 0.2 units of
        // the trap's x.
        Assert.InRange(victim.transform.localScale.x, 0.15f, 0.3f);
        Assert.InRange(victim.transform.position.x, trap.transform.position.x - 0.2f, trap.transform.position.x + 0.2f);
        // A trap kill is not credited to player 0's kill count.
        Assert.Equal("killz   0", Play.Find<Text>("player_killcount_0").text);

        Host.Wait(1.2f);
        // The trap kill still adds 100 to the score.
        Assert.Equal("score 000100", Play.Find<Text>("score_counter_text").text);
        // The trap fades and is destroyed within another 0.5 s.
        Assert.True(trap.GetComponent<SpriteRenderer>().color.a < 1f);
        Play.Until(() => trap == null, 0.5f);
    }

    [Fact]
    public void GroundCoversTheBuildingsBarsShowHPAndTheCameraEasesAndShakes()
    {
        Play.Game();
        var ground = GameObject.Find("Ground").transform;
        // Collects the world positions of the ground tiles.
        var tiles = Enumerable.Range(0, ground.childCount).Select(i => ground.GetChild(i).position).ToArray();
        foreach (var building in GameObject.FindGameObjectsWithTag("Building"))
        {
            var b = building.GetComponent<SpriteRenderer>().bounds;
            // Each building's sprite bounds lie inside the tile range widened by 1 unit, in both x
            // and y.
            Assert.True(tiles.Min(t => t.x) - 1f <= b.min.x && tiles.Max(t => t.x) + 1f >= b.max.x);
            Assert.True(tiles.Min(t => t.y) - 1f <= b.min.y && tiles.Max(t => t.y) + 1f >= b.max.y);
        }
        var bar = GameObject.Find("tree_1").transform.Find("hp_bar");
        // tree_1 has 3 HP slots: 3 fillers with 2 separators between them.
        Assert.Equal(2, bar.Find("separators").childCount);
        Assert.Equal(3, bar.Find("fillers").childCount);
        foreach (var tree in GameObject.FindGameObjectsWithTag("Tree"))
        {
            // Each tree's separators and fillers lie on its own bar, 1 unit wide above it.
            var own = tree.transform.Find("hp_bar");
            foreach (Transform piece in own.Find("separators").Cast<Transform>().Concat(own.Find("fillers").Cast<Transform>()))
            {
                Assert.InRange(piece.position.x, own.position.x - 0.51f, own.position.x + 0.51f);
                // A limit of 0.51 gives a 0.01 tolerance at each end of the bar.
                Assert.Equal(own.position.y, piece.position.y, 3);
            }
        }

        var camera = Play.Find<MainCamera>("MainCamera");
        // Halfway through the 1 s move, x is near 1; after 1.1 s it is exactly 2.
        camera.MoveTo(new Vector2(2f, 0f), 1f);
        Host.Wait(0.5f);
        Assert.InRange(camera.transform.position.x, 0.9f, 1.1f);
        Host.Wait(0.6f);
        Assert.Equal(2f, camera.transform.position.x);

        // A full-strength shake for 1 s, sampled over 60 frames: the largest offset from x 2 in
        // frames 0 to 14 must exceed 0.3, and in frames 46 to 59 it must stay under half of that,
        // so the shake dies down.
        camera.StartShaking(100f, 1f);
        float early = 0f, late = 0f;
        for (int i = 0; i < 60; i++)
        {
            Host.Wait(Host.FrameTime);
            float offset = Mathf.Abs(camera.transform.position.x - 2f);
            if (i < 15) early = Mathf.Max(early, offset);
            else if (i > 45) late = Mathf.Max(late, offset);
        }
        Assert.True(early > 0.3f && late < early / 2f);
        Host.Wait(0.1f);
        // Once the shake ends, the camera is back exactly at (2, 0).
        Assert.Equal(new Vector2(2f, 0f), (Vector2)camera.transform.position);
    }
}

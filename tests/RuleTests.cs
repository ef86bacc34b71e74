/*
 * Checks single rules of the game and menus in isolation, each test setting up only the state it
 * needs. Private methods and fields are reached through Play.Call and Play.Field, and Engine.Step
 * advances by a chosen time where one long step shows how fractions carry over. High-score tests
 * go through the GameOverWith helper, which opens GameOver directly over a saved table.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on, where a job test does not reach them.</summary>
public class RuleTests
{
    static Player P(int i) => Play.Find<Player>("player_" + i);

    [Fact]
    public void IntroLeavesOnEscOrWhenBothImagesHaveFadedIn()
    {
        Play.Boot();
        // Escape leaves the intro at once.
        Host.Execute("key Escape");
        Assert.Equal("MainMenu", Host.Scene);

        Play.Boot();
        // Without input, the intro ends between 5.9 and 6.1 s.
        Host.Wait(5.9f);
        Assert.Equal("Intro", Host.Scene);
        Host.Wait(0.2f);
        Assert.Equal("MainMenu", Host.Scene);
    }

    [Fact]
    public void PlayerDirectionSectorsAndClipNames()
    {
        Play.Game();
        // Calls the player's private direction method through reflection.
        string Sector(float angle) => Play.Call(P(0), "AngleToPlayerDirection", angle).ToString();
        // Sectors are 45 degrees wide and centred on the axes; a boundary angle such as 22.5 or
        // 157.5 belongs to the sector counter-clockwise from it.
        Assert.Equal("Right", Sector(22.4f));
        Assert.Equal("Upright", Sector(22.5f));
        Assert.Equal("Up", Sector(90f));
        Assert.Equal("Upleft", Sector(157.4f));
        Assert.Equal("Left", Sector(157.5f));
        Assert.Equal("Downleft", Sector(225f));
        Assert.Equal("Down", Sector(-90f));
        Assert.Equal("Downright", Sector(315f));
        Assert.Equal("Right", Sector(337.5f));
        // Angles outside 0 to 360 wrap, so 720 acts as 0 and -90 as 270.
        Assert.Equal("Right", Sector(720f));

        // Firing shows the aiming direction: a keyboard player aims where it last moved.
        Host.Execute("axis HorizontalArrows 1");
        Host.Execute("axis HorizontalArrows 0");
        Host.Execute("button FireArrows 1");
        // While firing, the player faces right in the Idle clip.
        Assert.Equal("IdleRight", Play.State(P(0)));
        Assert.True(P(0).flamethrower.isFiring);
    }

    [Fact]
    public void CraftingPlayerMovesButNeitherFiresNorChangesAnimation()
    {
        Play.Game();
        var slot = GameObject.Find("slot_trap").transform.position;
        Play.Place(P(0), slot.x, slot.y);
        // Fire and move are both held while the player stands on the trap slot.
        Host.Execute("button FireArrows 1");
        Host.Execute("axis HorizontalArrows 1");
        Host.Wait(0.2f);
        Assert.True(P(0).IsCrafting);
        Assert.Equal("Working", Play.State(P(0)));
        Assert.False(P(0).flamethrower.isFiring);
        // The crafting player still moved right over the 0.2 s.
        Assert.True(P(0).transform.position.x > slot.x + 0.05f);
    }

    [Fact]
    public void PadsAreNeverSharedWithOneOrTwoJoysticks()
    {
        Play.Menu();
        // With no joystick, the pad button is not interactable, and clicking it leaves the
        // keyboard profile in place.
        Assert.False(Play.Find<Button>("btn_set_control_gamepad_0").interactable);
        Host.Execute("click btn_set_control_gamepad_0");
        Assert.Equal(ControlProfiles.KeyboardArrows, StaticData.playerControlProfiles[0]);

        // One pad, in the second slot: player 0 takes it, then player 1 takes it from player 0.
        Play.Menu("x", "pad_b");
        // Player 0 is handed the only pad, Joystick1.
        Assert.Equal(new[] { ControlProfiles.Joystick1, ControlProfiles.KeyboardWASD }, StaticData.playerControlProfiles);
        Host.Execute("click btn_set_control_gamepad_1");
        // Clicking player 1's pad button takes the pad and sends player 0 back to the arrow keys.
        Assert.Equal(new[] { ControlProfiles.KeyboardArrows, ControlProfiles.Joystick1 }, StaticData.playerControlProfiles);
        Assert.Equal(Color.red, Play.Find<Image>("btn_set_control_keyboard_0").color);

        // Two pads, with player 1 still holding the first pad from an earlier menu.
        Play.Boot();
        // Set after Boot, which resets the profiles, and before Escape opens the menu.
        StaticData.playerControlProfiles[1] = ControlProfiles.Joystick0;
        Host.Execute("joysticks pad_a pad_b");
        Host.Execute("key Escape");
        // The menu reassigns the pads: player 0 gets the first and player 1 the second.
        Assert.Equal(new[] { ControlProfiles.Joystick0, ControlProfiles.Joystick1 }, StaticData.playerControlProfiles);
    }

    static HighScoreEntry[] GameOverWith(int score, params int[] table)
    {
        Play.SaveScores(table);
        StaticData.lastSessionScore = score;
        Play.Boot();
        Engine.LoadScene("GameOver");
        return StaticData.highScores.entries;
    }

    [Fact]
    public void GameOverRanksTiesAboveShiftsLowerEntriesAndBlinksFirstPlace()
    {
        var entries = GameOverWith(600, 800, 700, 600, 500, 400, 300, 200, 100);
        // A tie ranks above the older equal score: the new 600 goes in at index 2 with ??? names,
        // pushing p2 down and 100 off the end.
        Assert.Equal(new[] { 800, 700, 600, 600, 500, 400, 300, 200 }, entries.Select(e => e.score));
        Assert.Equal(("???", "???"), (entries[2].p0name, entries[2].p1name));
        Assert.Equal("p2", entries[3].p0name);

        GameOverWith(900, 800);
        var banner = Play.Find<Text>("text_new_high_score");
        // Samples the banner colour over 40 frames; exactly two colours are expected.
        var colours = Enumerable.Range(0, 40).Select(_ => { Host.Wait(Host.FrameTime); return banner.color; }).Distinct().ToArray();
        // Sorting by red puts black before yellow, so the order in which the colours appeared does
        // not matter.
        Assert.Equal(new[] { Color.yellow, Color.black }.OrderBy(c => c.r), colours.OrderBy(c => c.r));

        GameOverWith(50, 800, 700, 600, 500, 400, 300, 200, 100);
        // A score below the whole table shows no name entry.
        Assert.Null(GameObject.Find("inputfield_0"));
        Assert.Null(GameObject.Find("text_enter_name"));
        var saved = File.ReadAllText(StaticData.GetHighScoresFilename());
        Host.Execute("key Escape");
        Assert.Equal("MainMenu", Host.Scene);
        // Leaving does not rewrite the file.
        Assert.Equal(saved, File.ReadAllText(StaticData.GetHighScoresFilename()));
        File.Delete(StaticData.GetHighScoresFilename());
    }

    [Fact]
    public void ScoreRollKeepsItsDeadlineAndCountdownShowsWholeSeconds()
    {
        Play.Game();
        var hud = Play.Find<HUD>("HUD");
        var text = Play.Find<Text>("score_counter_text");
        // SetScore starts a 1 s roll, so 0.5 s in, half of 100 shows.
        hud.SetScore(100);
        Host.Wait(0.5f);
        Assert.Equal("score 000050", text.text);
        // Raising the target mid-roll keeps the old deadline: from 50, the remaining 250 spread
        // over the last 0.5 s, so 0.25 s later 50 + 125 = 175 shows, and 300 shows at the
        // deadline.
        hud.SetScore(300);
        Host.Wait(0.25f);
        Assert.Equal("score 000175", text.text);
        Host.Wait(0.25f);
        Assert.Equal("score 000300", text.text);

        // The countdown drops the fraction, so 4.9 shows as 04.
        hud.UpdateCraftingCountdownTimer(4.9f);
        Assert.Equal("next wave in 04", Play.Find<Text>("crafting_counter_text").text);
    }

    [Fact]
    public void WeakerShakeNeverLowersOrExtendsAStrongerOne()
    {
        Play.Game();
        var camera = Play.Find<MainCamera>("MainCamera");
        camera.StartShaking(80f, 1f);
        // The weaker 20 for 5 s leaves the 80 in place.
        camera.StartShaking(20f, 5f);
        Assert.Equal(80f, Play.Field<float>(camera, "shakingAmplitudePercentage"));
        // 150 is clamped to 100.
        camera.StartShaking(150f, 1f);
        Assert.Equal(100f, Play.Field<float>(camera, "shakingAmplitudePercentage"));
        Host.Wait(1.05f);
        // The weaker call's 5 s did not extend the shake past 1 s.
        Assert.False(camera.IsShaking);
    }

    [Fact]
    public void HPBarDrawsSeparatorsBetweenSlotsAndOneFillerPerHP()
    {
        Play.Game();
        var bar = GameObject.Find("tree_0").transform.Find("hp_bar");
        // 4 slots with 2 HP give 3 separators between the slots and 2 fillers.
        bar.GetComponent<TreeHPBar>().SetHP(2, 4);
        Host.Wait(Host.FrameTime);
        var separators = bar.Find("separators");
        var fillers = bar.Find("fillers");
        Assert.Equal(3, separators.childCount);
        Assert.Equal(2, fillers.childCount);
        // Positions are in 32nds from a left end at -16, where 4 slots of 7.25 plus 3 separators
        // of 1 fill 32. Separator 2 starts after 3 slots and 2 separators: (-16 + 21.75 + 2) / 32
        // = 0.2422. Filler 1 starts after one slot and one separator: -7.75 / 32 = -0.2422.
        Assert.Equal((-16f + 7.25f * 3 + 2) / 32f, separators.GetChild(2).localPosition.x, 4);
        Assert.Equal((-16f + 7.25f + 1) / 32f, fillers.GetChild(1).localPosition.x, 4);
        // Fillers are stretched to a slot's width.
        Assert.Equal(7.25f, fillers.GetChild(1).localScale.x, 4);
    }

    [Fact]
    public void FlamethrowerCarriesParticleFractionsAndSputtersWhenEmpty()
    {
        Play.Game();
        var gun = P(0).flamethrower;
        // 20 particles a second: a third in a frame of 1/60 s, then 2.5 in each frame of 1/8 s.
        Host.Execute("button FireArrows 1");
        Assert.Empty(Play.All<FlamethrowerParticle>());
        Engine.Step(0.125f);
        Engine.Step(0.125f);
        // 1/3 + 2.5 + 2.5 = 5.33, so 5 particles, with a third carried over.
        Assert.Equal(5, Play.All<FlamethrowerParticle>().Length);

        // 3 s more empties the tank, and a second after release the particles are gone.
        Host.Wait(3f);
        Host.Execute("button FireArrows 0");
        Host.Wait(1f);
        Assert.Empty(Play.All<FlamethrowerParticle>());
        Host.Execute("button FireArrows 1");
        // Firing while empty plays the first sputter clip.
        Assert.Same(gun.sfxEmpty[0], gun.GetComponent<AudioSource>().clip);
        var emitted = new System.Collections.Generic.HashSet<int>();
        for (int frame = 0; frame < 60; frame++)
        {
            Host.Wait(Host.FrameTime);
            emitted.UnionWith(Play.All<FlamethrowerParticle>().Select(p => p.GetInstanceID()));
        }
        // Over 60 frames of empty firing, only 5 or 6 particles appear; counting by instance ID
        // counts a particle that lives over many frames once.
        Assert.InRange(emitted.Count, 5, 6);
    }

    [Fact]
    public void CraftingSlotCarriesTheSurplusOver()
    {
        Play.Game();
        var slot = Play.Find<CraftingSlot>("slot_barrel");
        Play.Place(P(0), slot.transform.position.x, slot.transform.position.y);
        // After one frame on the slot, a single 4.5 s step adds 225% at the 50% a second seen in
        // the job test: two barrels, with 25% carried over.
        Engine.Step(Host.FrameTime);
        Engine.Step(4.5f);
        Assert.Equal(2, Play.All<CraftingItemBarrel>().Length);
        Assert.Equal(25f, slot.ProgressPercentage, 3);
    }

    [Fact]
    public void BurnedBarrelRefillsBackToIdle()
    {
        Play.Game();
        var barrel = Play.All<Barrel>()[0];
        // A burn with no burner sets the barrel shaking, its animation running at 1.55 to 1.6
        // times speed.
        barrel.OnBurned(3f, null);
        Host.Wait(Host.FrameTime);
        Assert.Equal("Shaking", Play.State(barrel));
        Assert.InRange(barrel.GetComponent<Animator>().speed, 1.55f, 1.6f);
        Host.Wait(1.6f);
        // With no further burning, the barrel returns to Idle at normal speed within 1.6 s.
        Assert.Equal("Idle", Play.State(barrel));
        Assert.Equal(1f, barrel.GetComponent<Animator>().speed);
    }

    [Fact]
    public void FattyPunchesABarrelItTouchesWithNoPlayerNear()
    {
        Play.Game();
        Play.Until(() => Play.All<FattyEnemy>().Length == 1);
        var fatty = Play.All<FattyEnemy>()[0];
        var barrel = Play.All<Barrel>()[0];
        // Both players go far off to (8, 8), so no player is near the fatty.
        Play.Place(P(0), 8f, 8f);
        Play.Place(P(1), 8f, 8f);
        Host.Wait(Host.FrameTime);
        Assert.DoesNotContain("Punch", Play.State(fatty));
        // A barrel placed 0.5 units to the fatty's right draws the punch.
        Play.Place(barrel, fatty.transform.position.x + 0.5f, fatty.transform.position.y);

        Play.Until(() => Play.Find<MainCamera>("MainCamera").IsShaking, 1f);
        Assert.StartsWith("Punch_", Play.State(fatty));
        // The punched barrel is knocked to the right.
        Assert.True(barrel.GetComponent<Rigidbody2D>().velocity.x > 0.5f);
    }
}

/*
 * Host's scene builder calls Build while Engine.LoadScene holds off awakening, so every object and
 * value set here is in place before any Awake or Start runs. Build picks one of four builders by
 * name. Each builder creates objects through Obj and attaches components through the small helpers
 * at the end. Game puts its templates under a deactivated Prefabs object and hands them to the
 * crafting items, the enemy list and the spawner; the map, players and HUD are built active.
 * Button listeners and animation events tie the built objects to the script methods they call.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the four scenes in code, as the engine would load them: the objects, names, tags,
/// components and values that the scripts look up, with blank placeholder sprites and clips.
/// </summary>
public static class Scenes
{
    public static void Build(string name)
    {
        // An unknown name matches no case, so that scene loads with no objects at all.
        switch (name)
        {
            case "Intro": Intro(); break;
            case "MainMenu": MainMenu(); break;
            case "Game": Game(); break;
            case "GameOver": GameOver(); break;
        }
    }

    static void Intro()
    {
        var music = Obj("BackgroundMusic");
        music.AddComponent<AudioSource>();
        music.AddComponent<BackgroundMusic>().music = Sound("music", 120f);

        var intro = Obj("IntroLogic").AddComponent<IntroLogic>();
        intro.fadeInDuration = 2f;
        intro.delayAfterImageShown = 1f;

        var canvas = Obj("Canvas").transform;
        // Builds img_0 and img_1, both black; the two subtitles below share the same suffixes 0
        // and 1.
        for (int i = 0; i < 2; i++) Ui<Image>("img_" + i, canvas).color = Color.black;
        Label("subtitle_0", canvas, "two friends, one forest");
        Label("subtitle_1", canvas, "and a lot of fire");
    }

    static void MainMenu()
    {
        var menu = Obj("MainMenuLogic").AddComponent<MainMenuLogic>();
        var canvas = Obj("Canvas").transform;
        for (int i = 0; i < 2; i++)
        {
            // Copies the loop counter because the lambdas below capture a variable, not its value.
            // With i captured directly, every button would run with i equal to 2 after the loop,
            // and SetControl would send both players' buttons to player 1.
            int player = i;
            Click("btn_set_control_keyboard_" + i, canvas).onClick.AddListener(() => SetControl(menu, player, true));
            Click("btn_set_control_gamepad_" + i, canvas).onClick.AddListener(() => SetControl(menu, player, false));
            // Each label sits under its own image. For example, i = 0 gives label_keyboard_0 under
            // control_keyboard_0 with the text "player 1: keyboard".
            Label("label_keyboard_" + i, Ui<Image>("control_keyboard_" + i, canvas).transform, "player " + (i + 1) + ": keyboard");
            Label("label_gamepad_" + i, Ui<Image>("control_gamepad_" + i, canvas).transform, "player " + (i + 1) + ": gamepad");
        }
        Label("high_scores_names", canvas, "");
        Label("high_scores_numbers", canvas, "");
        Click("btn_start", canvas).onClick.AddListener(menu.StartGame);
    }

    static void SetControl(MainMenuLogic menu, int player, bool keyboard)
    {
        // Any player other than 0 goes to player 1, so only 0 and 1 reach distinct methods.
        if (player == 0) menu.SetControlForPlayer0(keyboard);
        else menu.SetControlForPlayer1(keyboard);
    }

    static void GameOver()
    {
        var logic = Obj("GameOverLogic").AddComponent<GameOverLogic>();
        var canvas = Obj("Canvas").transform;
        Label("text_score_number", canvas, "");
        // NewHighScore is a plain object that holds text_new_high_score as its child, so
        // activating or deactivating it carries the text along.
        var banner = Obj("NewHighScore", canvas).transform;
        Label("text_new_high_score", banner, "new high score!");
        Label("text_enter_name", canvas, "enter your names");
        for (int i = 0; i < 2; i++)
        {
            var background = Ui<Image>("playername_background_" + i, canvas).transform;
            // inputfield_0 and inputfield_1 each sit under their own background; the host's type
            // command finds them by these names.
            Ui<InputField>("inputfield_" + i, background);
        }
        Click("btn_main_menu", canvas).onClick.AddListener(logic.GoToMainMenu);
    }

    static void Game()
    {
        var prefabs = Obj("Prefabs");
        // Prefabs is deactivated before any child is added, so every template is inactive in the
        // hierarchy. Engine.Awaken skips them, and Step runs no Start, Update, animator or audio
        // source on them; the builders below only hand them out as references.
        prefabs.SetActive(false);
        var p = prefabs.transform;
        var flame = FlamePrefab(p);
        var basic = EnemyPrefab<BasicEnemy>("enemy_basic", p, 3f, 100);
        // Each of the four directions gets a one-shot clip such as Punch_Right, 0.6 s long. It
        // sends OnPunch halfway through, at 0.3 s, and OnPunchAnimationFinished at its end.
        var fatty = EnemyPrefab<FattyEnemy>("enemy_fatty", p, 6f, 300,
            new[] { "Right", "Left", "Up", "Down" }.Select(d => new AnimationClip("Punch_" + d, 0.6f, false, Event("OnPunch", 0.3f), Event("OnPunchAnimationFinished", 0.6f))).ToArray());
        fatty.cameraShakeAmplitudePercentage = 50f;
        fatty.cameraShakeDuration = 0.5f;
        fatty.explosionShockwaveRadius = 2.5f;
        fatty.explosionShockwaveMaxForce = 4f;
        fatty.minimumDelayBetweenPunches = 2f;
        fatty.distanceFromPlayerToTriggerPunching = 1.2f;
        fatty.punchSfx = new[] { Sound("punch", 0.3f) };
        var mutti = EnemyPrefab<MuttiEnemy>("enemy_mutti", p, 4f, 500,
            new AnimationClip("Spawning", 1f, false, Event("OnSpawn", 0.5f), Event("OnSpawningAnimationFinished", 1f)));
        mutti.spawnSfx = new[] { Sound("spawn", 0.5f) };
        // Refers to the basic enemy's inactive template, not to a placed enemy.
        mutti.enemyToSpawn = basic.gameObject;
        mutti.delayBetweenSpawnings = 3f;
        mutti.enemiesToSpawnUponDeath = 2;
        // Obj takes absolute coordinates, and the mutti template sits at the origin, so this
        // marker ends up 0.6 to its right.
        Obj("enemySpawnPosition", mutti.transform, 0.6f, 0f);

        // These templates at the origin are what the crafted items refer to; the placed barrels
        // and trap further down are separate objects.
        var barrel = Barrel(p, 0f, 0f, flame);
        var trap = Trap(p, 0f, 0f);
        var craftedBarrel = Obj("crafted_barrel", p).AddComponent<CraftingItemBarrel>();
        craftedBarrel.barrel = barrel;
        var craftedTrap = Obj("crafted_trap", p).AddComponent<CraftingItemTrap>();
        craftedTrap.trap = trap;
        // Both crafted items get a 0.6 square sprite and an AudioSource that already holds the
        // "crafted" clip.
        foreach (var item in new CraftingItemBase[] { craftedBarrel, craftedTrap })
        {
            Sprite(item.gameObject, 0.6f, 0.6f);
            item.gameObject.AddComponent<AudioSource>().clip = Sound("crafted", 0.5f);
        }
        craftedBarrel.flyingDuration = craftedTrap.flyingDuration = 1f;
        craftedBarrel.oversizeScale = craftedTrap.oversizeScale = 1.5f;
        var truck = Obj("firetruck", p).AddComponent<Firetruck>();
        Sprite(truck.gameObject, 3f, 1.5f);
        truck.gameObject.AddComponent<AudioSource>();
        // With an empty prefix the clips are named In, Idle and Out, all looping at 0.5 s. In
        // plays first because assigning a controller starts its first clip.
        Animate(truck.gameObject, Clips("", 0.5f, true, "In", "Idle", "Out"));
        truck.comingInSfx = Sound("siren", 2.5f);
        truck.backOutSfx = Sound("reverse", 1.5f);
        truck.comingInDuration = 1.5f;
        truck.cameraShakeAmplitudePercentage = 60f;
        truck.cameraShakeDuration = 0.5f;

        var particle = Obj("flamethrower_particle", p).AddComponent<FlamethrowerParticle>();
        Sprite(particle.gameObject, 0.3f, 0.3f);
        Box(particle.gameObject, 0.3f, 0.3f, true);
        // The only event is Kill at the clip's end. At animator speed 1, a particle sends Kill
        // about 0.4 s, or 24 frames of 1/60 s, after its clip starts.
        Animate(particle.gameObject, new AnimationClip("Fly", 0.4f, false, Event("Kill", 0.4f)));
        particle.enemyDamage = 1f;
        particle.barrelDamage = 1f;
        particle.speed = 6f;
        particle.flameParticle = flame;

        // The map: two trees, a fire station, a house, spawn points at the edges.
        var logic = Obj("GameLogic").AddComponent<GameLogic>();
        logic.gameObject.AddComponent<AudioSource>();
        logic.enemyTypes = new[] { basic.gameObject, fatty.gameObject, mutti.gameObject };
        logic.safeZoneAroundBuildings = 1f;
        logic.craftingStateDuration = 10f;
        logic.craftingStateCameraPosition = new Vector2(0f, 4f);
        logic.musicFighting = Sound("fighting", 60f);
        logic.musicFightingVolume = 1f;
        logic.musicCrafting = Sound("crafting", 60f);
        logic.musicCraftingVolume = 0.5f;

        var finder = Obj("PathFinder").AddComponent<PathFinder>();
        // All five spawn points built below lie on this rectangle's border: four have x = -9 or 9,
        // and the one at (0, -5) has y = -5.
        finder.lowerLeftCorner = new Vector2(-9f, -5f);
        finder.upperRightCorner = new Vector2(9f, 5f);

        var camera = Obj("MainCamera", null, 0f, 0f, "MainCamera");
        // Set back to z = -10 from the z = 0 plane where Obj places everything else.
        camera.transform.position = new Vector3(0f, 0f, -10f);
        var mainCamera = camera.AddComponent<MainCamera>();
        mainCamera.maxAmplitude = new Vector2(0.5f, 0.5f);
        mainCamera.frequencyMultiplier = new Vector2(40f, 50f);

        var ground = Obj("Ground");
        Sprite(ground, 24f, 16f);
        ground.AddComponent<GroundTiler>().groundSprite = UnityEngine.Sprite.Create(2f, 2f);

        Tree("tree_0", -3f, 0f);
        Tree("tree_1", 3f, 0f);
        var house = Obj("house", null, 6.5f, -3f, "Building");
        Sprite(house, 2f, 2f);
        Box(house, 2f, 2f, false);
        house.AddComponent<Building>();
        // The argument order must match the slot names inside FireStation (barrel, trap, truck),
        // because items[i] pairs them by index.
        FireStation(craftedBarrel.gameObject, craftedTrap.gameObject, truck.gameObject);
        foreach (var (x, y) in new[] { (-9f, -2f), (9f, -2f), (-9f, 3f), (9f, 3f), (0f, -5f) })
        {
            Obj("spawn", null, x, y, "EnemySpawnPoint");
        }

        Obj("Enemies");
        var barrels = Obj("Barrels");
        barrels.AddComponent<AudioSource>().clip = Sound("explosion", 1f);
        Box(Obj("craftedBarrelsArea", barrels.transform, -6f, 3f), 2f, 1f, true);
        Barrel(barrels.transform, -0.6f, -1.5f, flame);
        Barrel(barrels.transform, 0.6f, -1.5f, flame);
        var traps = Obj("Traps");
        Box(Obj("craftedTrapsArea", traps.transform, 6f, 2f), 2f, 1f, true);
        Trap(traps.transform, 3f, -2.2f);

        var players = Obj("Players").transform;
        // Players go to x = -1 and x = 1 at y = -3, and both share the one particle template.
        for (int i = 0; i < 2; i++) Player(players, i == 0 ? -1f : 1f, -3f, particle);

        Hud();
    }

    static void Tree(string name, float x, float y)
    {
        // Obj positions are absolute, so each child below adds the tree's x and y to its own
        // offset. The start trigger sits 1.2 below the tree, the end trigger 0.5 above it and the
        // HP bar 1.6 above it.
        var tree = Obj(name, null, x, y, "Tree");
        Sprite(tree, 1.5f, 2.5f);
        Box(tree, 1f, 1f, false);
        tree.AddComponent<AudioSource>().clip = Sound("tree_hit", 0.5f);
        tree.AddComponent<TreeObject>().maxHP = 3;
        Box(Obj("climbing_start", tree.transform, x, y - 1.2f, "ClimbingStart"), 0.8f, 0.4f, true).gameObject.AddComponent<ClimbingStart>();
        Box(Obj("climbing_end", tree.transform, x, y + 0.5f), 0.8f, 1f, true).gameObject.AddComponent<ClimbingEnd>();
        var bar = Obj("hp_bar", tree.transform, x, y + 1.6f);
        Sprite(bar, 1f, 0.2f);
        Obj("separators", bar.transform, x, y + 1.6f);
        Obj("fillers", bar.transform, x, y + 1.6f);
        var hpBar = bar.AddComponent<TreeHPBar>();
        // 32 pieces of width 1/32 make exactly the 1-unit width of the hp_bar sprite, and the
        // offset of -16 is half of barWidth 32.
        hpBar.separatorSprite = UnityEngine.Sprite.Create(1f / 32f, 0.2f);
        hpBar.fillerSprite = UnityEngine.Sprite.Create(1f / 32f, 0.2f);
        hpBar.filledAreaOffset = new Vector2(-16f, 0f);
        hpBar.barWidth = 32;
    }

    static void FireStation(params GameObject[] items)
    {
        var station = Obj("FireStation", null, 0f, 6f, "Building");
        Sprite(station, 6f, 2f);
        // The collider is 6 by 1, half the sprite's height, with its centre moved 0.5 up, so it
        // covers only the upper part of the station.
        Box(station, 6f, 1f, false).offset = new Vector2(0f, 0.5f);
        station.AddComponent<FireStation>();
        for (int i = 0; i < 2; i++)
        {
            var door = Obj("door_" + i, station.transform, i == 0 ? -1.5f : 1.5f, 5.2f);
            Sprite(door, 1f, 0.8f);
            Sprite(Obj("arrow", door.transform, door.transform.position.x, 4.6f), 0.4f, 0.4f).enabled = false;
            // Closed is listed first, so each door starts closed. Opening and Closing send
            // SetCurrentState with the state as intParameter, and Engine.Invoke turns the int back
            // into the enum when the method's parameter is an enum. The event at time 0 fires on
            // the first frame after Play, because a freshly started clip includes events at its
            // start time.
            Animate(door,
                new AnimationClip("Closed", 0.1f, false),
                new AnimationClip("Opening", 0.5f, false, Event("SetCurrentState", 0f, (int)FireStationDoor.State.Opening), Event("SetCurrentState", 0.5f, (int)FireStationDoor.State.Open)),
                new AnimationClip("Closing", 0.5f, false, Event("SetCurrentState", 0f, (int)FireStationDoor.State.Closing), Event("SetCurrentState", 0.5f, (int)FireStationDoor.State.Closed)));
            door.AddComponent<FireStationDoor>();

            var refill = Obj("refill_" + i, station.transform, i == 0 ? -4f : 4f, 4f);
            Sprite(refill, 1f, 1f);
            Box(refill, 1f, 1f, true);
            // At 40 fuel per second, an empty flamethrower with fuelMax 30 fills in 0.75 s.
            refill.AddComponent<FireStationFuelRefillPosition>().fuelRefilledPerSecond = 40f;
        }
        string[] names = { "slot_barrel", "slot_trap", "slot_truck" };
        for (int i = 0; i < 3; i++)
        {
            // i = 0, 1, 2 puts slot_barrel, slot_trap and slot_truck at x = -2, 0 and 2.
            var slot = Obj(names[i], station.transform, -2f + 2f * i, 4f);
            Box(slot, 1f, 1f, true);
            slot.AddComponent<AudioSource>().clip = Sound("hammering", 1f);
            var icon = Obj("item_background", slot.transform, slot.transform.position.x, 4f);
            Sprite(icon, 0.8f, 0.8f);
            Sprite(Obj("item_sprite", icon.transform, slot.transform.position.x, 4f), 0.5f, 0.5f);
            var bar = Obj("progressbar_background", slot.transform, slot.transform.position.x + 0.5f, 3.6f);
            Sprite(bar, 0.1f, 0.8f);
            Sprite(Obj("progressbar_filler", bar.transform, bar.transform.position.x, 3.6f), 0.1f, 0.8f);
            var crafting = slot.AddComponent<CraftingSlot>();
            // The truck slot (i = 2) takes 3 s; the barrel and trap slots take 2 s. items needs at
            // least three entries, or items[i] throws.
            crafting.craftingTime = i == 2 ? 3f : 2f;
            crafting.itemToCraft = items[i];
        }
    }

    static void Player(Transform parent, float x, float y, FlamethrowerParticle particle)
    {
        // Named from the parent's current child count, so the first call makes player_0 and the
        // second player_1.
        var player = Obj("player_" + parent.childCount, parent, x, y, "Player");
        Sprite(player, 0.6f, 1f);
        Box(player, 0.6f, 0.8f, false);
        Body(player, 4f);
        var states = new[] { "Down", "Up", "Left", "Right", "Upright", "Upleft", "Downright", "Downleft" };
        // 17 clips: IdleDown through IdleDownleft, WalkingDown through WalkingDownleft, then
        // Working. IdleDown plays first.
        Animate(player, Clips("Idle", 0.5f, true, states).Concat(Clips("Walking", 0.5f, true, states)).Append(new AnimationClip("Working", 0.5f, true)).ToArray());
        player.AddComponent<Player>().forceMultiplier = 400;

        var weapon = Obj("flamethrower", player.transform, x + 0.3f, y);
        weapon.AddComponent<AudioSource>();
        var flamethrower = weapon.AddComponent<Flamethrower>();
        flamethrower.flameParticlesPerSecond = 20f;
        flamethrower.flameParticlesPerSecondWhenEmpty = 5f;
        flamethrower.flameParticleLifetimeMultiplierMin = 0.8f;
        flamethrower.flameParticleLifetimeMultiplierMax = 1.2f;
        flamethrower.flameParticleSpeedMultiplierMin = 0.9f;
        flamethrower.flameParticleSpeedMultiplierMax = 1.1f;
        flamethrower.flameParticleDirectionModifierMin = -10f;
        flamethrower.flameParticleDirectionModifierMax = 10f;
        flamethrower.particle = particle;
        flamethrower.sfxNormal = new[] { Sound("flames", 1f) };
        flamethrower.sfxEmpty = new[] { Sound("sputter", 0.5f) };
        flamethrower.fuelConsumptionPerSecond = 10f;
        // With fuelMax 30 and 10 fuel per second, a full tank lasts 3 s of burning.
        flamethrower.fuelMax = 30f;
    }

    static void Hud()
    {
        var hud = Obj("HUD");
        for (int i = 0; i < 2; i++)
        {
            Ui<Image>("fuel_meter_needle_" + i, hud.transform);
            Label("player_killcount_" + i, hud.transform, "");
        }
        Label("score_counter_text", hud.transform, "");
        Ui<Image>("crafting_counter_background", hud.transform);
        Label("crafting_counter_text", hud.transform, "");
        var logic = hud.AddComponent<HUD>();
        // The minimum is larger than the maximum, so the needle's range runs from 90 down to -90,
        // a span of 180.
        logic.fuelNeedleRotationMin = 90f;
        logic.fuelNeedleRotationMax = -90f;
        logic.scoreCounterAnimationDuration = 1f;
    }

    static T EnemyPrefab<T>(string name, Transform parent, float health, int score, params AnimationClip[] extraClips) where T : Enemy
    {
        var go = Obj(name, parent, 0f, 0f, "Enemy");
        Sprite(go, 0.6f, 0.8f);
        Box(go, 0.6f, 0.6f, false);
        Body(go, 4f);
        // This Animator gets no controller, so it plays nothing until one is assigned; the clips
        // go into enemy.animationControllers instead.
        go.AddComponent<Animator>();
        go.AddComponent<AudioSource>();
        var enemy = go.AddComponent<T>();
        // The basic enemy gets six clips: Down, Up, Left, Right and Climb, looping at 0.4 s, then
        // a one-shot Death. Fatty adds four punches for ten clips, and mutti adds Spawning for
        // seven.
        var clips = Clips("", 0.4f, true, "Down", "Up", "Left", "Right", "Climb").Append(new AnimationClip("Death", 0.5f, false)).Concat(extraClips).ToArray();
        enemy.animationControllers = new[] { new RuntimeAnimatorController { animationClips = clips } };
        enemy.maxHealth = health;
        enemy.score = score;
        enemy.forceMultiplier = 600f;
        enemy.climbingSpeed = 90f;
        enemy.removeCorpseAfter = 2f;
        enemy.recalculatePathInterval = 1f;
        enemy.minWalkingDirectionDeviation = 5;
        enemy.maxWalkingDirectionDeviation = 15;
        enemy.minWalkingDirectionDeviationSpeed = 10;
        enemy.maxWalkingDirectionDeviationSpeed = 30;
        enemy.minWalkingSpeedPercentage = 80;
        enemy.maxWalkingSpeedPercentage = 120;
        enemy.minFlyingOutDistance = 8f;
        enemy.maxFlyingOutDistance = 12f;
        enemy.minFlyingAmplitude = 2f;
        enemy.maxFlyingAmplitude = 4f;
        enemy.flyingOutDuration = 1.5f;
        enemy.randomSfx = new[] { Sound("grunt", 0.5f) };
        enemy.deathSfx = new[] { Sound("scream", 0.7f) };
        return enemy;
    }

    static GameObject Barrel(Transform parent, float x, float y, GameObject flame)
    {
        // The template and the placed barrels are all named "barrel" and tagged Barrel.
        var go = Obj("barrel", parent, x, y, "Barrel");
        Sprite(go, 0.6f, 0.8f);
        Box(go, 0.6f, 0.8f, false);
        Body(go, 6f).mass = 2f;
        // Idle plays first. Explosion sends OnExplosionStarted at 0.1 s and Kill at its 0.8 s end.
        Animate(go, new AnimationClip("Idle", 0.5f, true), new AnimationClip("Shaking", 0.3f, true),
            new AnimationClip("Explosion", 0.8f, false, Event("OnExplosionStarted", 0.1f), Event("Kill", 0.8f)));
        var barrel = go.AddComponent<Barrel>();
        barrel.maxHealth = 10f;
        barrel.healthRefillPerSecond = 2f;
        barrel.maxShakingSpeedMultiplier = 2f;
        barrel.cameraShakeAmplitudePercentage = 80f;
        barrel.cameraShakeDuration = 0.8f;
        barrel.explosionShockwaveRadius = 3f;
        barrel.explosionShockwaveMaxForce = 6f;
        barrel.explosionMaxDamageOnEnemies = 10f;
        barrel.explosionMaxDamageOnBarrels = 20f;
        barrel.explosionMaxNumberOfFlameParticles = 3;
        barrel.explosionFlameParticle = flame;
        return go;
    }

    static GameObject Trap(Transform parent, float x, float y)
    {
        // Untagged, so the host's show output leaves traps out.
        var go = Obj("trap", parent, x, y);
        Sprite(go, 1f, 0.5f);
        Box(go, 0.8f, 0.5f, true);
        Sprite(Obj("teeth", go.transform, x, y), 0.8f, 0.2f);
        // Idle plays first. OnClosed fires at the end of the 0.3 s Closing clip.
        Animate(go, new AnimationClip("Idle", 0.5f, true), new AnimationClip("Closing", 0.3f, false, Event("OnClosed", 0.3f)));
        go.AddComponent<Trap>().removeDelayAfterClosed = 1.5f;
        return go;
    }

    static GameObject FlamePrefab(Transform parent)
    {
        var go = Obj("flame", parent);
        Sprite(go, 0.3f, 0.4f);
        // OnLoopFinished sits at the end of a looping 0.3 s clip, so it is sent once per loop as
        // playback wraps round.
        Animate(go, new AnimationClip("Burn", 0.3f, true, Event("OnLoopFinished", 0.3f)));
        var flame = go.AddComponent<FlameParticle>();
        flame.minNumberOfLoops = 1;
        flame.maxNumberOfLoops = 3;
        return go;
    }

    static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f, string tag = "Untagged")
    {
        // The default tag "Untagged" is the one the host's show command skips.
        var go = new GameObject(name) { tag = tag };
        // The parent is set before the position, and the position given is absolute, with z always
        // 0.
        go.transform.parent = parent;
        go.transform.position = new Vector3(x, y, 0f);
        return go;
    }

    static T Ui<T>(string name, Transform parent) where T : Component => Obj(name, parent).AddComponent<T>();

    static void Label(string name, Transform parent, string text) => Ui<Text>(name, parent).text = text;

    /// <summary>
    /// Puts an Image and a Button on one object. The host's click command finds the Button by the
    /// object's name and invokes it only when it is interactable.
    /// </summary>
    static Button Click(string name, Transform parent)
    {
        var go = Obj(name, parent);
        go.AddComponent<Image>();
        return go.AddComponent<Button>();
    }

    static SpriteRenderer Sprite(GameObject go, float width, float height)
    {
        var renderer = go.AddComponent<SpriteRenderer>();
        renderer.sprite = UnityEngine.Sprite.Create(width, height);
        return renderer;
    }

    static BoxCollider2D Box(GameObject go, float width, float height, bool trigger)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    static Rigidbody2D Body(GameObject go, float drag)
    {
        var body = go.AddComponent<Rigidbody2D>();
        body.drag = drag;
        return body;
    }

    /// <summary>
    /// Assigning the controller starts its first clip at once, so the first clip listed is each
    /// object's starting state.
    /// </summary>
    static void Animate(GameObject go, params AnimationClip[] clips) =>
        go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips };

    static AnimationClip[] Clips(string prefix, float length, bool loop, params string[] names) =>
        names.Select(n => new AnimationClip(prefix + n, length, loop)).ToArray();

    /// <summary>
    /// intParameter defaults to 0, and the float and string parameters keep their defaults.
    /// </summary>
    static AnimationEvent Event(string function, float time, int parameter = 0) =>
        new AnimationEvent { functionName = function, time = time, intParameter = parameter };

    /// <summary>
    /// Mono clip at 44100 Hz. The cast truncates the sample count, and AudioClip.Create divides it
    /// back, so 2.5 s gives 110250 samples and a length of 2.5 s.
    /// </summary>
    static AudioClip Sound(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
}

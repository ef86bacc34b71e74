/*
 * Runs the intro, main menu and game-over scenes through Host input commands, and checks scene
 * changes, texts, button colours, music and the high-score file. Play.Boot and Play.Menu start
 * each test fresh, while Play.SaveScores writes the score table that the scenes then read from the
 * file.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 1 to 4, 17 and 18 of shared/JOBS.md, through the host's scenes.</summary>
public class MenuJobTests
{
    [Fact]
    public void IntroFadesInRevealsSubtitlesThenSkipsAndLeaves()
    {
        Play.Boot();
        Host.Wait(1f);
        // Half of the 2 s fade: the first image is half lit, half its subtitle shown; the second waits.
        Assert.Equal(0.5f, Play.Find<Image>("img_0").color.r, 2);
        Assert.Equal(Color.black, Play.Find<Image>("img_1").color);
        Assert.Equal("two friends", Play.Find<Text>("subtitle_0").text);
        Assert.Equal("", Play.Find<Text>("subtitle_1").text);

        // Return skips the reveal: a second later the scene is still Intro, with img_0 fully lit
        // and the second subtitle complete.
        Host.Execute("key Return");
        Host.Wait(1f);
        Assert.Equal("Intro", Host.Scene);
        Assert.Equal(Color.white, Play.Find<Image>("img_0").color);
        Assert.Equal("and a lot", Play.Find<Text>("subtitle_1").text);

        // A mouse press then leaves for the main menu.
        Host.Execute("mouse 0");
        Assert.Equal("MainMenu", Host.Scene);
    }

    [Fact]
    public void MenuListsTheHighScoreFile()
    {
        Play.SaveScores(900, 500);
        // Blanks the second entry's first name before saving; the menu shows it as ???.
        StaticData.highScores.entries[1].p0name = "";
        StaticData.SaveHighScores();
        // Clears the in-memory table so the menu has to read the file.
        StaticData.highScores = new HighScores();

        Play.Menu();

        var names = Play.Lines("high_scores_names");
        Assert.Equal("1. p0 q0", names[0]);
        Assert.Equal("2. ??? q1", names[1]);
        Assert.Equal("8. p7 q7", names[7]);
        // Entries beyond the two saved scores hold 0.
        Assert.Equal(new[] { "900", "500", "0" }, Play.Lines("high_scores_numbers")[0..3]);
    }

    [Fact]
    public void ControlButtonsSetProfilesAndShowTheChoice()
    {
        // With two pads connected, the menu gives player 0 the first pad and player 1 the second.
        Play.Menu("pad_a", "pad_b");
        Assert.Equal(new[] { ControlProfiles.Joystick0, ControlProfiles.Joystick1 }, StaticData.playerControlProfiles);
        // Player 0's chosen button is red and player 1's is yellow; a button that is not chosen is
        // white.
        Assert.Equal(Color.red, Play.Find<Image>("btn_set_control_gamepad_0").color);
        Assert.Equal(Color.yellow, Play.Find<Image>("btn_set_control_gamepad_1").color);
        // Only the chosen profile's control hint is found in the scene.
        Assert.NotNull(GameObject.Find("control_gamepad_0"));
        Assert.Null(GameObject.Find("control_keyboard_0"));

        Host.Execute("click btn_set_control_keyboard_0");

        Assert.Equal(ControlProfiles.KeyboardArrows, StaticData.playerControlProfiles[0]);
        Assert.Equal(Color.red, Play.Find<Image>("btn_set_control_keyboard_0").color);
        Assert.Equal(Color.white, Play.Find<Image>("btn_set_control_gamepad_0").color);
        Assert.NotNull(GameObject.Find("control_keyboard_0"));
        Assert.Null(GameObject.Find("control_gamepad_0"));
    }

    [Fact]
    public void StartStopsTheMenuMusicAndLoadsTheGameAndEscQuits()
    {
        // The click comes in the frame after the menu loads: its Start has run and started the music.
        Play.Boot();
        Host.Execute("key Escape");
        var music = Play.Find<BackgroundMusic>("BackgroundMusic");
        Assert.True(music.IsMusicPlaying());

        Host.Execute("click btn_start");
        Assert.Equal("Game", Host.Scene);
        // Starting the game stops the music, and the BackgroundMusic object lives on into the Game
        // scene.
        Assert.False(music.IsMusicPlaying());
        Assert.NotNull(music);

        Play.Menu();
        Host.Execute("key Escape");
        // Escape in the menu asks the application to quit.
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void EscLeavesTheGameForTheMenuWhichRestartsTheMusic()
    {
        Play.Game();
        Host.Execute("key Escape");
        Assert.Equal("MainMenu", Host.Scene);
        Assert.True(Play.Find<BackgroundMusic>("BackgroundMusic").IsMusicPlaying());
    }

    [Fact]
    public void GameOverShowsTheScoreTakesNamesAndSavesThem()
    {
        // Eight saved scores from 800 down to 100, so a session score of 450 ranks fifth.
        Play.SaveScores(800, 700, 600, 500, 400, 300, 200, 100);
        StaticData.lastSessionScore = 450;
        Play.Boot();
        Engine.LoadScene("GameOver");

        Assert.Equal("00000450", Play.Find<Text>("text_score_number").text);
        // No new-high-score banner appears, because 450 is not first.
        Assert.Null(GameObject.Find("NewHighScore"));
        Host.Execute("type inputfield_0 Ann-3x");
        Host.Execute("type inputfield_1 BO");
        // Input is lowercased and the '-' and '3' are dropped, so Ann-3x becomes annx.
        Assert.Equal("annx", Play.Find<InputField>("inputfield_0").text);
        Host.Execute("click btn_main_menu");

        Assert.Equal("MainMenu", Host.Scene);
        StaticData.highScores = new HighScores();
        StaticData.LoadHighScores();
        var entries = StaticData.highScores.entries;
        // Reloaded from the file, the new entry sits at index 4 and the old 400 entry has moved
        // down to 5; 200 ends at index 7, so 100 fell off the table.
        Assert.Equal(new HighScoreEntry { p0name = "annx", p1name = "bo", score = 450 }, entries[4]);
        Assert.Equal(new HighScoreEntry { p0name = "p4", p1name = "q4", score = 400 }, entries[5]);
        Assert.Equal(200, entries[7].score);
        // Deletes the file so the next test starts without it.
        File.Delete(StaticData.GetHighScoresFilename());
    }
}

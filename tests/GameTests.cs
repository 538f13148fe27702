/*
 * Plays the game through Program.Command and direct Engine.Frame calls, then checks the printed
 * lines, the scene's objects and the saved prefs. The constructor sends Console output to a
 * buffer, deletes the prefs file, seeds Random with 7 and loads the menu, so every test starts
 * from the menu with no best score and one random sequence. The helpers find objects by name, and
 * Spawn and Aim put a target of a chosen type in the line of fire.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The tests share the engine's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>What the game does, played through the scenes as example/ builds them, and the rules they rest on.</summary>
public class GameTests
{
    /// <summary>
    /// Count searches all of it, so counts include every line printed since the constructor ran.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        Console.SetOut(output);
        File.Delete(PlayerPrefs.path);
        UnityEngine.Random.InitState(7);
        Program.Start();
    }

    static void Run(params string[] commands)
    {
        foreach (var command in commands) Program.Command(command);
    }

    /// <summary>
    /// The line is escaped, so brackets and parentheses match literally, and part of a line counts
    /// too: "Target(Clone): Die" matches the animation line.
    /// </summary>
    int Count(string line) => Regex.Matches(output.ToString(), Regex.Escape(line)).Count;
    /// <summary>
    /// Find throws when no object has the name and also returns inactive ones; Shown needs the
    /// object active in the hierarchy.
    /// </summary>
    static GameObject Find(string name) => Engine.scene.First(o => o.name == name);
    static bool Shown(string name) => Engine.scene.Any(o => o.name == name && o.activeInHierarchy);
    static string Text(string name) => Find(name).GetComponent<TextMeshProUGUI>().text;
    static Transform Camera => Find("camera").transform;
    static Gun Gun => GameObject.FindWithTag("Gun").GetComponent<Gun>();
    static string Type(GameObject target) => target.GetComponent<Renderer>().materials[0].name;
    static GameObject[] Targets => Engine.scene.Where(o => o.GetComponent<TargetCollider>() != null).ToArray();
    static int HandsShown => Enumerable.Range(1, 4).Count(i => Find($"hand{i} mesh").GetComponent<SkinnedMeshRenderer>().enabled);

    /// <summary>
    /// The clone's scripts first run on the next frame, so the callers run one before reading its
    /// type.
    /// </summary>
    static GameObject NewTarget(Vector3 position)
    {
        var prefab = GameObject.FindWithTag("GeneralManager").GetComponent<GeneralManager>().targetPrefab;
        return UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity);
    }

    // A target of that type 10 ahead of a camera that looks straight ahead.
    static GameObject Spawn(string type)
    {
        while (true)
        {
            var target = NewTarget(Camera.position + new Vector3(0, 0, 10));
            Engine.Frame();
            if (Type(target) == type) return target;
            // A clone of the wrong type leaves the scene; each try also runs one frame of game
            // time.
            Engine.scene.Remove(target);
        }
    }

    // Drags on the left half until the camera faces the point.
    static void Aim(Vector3 point)
    {
        var (yaw, pitch) = Program.Bearing(point);
        var now = Camera.eulerAngles;
        // The factors are 270 degrees of yaw per screen width and 135 of pitch per screen height;
        // a target 10 degrees right asks for a drag of about 71 pixels, and a larger pitch moves
        // the end point up.
        float dx = (yaw - Program.Signed(now.y)) * Screen.width / 270, dy = (Program.Signed(now.x) - pitch) * Screen.height / 135;
        Run(FormattableString.Invariant($"drag 480 540 {480 + dx} {540 + dy}"));
    }

    [Fact]
    public void MainMenuShowsTheBestScoreSaved()
    {
        // With the prefs file deleted the menu shows 0; reloading it reads the value just saved.
        Assert.Equal("0", Text("best score"));
        PlayerPrefs.SetInt("highscore", 250);
        Program.Start();
        Assert.Equal("250", Text("best score"));
    }

    [Fact]
    public void PlayOpensTheGame()
    {
        Run("click Play");
        Assert.Equal("GameScene", SceneManager.activeScene);
        Assert.True(Shown("readyMenu"));
        Assert.Equal("40.0", Text("time"));
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        // The second line stays unread because Main checks quitCalled before each read.
        Console.SetIn(new StringReader("click Quit\nwait 1\n"));
        Program.Main(new string[0]);
        Assert.Contains("[quit]", output.ToString());
        Assert.Equal("wait 1", Console.In.ReadLine());
    }

    [Fact]
    public void ARoundRunsFromReadyToGameOverAndSavesABeatenBest()
    {
        PlayerPrefs.SetInt("highscore", 50);
        // The ready panel still shows 1.9 s in and has given way to goMenu by 2.1 s.
        Run("click Play", "wait 1.9");
        Assert.True(Shown("readyMenu"));
        Assert.False(Shown("goMenu"));
        Run("wait 0.2");
        Assert.False(Shown("readyMenu"));
        Assert.True(Shown("goMenu"));
        var first = Targets.Single();
        Aim(first.transform.position);
        // One aimed tap on the right half hits the first target, so the round ends on a score of
        // 100, which beats the saved 50.
        Run("tap 1500 540", "wait 37");
        // At the end a target comes every 0.5 s and each lasts 3.5 s.
        Assert.True(Targets.Length >= 5);
        Assert.All(Targets.Select(t => t.transform.position), p =>
            Assert.True(p.x >= -8 && p.x <= 8 && p.y >= 0.5f && p.y <= 4.5f && p.z >= 12 && p.z <= 20));
        Assert.False(Shown("gameOverMenu"));
        Run("wait 5");
        Assert.True(Shown("gameOverMenu"));
        Assert.False(Shown("goMenu"));
        Assert.Equal("0.0", Text("time"));
        Assert.Equal("100", Text("final score"));
        Assert.Equal(100, PlayerPrefs.GetInt("highscore", 0));
    }

    [Fact]
    public void ADragOnTheLeftHalfTurnsTheCamera()
    {
        Run("click Play", "drag 100 540 820 270");
        // A 720 pixel drag right gives 720 × 270 / 1920 = 101.25 degrees of yaw, and 270 pixels up
        // gives 270 × 135 / 1080 = 33.75 of pitch.
        Assert.Equal(101.25f, Camera.eulerAngles.y, 2);
        Assert.Equal(33.75f, Camera.eulerAngles.x, 2);
        // Starting at x = 1000, on the right half of the 1920 wide screen, this drag leaves the
        // camera as it was.
        Run("drag 1000 540 1800 540");
        Assert.Equal(101.25f, Camera.eulerAngles.y, 2);
    }

    [Fact]
    public void ATapOnTheRightHalfShootsAlongTheCameraCentre()
    {
        Run("click Play", "wait 2.1");
        var target = Targets.Single();
        Assert.Equal("score", Type(target));
        Aim(target.transform.position);
        Run("tap 1500 540");
        Assert.Equal(1, Count("[sound] audioManager"));
        Assert.Equal(1, Count("[animation] Target(Clone): Die"));
        Assert.Equal(1, Count("[animation] hand1: Disparo"));
        Assert.Equal("100", Text("score"));
        // This shot, after the interval, takes the score from 100 to 90.
        Run("wait 1.1", "tap 1500 540");
        Assert.Equal(2, Count("[sound] audioManager"));
        Assert.Equal("90", Text("score"));
    }

    [Fact]
    public void EachTargetGetsARandomTypeAndItsReward()
    {
        Run("click Play", "wait 2.1");
        // Placed 100 high along a row, far from the line of fire; one frame gives every clone its
        // type, and the ranges allow for draws around 85, 10 and 5 in every hundred.
        var types = Enumerable.Range(0, 1000).Select(i => NewTarget(new Vector3(i, 100, 0))).ToList();
        Engine.Frame();
        var counts = types.GroupBy(Type).ToDictionary(g => g.Key, g => g.Count());
        Assert.Equal(new[] { "hand", "score", "time" }, counts.Keys.OrderBy(k => k));
        Assert.InRange(counts["score"], 800, 900);
        Assert.InRange(counts["time"], 70, 130);
        Assert.InRange(counts["hand"], 30, 70);

        Spawn("time");
        float before = float.Parse(Text("time"));
        Run("tap 1500 540");
        Assert.Equal(before + 2, float.Parse(Text("time")), 1);
    }

    [Fact]
    public void AHandTargetShowsTheNextHandAndDoublesTheFireRate()
    {
        Run("click Play", "wait 2.1");
        Spawn("hand");
        Run("tap 1500 540");
        Assert.Equal(1, Count("[animation] hand2: Entrada"));
        Assert.Equal(2, HandsShown);
        Assert.Equal(2, Gun.fireRate);
        // A second hit in its last second gives no second hand.
        Run("wait 0.6", "tap 1500 540");
        Assert.Equal(2, Count("[sound] audioManager"));
        Assert.Equal(2, HandsShown);
        Run("wait 1.1", "tap 1500 540");
        Assert.Equal(1, Count("[animation] hand2: Disparo"));
    }

    [Fact]
    public void TryAgainStartsANewRoundWithEverythingReset()
    {
        Run("click Play", "wait 2.1");
        Spawn("hand");
        Run("tap 1500 540", "wait 1.1");
        Spawn("score");
        // Both earlier hits change the round and the drag turns the camera, so the reset below has
        // each to undo.
        Run("tap 1500 540", "drag 480 540 700 400", "wait 45");
        Assert.Equal("100", Text("final score"));
        Run("click TryAgain");
        Assert.True(Shown("readyMenu"));
        Assert.False(Shown("goMenu"));
        Assert.False(Shown("gameOverMenu"));
        Assert.Equal(1, Count("[banner] hidden"));
        Assert.Equal("40.0", Text("time"));
        Assert.Equal(1, HandsShown);
        Assert.Equal(1, Gun.fireRate);
        Assert.Equal(new[] { 0f, 0f }, new[] { Camera.eulerAngles.x, Camera.eulerAngles.y });
        Run("wait 2.1");
        Assert.Equal("0", Text("score"));
        // The first drag turns from straight ahead.
        Run("drag 480 540 552 540");
        // 72 pixels give 72 × 270 / 1920 = 10.125 degrees, measured from 0 and not from the angle
        // of the earlier round.
        Assert.Equal(10.125f, Camera.eulerAngles.y, 2);
        Assert.Equal(0f, Camera.eulerAngles.x, 2);
    }

    [Fact]
    public void MainMenuHidesTheBannerAndShowsTheBestScore()
    {
        PlayerPrefs.SetInt("highscore", 1000);
        // 45.6 s after Play the MainMenu button is shown; with no shot the round scores 0, so the
        // saved 1000 stays the best.
        Run("click Play", "wait 45.6", "click MainMenu");
        Assert.Equal(1, Count("[banner] hidden"));
        Assert.Equal("MenuScene", SceneManager.activeScene);
        Assert.Equal("1000", Text("best score"));
    }

    [Fact]
    public void TheBannerIsSetUpWithTheGameAndShownOnceAtGameOver()
    {
        Run("click Play");
        Assert.Equal(1, Count("[banner] set up"));
        Run("wait 41.9");
        Assert.Equal(0, Count("[banner] shown"));
        Run("wait 1");
        Assert.Equal(1, Count("[banner] loaded"));
        Assert.Equal(1, Count("[banner] shown"));
    }

    [Fact]
    public void ASecondShotWaitsForTheFireInterval()
    {
        Run("click Play", "wait 2.1", "tap 1500 540", "wait 0.9", "tap 1500 540");
        Assert.Equal(1, Count("[sound] audioManager"));
        Run("wait 0.1", "tap 1500 540");
        Assert.Equal(2, Count("[sound] audioManager"));
    }

    [Fact]
    public void AMissNeverTakesTheScoreBelowZero()
    {
        Run("click Play", "wait 2.1", "tap 1500 540");
        Assert.Equal(1, Count("[sound] audioManager"));
        Assert.Equal("0", Text("score"));
    }

    [Fact]
    public void HandsStopAtFourAndNoHandTargetComesAfter()
    {
        Run("click Play", "wait 2.1");
        for (int i = 0; i < 3; i++)
        {
            Spawn("hand");
            Run("tap 1500 540", "wait 1.1");
        }
        Assert.Equal(4, HandsShown);
        Assert.Equal(8, Gun.fireRate);
        var targets = Enumerable.Range(0, 300).Select(i => NewTarget(new Vector3(i, 100, 0))).ToList();
        Engine.Frame();
        Assert.DoesNotContain("hand", targets.Select(Type));
    }

    [Fact]
    public void AnUnshotTargetDiesAfter2_5SecondsAndIsGoneASecondLater()
    {
        // Times after Play: the target exists at 2.05 s, has not died by 4.45 s, has by 4.65 s, is
        // still in the scene at 5.45 s and gone by 5.75 s.
        Run("click Play", "wait 2.05");
        var target = Targets.Single();
        Run("wait 2.4");
        Assert.Equal(0, Count("Target(Clone): Die"));
        Run("wait 0.2");
        Assert.Equal(1, Count("Target(Clone): Die"));
        Run("wait 0.8");
        Assert.Contains(target, Engine.scene);
        Run("wait 0.3");
        Assert.DoesNotContain(target, Engine.scene);
    }

    [Fact]
    public void TheGameOverButtonsShowOnly3_5SecondsAfterTimeIsUp()
    {
        // Time is up by 42.1 s; the buttons, children of gameOverMenu, stay hidden at 45.4 s and
        // show by 45.7 s.
        Run("click Play", "wait 42.1");
        Assert.True(Shown("gameOverMenu"));
        Run("wait 3.3");
        Assert.False(Shown("TryAgain"));
        Assert.False(Shown("MainMenu"));
        Run("wait 0.3");
        Assert.True(Shown("TryAgain"));
        Assert.True(Shown("MainMenu"));
    }
}

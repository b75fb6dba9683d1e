/*
 * Drives the start's scenes through Program.Play, one line of input at a time, and checks the
 * outcome through Program.Screen, object positions and sprite names. Each test begins with load,
 * which sets the static health and coin totals, registers the scenes, queues one and plays two
 * steps; put then moves the player by hand, and watch records sprite changes step by step. The
 * engine's objects, time scale and quit flag are static, and saved progress lives in a file, so
 * the tests run one at a time and those that read progress delete it first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The stand-in engine's state is global, as the engine's is.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job of the game through the start's scenes and input, one test a job.
public class GameTests
{
    /// <summary>
    /// Looked up by tag at each use, since every scene load makes a new player.
    /// </summary>
    static GameObject player => GameObject.FindGameObjectWithTag("Player");
    static string screen => Program.Screen();
    static string scene => SceneManager.GetActiveScene().name;

    static Vector3 at(string name) => GameObject.Find(name).transform.position;

    /// <summary>
    /// y 1 is standing height: the ground's top is at 0.5 and the player's half height is 0.5. Only
    /// the position changes; the velocity is kept.
    /// </summary>
    static void put(float x, float y = 1) => player.transform.position = new Vector3(x, y, 0);

    // The totals are static and survive between tests, as between scenes: each test sets its own.
    static void load(string name, int health = 100, int coin = 0)
    {
        typeof(CharacterControl).GetField("health", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, health);
        typeof(CharacterControl).GetField("coin", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, coin);
        Program.Register();
        SceneManager.LoadScene(name);
        // Two steps: the load happens at the end of the first, and the second starts the new
        // scene's scripts.
        Program.Play("2");
    }

    // The sprites an object shows, step by step, each change once.
    static List<string> watch(string name, string keys, int steps)
    {
        // Each pass plays one step, since keys plus " 1" ends in a count of one; a name is added
        // only when it differs from the last, so idle0, idle0, idle1 gives idle0, idle1, though a
        // sprite shown again later is added again.
        var seen = new List<string>();
        for (int i = 0; i < steps; i++)
        {
            Program.Play(keys + " 1");
            var sprite = GameObject.Find(name).GetComponent<SpriteRenderer>().sprite.name;
            if (seen.LastOrDefault() != sprite)
                seen.Add(sprite);
        }
        return seen;
    }

    [Fact]
    public void MenuShowsReachedLevelsAndLoadsThem()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("whichLevel", 1);
        load("Menu Scene");
        var buttons = GameObject.Find("Levels").transform;
        Assert.False(buttons.GetChild(0).gameObject.activeSelf);
        Program.Play("click whichOne 2");
        Assert.True(buttons.GetChild(0).GetComponent<Button>().interactable);
        Assert.False(buttons.GetChild(1).GetComponent<Button>().interactable);
        Program.Play("click btnLevels 2");
        Assert.Equal("Menu Scene", scene);
        Program.Play("click btnLevels 1");
        Assert.Equal("Level 01", scene);
        load("Menu Scene");
        Program.Play("click whichOne 1");
        Assert.Equal("Level 01", scene);
        load("Finish Game Scene");
        Program.Play("click btnBackToMenu");
        Assert.Equal("Menu Scene", scene);
        Program.Play("click whichOne 3");
        Assert.True(Application.hasQuit);
        // Reset because the flag is static and would carry into the other tests.
        Application.hasQuit = false;
    }

    [Fact]
    public void ProgressKeepsTheHighestLevelUntilReset()
    {
        PlayerPrefs.DeleteAll();
        load("Level 02");
        load("Level 01");
        // Loading Level 02 and then Level 01 leaves 2 saved, so the lower level does not lower it.
        Assert.Equal(2, PlayerPrefs.GetInt("whichLevel"));
        load("Menu Scene");
        Program.Play("click btnReset");
        Assert.True(Application.hasQuit);
        Application.hasQuit = false;
        load("Menu Scene");
        Program.Play("click whichOne 2");
        Assert.False(GameObject.Find("Levels").transform.GetChild(0).GetComponent<Button>().interactable);
    }

    [Fact]
    public void HealthAndCoinsCarryIntoTheNextLevel()
    {
        // The totals start at 70 health and 4 coins; the coin at x 2 adds one, and the finish at
        // 36 carries both into Level 02.
        load("Level 01", 70, 4);
        Assert.Contains("Health: 70 | Coin: 4", screen);
        put(2);
        Program.Play("1");
        put(36);
        Program.Play("2");
        Assert.Contains("== Level 02\nHealth: 70 | Coin: 5", screen);
    }

    [Fact]
    public void RunMovesTenUnitsASecondTurningAndCyclingFrames()
    {
        load("Level 01");
        Assert.Equal(new[] { "idle0", "idle1", "idle2", "idle3", "idle0" }, watch("Player", "", 15).Take(5));
        Assert.Equal(new[] { "run0", "run1", "run2", "run3", "run4", "run5", "run0" }, watch("Player", "d", 7));
        // Counting the 7 steps above, D has been held 50 steps, 1 s of game time, so at 10 units a
        // second the player reaches x 10.
        Program.Play("d 43");
        Assert.Equal(10, at("Player").x, 1);
        Assert.Equal(1, player.transform.localScale.x);
        // 5 steps left take 0.1 s, 1 unit back to x 9, and the player faces the other way through
        // a localScale.x of -1.
        Program.Play("a 5");
        Assert.Equal(9, at("Player").x, 1);
        Assert.Equal(-1, player.transform.localScale.x);
    }

    [Fact]
    public void JumpLiftsOnlyAfterTouchingSomething()
    {
        load("Level 01");
        // In the load's second step gravity already moves the player 0.59 × 0.02 ≈ 0.012 into the
        // ground, which pushes it out and makes a contact, so W lifts it above y 2 within 10
        // steps.
        Program.Play("w 10");
        Assert.True(at("Player").y > 2);
        Assert.Equal("jump0", player.GetComponent<SpriteRenderer>().sprite.name);
        Program.Play("w 20");
        Assert.Equal("jump1", player.GetComponent<SpriteRenderer>().sprite.name);
        Program.Play("30");
        Assert.Equal(1, at("Player").y, 1);
        Program.Play("space 10");
        Assert.True(at("Player").y > 2);
    }

    [Fact]
    public void DashJumpsFiveUnitsWaitsAndIsLockedInCantDashZones()
    {
        load("Level 01");
        Program.Play("shift d");
        // One step of dash and run: 5 units of dash plus 10 × 0.02 = 0.2 of running.
        Assert.Equal(5.2, at("Player").x, 1);
        Program.Play("shift d");
        Assert.Equal(5.4, at("Player").x, 1);
        Program.Play("56");
        Program.Play("shift d");
        Assert.Equal(10.6, at("Player").x, 1);
        Program.Play("56");
        put(21);
        Program.Play("1");
        Program.Play("shift d");
        // Inside the No Dash Zone, which spans x 19 to 23, only the run's 0.2 counts.
        Assert.Equal(21.2, at("Player").x, 1);
        put(45);
        Program.Play("24");
        Program.Play("shift d");
        Assert.Equal(45.2, at("Player").x, 1);
        Program.Play("3");
        Program.Play("shift d");
        Assert.Equal(50.4, at("Player").x, 1);
    }

    [Fact]
    public void CameraFollowsEightPercentOfTheWayEachStep()
    {
        load("Level 01");
        put(45);
        Program.Play("1");
        // The camera starts at x 0 and covers 8 percent of the 45 gap, 3.6, while y stays 2; the
        // next step covers 8 percent of the 41.4 left.
        Assert.Equal(3.6, at("Main Camera").x, 2);
        Assert.Equal(2, at("Main Camera").y, 2);
        Program.Play("1");
        Assert.Equal(3.6 + .08 * (45 - 3.6), at("Main Camera").x, 2);
    }

    [Fact]
    public void CoinsCountUpAndLoopTheirFrames()
    {
        load("Level 01");
        Assert.Equal(new[] { "coin0", "coin1", "coin2", "coin0" }, watch("Coin", "", 12).Take(4));
        put(2);
        Program.Play("1");
        Assert.Contains("Coin: 1", screen);
        // The taken coin at x 2 is no longer found, so Find returns the next one, at x 6.
        Assert.Equal(6, at("Coin").x);
    }

    [Fact]
    public void ChestTakesThreeCoinsOnceForFullHealth()
    {
        load("Level 01", 40, 2);
        put(4);
        Program.Play("1");
        Assert.Contains("Need 3 Coins.", screen);
        put(-2);
        Program.Play("1");
        Assert.DoesNotContain("Need", screen);
        load("Level 01", 40, 7);
        put(4);
        Assert.Equal(new[] { "chest0", "chest1", "chest2" }, watch("Chest", "", 40));
        Assert.Contains("Health: 100 | Coin: 4", screen);
        put(-2);
        Program.Play("1");
        put(4);
        Program.Play("1");
        Assert.Contains("Coin: 4", screen);
        Program.Play("10");
        Assert.Null(GameObject.Find("Chest"));
    }

    [Fact]
    public void HazardsTakeHealthAndFlashThePlayerRed()
    {
        load("Level 01");
        put(9);
        Program.Play("1");
        Assert.Contains("Health: 85", screen);
        Assert.Equal(Color.red, player.GetComponent<SpriteRenderer>().color);
        Program.Play("11");
        Assert.Equal(Color.white, player.GetComponent<SpriteRenderer>().color);
        put(at("Saw").x);
        Program.Play("1");
        Assert.Contains("Health: 60", screen);
        load("Level 02");
        put(at("Enemy").x, at("Enemy").y);
        Program.Play("1");
        Assert.Contains("Health: 0", screen);
    }

    [Fact]
    public void DeathSlowsTimeFadesAndReloadsAtFullHealth()
    {
        load("Level 02", 100, 5);
        put(-7);
        Program.Play("2");
        // Falling into the water slows time to 0.4, so each step is 0.008 s of game time; it also
        // starts the fade and hides the HUD texts.
        Assert.Equal(0.4f, Time.timeScale);
        Assert.Contains("fade 0.03", screen);
        Assert.DoesNotContain("Health", screen);
        Program.Play("120");
        // 120 slow steps, 0.96 s of game time, keep the player at x -7 and bring the fade to full.
        Assert.Equal(-7, at("Player").x, 0);
        Assert.Contains("fade 1.00", screen);
        Program.Play("10");
        Assert.Contains("== Level 02\nHealth: 100 | Coin: 0", screen);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void BoxLiftsNineUnitsAndComesBack()
    {
        load("Level 01");
        var box = GameObject.Find("Box").transform;
        // At 25.9 the player is 1.1 from the box at 27: beyond the solid boxes' reach of 1 but
        // inside the trigger's 1.2.
        put(25.9f);
        Program.Play("47");
        Assert.InRange(box.position.y, 10, 10.3);
        put(24);
        Program.Play("20");
        Assert.InRange(box.position.y, 10, 10.3);
        Program.Play("10");
        Assert.Equal(1, box.position.y);
        put(25.9f);
        Program.Play("2");
        Assert.True(box.position.y > 1);
    }

    [Fact]
    public void PlatformVanishesHalfASecondAfterATouchForOneSecond()
    {
        load("Level 01");
        var platform = GameObject.Find("Platform");
        // 29.9 is 1.1 from the platform at 31, within reach of its trigger only; after 24 steps,
        // 0.48 s, it still shows, and after 27, 0.54 s, it is gone.
        put(29.9f);
        Program.Play("24");
        Assert.True(platform.GetComponent<SpriteRenderer>().enabled);
        Program.Play("3");
        Assert.False(platform.GetComponent<SpriteRenderer>().enabled);
        Assert.False(platform.GetComponent<BoxCollider2D>().enabled);
        Program.Play("52");
        Assert.True(platform.GetComponent<SpriteRenderer>().enabled);
        Assert.True(platform.GetComponent<BoxCollider2D>().enabled);
    }

    [Fact]
    public void FinishNeedsACoinAndTheLastOneEndsTheGame()
    {
        load("Level 01");
        put(36);
        Program.Play("1");
        Assert.Contains("Collect Coin, Please :)", screen);
        // At 34 the player is 2 from the finish, beyond the 1 that their widths allow, so the
        // touch ends, the warning goes with it, and the level stays.
        put(34);
        Program.Play("1");
        Assert.DoesNotContain("Collect", screen);
        Assert.Equal("Level 01", scene);
        load("Level 02");
        put(24);
        Program.Play("1");
        Assert.Equal("Finish Game Scene", scene);
    }

    [Fact]
    public void EnemyPatrolsAndFiresOnlyWhenItSeesThePlayer()
    {
        load("Level 02");
        float x = at("Enemy").x;
        Program.Play("100");
        Assert.Null(GameObject.Find("Bullet"));
        Assert.Equal("enemyBack", GameObject.Find("Enemy").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(12.4, x - 31 * .08, 1);
        put(14);
        Program.Play("1");
        x = at("Enemy").x;
        Program.Play("5");
        // Seeing the player at x 14, the enemy moves 0.8 in 5 steps, 8 units a second, and shows
        // its front.
        Assert.Equal(.8, System.Math.Abs(at("Enemy").x - x), 2);
        Assert.Equal("enemyFront", GameObject.Find("Enemy").GetComponent<SpriteRenderer>().sprite.name);
        var fired = new List<int>();
        var seen = new HashSet<GameObject>();
        for (int i = 0; i < 200; i++)
        {
            Program.Play("1");
            // seen.Add is true only the first time, so each shot is logged once, at the step where
            // it first shows active.
            fired.AddRange(GameObject.all.Where(g => g.name == "Bullet" && g.activeSelf && seen.Add(g)).Select(_ => i));
        }
        Assert.True(fired.Count >= 4);
        // At least four shots, each 10 to 51 steps, 0.2 to 1.02 s, after the one before.
        Assert.All(fired.Zip(fired.Skip(1), (a, b) => b - a), gap => Assert.InRange(gap, 10, 51));
        // Out of the ray's range it sees nothing and keeps its patrol.
        put(1100);
        x = at("Enemy").x;
        Program.Play("2");
        Assert.NotEqual(x, at("Enemy").x);
    }

    [Fact]
    public void BulletFliesOnceTowardThePlayerAndCostsThree()
    {
        load("Level 02");
        put(14);
        for (int i = 0; i < 60 && GameObject.Find("Bullet") == null; i++)
            Program.Play("1");
        var bullet = GameObject.Find("Bullet");
        Vector2 aim = (at("Player") - bullet.transform.position).normalized;
        Program.Play("1");
        var velocity = bullet.GetComponent<Rigidbody2D>().velocity;
        Assert.Equal(aim.x * 10, velocity.x, 0.5);
        Assert.Equal(aim.y * 10, velocity.y, 0.5);
        put(0);
        Program.Play("5");
        Assert.Equal(velocity, bullet.GetComponent<Rigidbody2D>().velocity);
        put(bullet.transform.position.x, bullet.transform.position.y);
        Program.Play("1");
        Assert.Contains("Health: 97", screen);
        Assert.DoesNotContain(bullet, GameObject.all);
        // A second enemy's bullets leave from it, level toward the player.
        Object.Instantiate(GameObject.Find("Enemy"), new Vector3(0, 1, 0), Quaternion.identity);
        put(14);
        Program.Play("50");
        Assert.True(GameObject.all.Any(g => g.name == "Bullet" && g.activeSelf && g.GetComponent<Rigidbody2D>().velocity.x > 9));
    }

    [Fact]
    public void SawPingPongsBetweenItsPointsSpinningBothWays()
    {
        load("Level 01");
        var saw = GameObject.Find("Saw").transform;
        var xs = new List<float>();
        var turns = new HashSet<float>();
        for (int i = 0; i < 80; i++)
        {
            float angle = saw.angle;
            Program.Play("1");
            xs.Add(saw.position.x);
            turns.Add(saw.angle - angle);
        }
        // The saw stays between its points at 13 and 17, moving 0.2 a step, 10 units a second, and
        // each step turns it 5 one way or the other.
        Assert.InRange(xs.Min(), 13, 13.5);
        Assert.InRange(xs.Max(), 16.5, 17);
        Assert.All(xs.Zip(xs.Skip(1), (a, b) => System.Math.Abs(b - a)), step => Assert.Equal(.2, step, 3));
        Assert.Equal(new HashSet<float> { 5, -5 }, turns);
    }

    [Fact]
    public void SnowballSpinsAndWaterLoops()
    {
        load("Level 02");
        var snowball = GameObject.Find("Snowball").transform;
        float angle = snowball.angle;
        Assert.Equal(new[] { "water0", "water1", "water2", "water0" }, watch("Water", "", 12).Take(4));
        // The 12 steps of watch turned the snowball 5 a step the negative way: 12 × 5 = 60.
        Assert.Equal(angle - 60, snowball.angle);
    }
}

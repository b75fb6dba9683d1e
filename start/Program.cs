// The start: the host's part, on the stand-in engine. It lays out the scenes in code (the editor's
// scene files are not written), feeds the keyboard from standard input and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Only these words press keys; any other word of a line, such as its step count, presses
    /// nothing, so "d 43" holds D for 43 steps.
    /// </summary>
    static readonly Dictionary<string, KeyCode> keys = new()
    {
        ["a"] = KeyCode.A, ["left"] = KeyCode.LeftArrow, ["d"] = KeyCode.D, ["right"] = KeyCode.RightArrow,
        ["w"] = KeyCode.W, ["space"] = KeyCode.Space, ["shift"] = KeyCode.LeftShift,
    };

    public static void Main()
    {
        // Register must come before the first LoadScene, which looks the scene's name up among the
        // registered scenes.
        Register();
        SceneManager.LoadScene("Menu Scene");
        // LoadScene only queues the load, which happens at the end of the first step; the second
        // step then gives the menu's scripts Start and a first Update before the screen is
        // printed.
        Play("2");
        Console.Write(Screen());
        string line;
        while (!Application.hasQuit && (line = Console.ReadLine()) != null)
        {
            Play(line);
            Console.Write(Screen());
        }
    }

    // The scenes in build order, as Menu and CharacterControl load them.
    public static void Register() =>
        SceneManager.scenes = new (string, Action)[] { ("Menu Scene", () => menu(2)), ("Level 01", level01), ("Level 02", level02), ("Finish Game Scene", () => menu(0)) };

    // One line of input: keys held and a count of steps, a bare count, or a button's click.
    public static void Play(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        bool clicked = words.FirstOrDefault() == "click";
        if (clicked)
            click(words);
        // A click takes two steps, so that a scene it loads has started.
        int steps = clicked ? 2 : words.Length > 0 && int.TryParse(words[^1], out int n) ? n : 1;
        // The keys stay held through every step of the line but count as pressed down only in the
        // first, since each step clears the down set; "shift d" plays one step, and "56" plays
        // fifty-six with nothing held.
        Input.Hold(words.Where(keys.ContainsKey).Select(w => keys[w]).ToArray());
        for (int i = 0; i < steps; i++)
            Engine.Step();
        Input.Hold();
    }

    // What a button's onClick calls on the scene's Menu; a level's button only while shown and interactable.
    static void click(string[] words)
    {
        // The Menu component is reached through the active object named Menu, and the method by
        // its public name on Menu; when either is absent the click does nothing, though the steps
        // still follow.
        var menu = GameObject.Find("Menu")?.GetComponent<Menu>();
        var method = typeof(Menu).GetMethod(words.Length > 1 ? words[1] : "");
        if (menu == null || method == null)
            return;
        // The words after the method name become its int arguments, so "click whichOne 2" calls
        // whichOne(2); Invoke needs their count to match the method's parameters.
        var args = words.Skip(2).Select(w => (object)int.Parse(w)).ToArray();
        // btnLevels counts levels from 1 and checks the button at child index level - 1 under
        // Levels; a level out of range, or a button hidden or not interactable, makes the click do
        // nothing, as a locked button on screen would.
        if (words[1] == "btnLevels")
        {
            var levels = GameObject.Find("Levels").transform;
            int level = (int)args[0];
            var button = level < 1 || level > levels.childCount ? null : levels.GetChild(level - 1);
            if (button == null || !button.gameObject.activeSelf || !button.GetComponent<Button>().interactable)
                return;
        }
        method.Invoke(menu, args);
    }

    /// <summary>
    /// Prints the scene's name, then the shown non-empty texts joined by " | ", then a fade line
    /// for each shown Image with some alpha, then a line for each shown object with a sprite or a
    /// button, all in creation order, so health reads before coins.
    /// </summary>
    public static string Screen()
    {
        var shown = GameObject.all.Where(g => g.activeInHierarchy).ToList();
        var screen = new StringBuilder($"== {SceneManager.GetActiveScene().name}\n");
        screen.AppendLine(string.Join(" | ", shown.Select(g => g.GetComponent<Text>()).Where(t => t != null && t.enabled && t.text != "").Select(t => t.text)));
        foreach (var fade in shown.Select(g => g.GetComponent<Image>()).Where(i => i != null && i.color.a > 0))
            screen.AppendLine($"fade {Math.Min(fade.color.a, 1):0.00}");
        foreach (var g in shown)
        {
            var renderer = g.GetComponent<SpriteRenderer>();
            var button = g.GetComponent<Button>();
            if (renderer == null && button == null)
                continue;
            var p = g.transform.position;
            // The angle is taken mod 360 with its sign kept: -60 stays -60 and 370 prints as 10.
            screen.Append($"{g.name} ({p.x:0.##}, {p.y:0.##}) {g.transform.angle % 360}°");
            if (renderer != null)
            {
                var c = renderer.color;
                screen.Append(" " + renderer.sprite?.name + (c == Color.white ? "" : $" colour {c.r} {c.g} {c.b}") + (renderer.enabled ? "" : " hidden"));
            }
            if (button != null)
                screen.Append(button.interactable ? " interactable" : " locked");
            screen.AppendLine();
        }
        return screen.ToString();
    }

    static GameObject add(string name, float x, float y, string tag = "Untagged", string sprite = null)
    {
        // The new object adds itself to GameObject.all, so objects are started, updated and
        // printed in the order they are added here.
        var g = new GameObject(name) { tag = tag };
        g.transform.position = new Vector3(x, y, 0);
        if (sprite != null)
            g.AddComponent<SpriteRenderer>().sprite = new Sprite { name = sprite };
        return g;
    }

    static void box(GameObject g, float width, float height, bool trigger = false)
    {
        var collider = g.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(width, height);
        collider.isTrigger = trigger;
    }

    static Sprite[] frames(string name, int count) => Enumerable.Range(0, count).Select(i => new Sprite { name = name + i }).ToArray();

    /// <summary>
    /// The points become children named after the object, such as Saw Point 1; as positions are
    /// world positions, they stay put while the object moves.
    /// </summary>
    static void waypoints(GameObject g, float y, params float[] xs)
    {
        for (int i = 0; i < xs.Length; i++)
            add(g.name + " Point " + (i + 1), xs[i], y).transform.SetParent(g.transform);
    }

    /// <summary>
    /// The buttons start locked, child i - 1 being Level i's; the finish scene passes 0 and gets an
    /// empty Levels, which a btnLevels click still finds.
    /// </summary>
    static void menu(int levelButtons)
    {
        var levels = add("Levels", 0, 0);
        for (int i = 1; i <= levelButtons; i++)
        {
            var button = add("Level " + i + " Button", 0, -i);
            button.AddComponent<Button>().interactable = false;
            button.transform.SetParent(levels.transform);
        }
        add("Menu", 0, 0).AddComponent<Menu>();
    }

    // What both levels have: the camera, the HUD, the player and the ground.
    static void level()
    {
        add("Main Camera", 0, 2, "MainCamera");
        var player = add("Player", 0, 1, "Player", "idle0");
        player.layer = 8;
        // Gravity then adds 9.81 × 3 × 0.02 ≈ 0.59 to the downward speed each step.
        player.AddComponent<Rigidbody2D>().gravityScale = 3;
        box(player, 1, 1);
        var control = player.AddComponent<CharacterControl>();
        control.idleAnim = frames("idle", 4);
        control.runAnim = frames("run", 6);
        control.jumpAnim = frames("jump", 2);
        control.txtHealth = add("Health Text", 0, 0).AddComponent<Text>();
        control.txtCoin = add("Coin Text", 0, 0).AddComponent<Text>();
        control.txtWarning = add("Warning Text", 0, 0).AddComponent<Text>();
        control.gameOverBG = add("Game Over BG", 0, 0).AddComponent<Image>();
        control.gameOverBG.color = new Color(0, 0, 0, 0);
        box(add("Ground", 50, 0, sprite: "ground"), 200, 1);
    }

    static void coin(float x)
    {
        var coin = add("Coin", x, 1, "Coin", "coin0");
        box(coin, .5f, .5f, true);
        coin.AddComponent<CoinAnimation>().sprites = frames("coin", 3);
    }

    // A solid box first, the one the scripts move or switch off, then a larger trigger.
    static void touchable(string name, float x, string tag)
    {
        var g = add(name, x, 1, tag, name.ToLower());
        box(g, 1, 1);
        // The trigger reaches 0.2 past the solid box on each side: a player pushed against the
        // side sits 1 from its centre, inside the 1.2 that half the trigger and half the player
        // add up to, so it overlaps the trigger.
        box(g, 1.4f, 1.4f, true);
    }

    static void level01()
    {
        level();
        coin(2);
        coin(6);
        coin(7);
        var chest = add("Chest", 4, 1, "Chest", "chest0");
        box(chest, 1, 1, true);
        var opening = chest.AddComponent<ChestAnimation>();
        opening.sprites = frames("chest", 3);
        // A disabled behaviour gets no Start or Update until something enables it, since the
        // engine calls only enabled ones.
        opening.enabled = false;
        box(add("Mace", 9, 1, "Mace", "mace"), 1, 1, true);
        var saw = add("Saw", 15, 1, "Saw", "saw");
        box(saw, 1, 1, true);
        saw.AddComponent<SawControl>().reverseRotateSpeed = -5;
        waypoints(saw, 1, 13, 17);
        box(add("No Dash Zone", 21, 1, "cantDash", "nodash"), 4, 4, true);
        touchable("Box", 27, "Box");
        touchable("Platform", 31, "disappear");
        box(add("Finish", 36, 1, "FinishLevel", "flag"), 1, 2, true);
    }

    static void level02()
    {
        level();
        coin(3);
        var wall = add("Wall", 8, 4, sprite: "wall");
        wall.layer = 9;
        box(wall, 1, 4);
        var bullet = add("Bullet", 0, 0, "Bullet", "bullet");
        // Layer 2 is outside the enemy's mask, so its ray passes through bullets.
        bullet.layer = 2;
        bullet.AddComponent<Rigidbody2D>().gravityScale = 0;
        box(bullet, .3f, .3f, true);
        bullet.AddComponent<BulletControl>();
        // The template stays inactive: it gets no messages, Find skips it, and the screen leaves
        // it out.
        bullet.SetActive(false);
        var enemy = add("Enemy", 15, 4.5f, "Enemy", "enemyBack");
        box(enemy, 1, 1, true);
        var control = enemy.AddComponent<EnemyControl>();
        control.layerMask.value = 1 << 8 | 1 << 9;  // the player's layer and the wall's
        control.front = new Sprite { name = "enemyFront" };
        control.back = new Sprite { name = "enemyBack" };
        control.bullet = bullet;
        waypoints(enemy, 4.5f, 12, 18);
        add("Snowball", -3, 4, sprite: "snowball").AddComponent<SnowballControl>();
        var water = add("Water", -7, .5f, "DeathZone", "water0");
        box(water, 3, 1, true);
        water.AddComponent<waterMovement>().waterAnim = frames("water", 3);
        box(add("Finish", 24, 1, "FinishGame", "flag"), 1, 2, true);
    }
}

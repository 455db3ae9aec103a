// The start: does Unity's part for the game's scripts (builds the scene they look up, runs the
// frames, feeds typed input and prints a text view), on the stand-in engine in stubs/.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Example
{
    /// <summary>
    /// Printed for any line that fits none of the four forms; the key names are the KeyCode
    /// members, matched without regard to case.
    /// </summary>
    const string Commands = "commands: move H V | key A|R|Tab|Escape | click NAME | wait S";

    /// <summary>Clears the scene and builds the game's scene on it.</summary>
    public static void BuildScene()
    {
        // Clear empties the object list and resets time, input and the quit flag, so BuildScene
        // can rebuild a fresh scene at any point, as one test does mid-run.
        Engine.Clear();
        // Prefabs stay out of Engine.objects: their scripts get no Awake or Start, and Find never
        // returns them. The scripts below hold them in fields, such as the screw given to each
        // spawn spot and each worm.
        GameObject screw = Make("Screw", 0, 0, prefab: true);
        screw.AddComponent<CollectScript>();
        // A trigger circle: any contact it takes part in is sent as OnTrigger messages rather than
        // OnCollision.
        Circle(screw, 0.5f, true);
        GameObject bullet = Make("Bullet", 0, 0, prefab: true);
        bullet.AddComponent<BulletScript>();
        GameObject waterImg = Make("waterImg", 0, 0, prefab: true);
        GameObject repairIcon = Make("RepairIcon", 0, 0, prefab: true);
        repairIcon.AddComponent<DieQuickScript>();

        GameObject storage = Robot("StorageRobot", repairIcon);
        storage.AddComponent<RobotMovingBehaviours>();
        GameObject ressources = Robot("RessourcesRobot", repairIcon);
        ressources.AddComponent<RessourcesPickScript>();
        GameObject gunner = Robot("GunnerRobot", repairIcon);
        gunner.AddComponent<RobotMovingBehaviours>();
        GameObject turret = Make("Turret", 0, 0, prefab: true);
        // As a child of the gunner prefab, the turret is copied along with each gunner by
        // Instantiate; sharing the gunner's root, its range circle never reports contacts with the
        // gunner's own body.
        turret.transform.SetParent(gunner.transform, false);
        // Instantiate copies public fields as they stand, so every cloned turret refers to this
        // same bullet prefab.
        turret.AddComponent<TurretScript>().bullet = bullet;
        Circle(turret, 2, true);

        GameObject master = Make("GameMaster", 0, 0);
        master.AddComponent<AudioSource>().loop = true;
        // GameMaster is no prefab, so any Awake of MasterScript runs inside AddComponent, before
        // the clips and robots below are set; its Start runs in the first Engine.Frame, after
        // them.
        MasterScript script = master.AddComponent<MasterScript>();
        script.Choral = new AudioClip("Choral", 4);
        script.Music = new AudioClip("Music", 30);
        script.StorageRobot = storage;
        script.RessourcesRobot = ressources;
        script.GunnerRobot = gunner;
        script.waterImg = waterImg;

        GameObject hero = Make("Hero", 0, 0, "Player");
        hero.AddComponent<HeroMovingBehaviours>().speed = 3;
        hero.AddComponent<Animator>();
        Circle(hero, 0.5f, false);
        Make("Main Camera", 0, 0, z: -10).AddComponent<FollowHero>();

        GameObject ui = Make("UI", 0, 0);
        // The panel and the Death text start active; Job01 expects Find to return neither after
        // the first frame.
        GameObject panel = Make("InfoCraft", 0, 0, parent: ui);
        Make("ScrewNumber", 0, 0, parent: panel).AddComponent<TextMeshProUGUI>();
        foreach (string name in new[] { "StorageConstructBtn", "RessourceConstructBtn", "GunnerConstructBtn" })
        {
            Make(name, 0, 0, parent: panel).AddComponent<Button>();
        }
        Make("Death", 0, 0, parent: ui).AddComponent<TextMeshProUGUI>().text = "You died. Press R to play again.";

        foreach (float x in new[] { 6f, -6f })
        {
            // Spots at (6, 6) and (-6, 6); Job04 expects five screws within 2 units of each on
            // both axes, ten in all.
            ScrewSpawnScript spawn = Make("SpawnSpot", x, 6, "SpawnSpot").AddComponent<ScrewSpawnScript>();
            spawn.screw = screw;
            spawn.numberOfScrew = 5;
            spawn.midLenght = 2;
        }
        Make("WaterSpot", 0, -8, "WaterSpot");
        // The first worm is in a gunner's range at the hero's start but does not see the hero yet.
        foreach (Vector2 at in new[] { new Vector2(3, 3), new Vector2(-8, -6) })
        {
            // The first worm at (3, 3) lies 4.24 from the origin: under the turret's 2 plus this
            // worm's trigger 2.5, which is 4.5, but over that trigger plus the hero's body 0.5,
            // which is 3.
            GameObject worm = Make("Worm", at.x, at.y, "Ennemi");
            worm.AddComponent<WormScript>().loot = screw;
            Circle(worm, 0.5f, false);
            // Engine pairs each collider separately, so one meeting can send both trigger and
            // collision messages to all the worm's scripts.
            Circle(worm, 2.5f, true);
        }
    }

    /// <summary>
    /// Shared by the three robot prefabs: repair icon, Animator and a solid body of radius 0.5;
    /// callers add the behaviour that differs.
    /// </summary>
    static GameObject Robot(string name, GameObject repairIcon)
    {
        GameObject robot = Make(name, 0, 0, prefab: true);
        robot.AddComponent<CollisionDamageScript>().icone = repairIcon;
        robot.AddComponent<Animator>();
        Circle(robot, 0.5f, false);
        return robot;
    }

    static GameObject Make(string name, float x, float y, string tag = "Untagged", bool prefab = false, float z = 0, GameObject parent = null)
    {
        GameObject o = new GameObject(name, prefab);
        o.tag = tag;
        // The parent is set before the position, so x, y and z are taken relative to it; a null
        // parent makes a root object, whose local position is its world position.
        o.transform.SetParent(parent?.transform, false);
        o.transform.localPosition = new Vector3(x, y, z);
        return o;
    }

    static void Circle(GameObject o, float radius, bool isTrigger)
    {
        CircleCollider2D c = o.AddComponent<CircleCollider2D>();
        c.radius = radius;
        c.isTrigger = isTrigger;
    }

    static void Main()
    {
        BuildScene();
        Engine.Frame();
        Console.WriteLine(View());
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int frames = 1;
            // Invariant culture makes 0.5 parse the same under any locale; the axes keep these
            // values for every later frame until the next move.
            if (w.Length == 3 && w[0] == "move" && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float h) && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float v))
            {
                Input.SetAxis("Horizontal", h);
                Input.SetAxis("Vertical", v);
            }
            else if (w.Length == 2 && w[0] == "key" && Enum.TryParse(w[1], true, out KeyCode key))
            {
                Input.PressKey(key);
            }
            else if (w.Length == 2 && w[0] == "click")
            {
                // Find sees only active objects, so a button on a hidden panel gives the message
                // below; a shown one has its listeners run at once, before this command's frame.
                Button button = GameObject.Find(w[1])?.GetComponent<Button>();
                Console.WriteLine(button == null ? "no button " + w[1] + " shows" : "clicked " + w[1]);
                button?.onClick.Invoke();
            }
            else if (w.Length == 2 && w[0] == "wait" && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float s))
            {
                // At 60 frames a second, wait 2 gives 120 frames, while wait 0.005 rounds to 0 and
                // only prints the view; a negative wait also runs none.
                frames = (int)Math.Round(s / Time.deltaTime);
            }
            else
            {
                Console.WriteLine(Commands);
                continue;
            }
            // A frame that requests quit ends the run early, and quit is printed instead of the
            // view.
            for (int i = 0; i < frames && !Application.quitRequested; i++)
            {
                Engine.Frame();
            }
            Console.WriteLine(Application.quitRequested ? "quit" : View());
        }
    }

    static string At(Vector3 p)
    {
        return string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00})", p.x, p.y);
    }

    static string View()
    {
        MasterScript master = GameObject.Find("GameMaster").GetComponent<MasterScript>();
        GameObject hero = GameObject.Find("Hero");
        AudioSource audio = master.GetComponent<AudioSource>();
        // Water icons are the clones of waterImg, which Instantiate names with (Clone); only
        // active ones are counted.
        string text = string.Format(CultureInfo.InvariantCulture, "t={0:0.00}s {1} | screws {2} | water {3}, icons {4}\n", Time.time, master.gamestates, master.screwsStock, master.waterStock, UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.gameObject.name == "waterImg(Clone)"));
        text += "hero " + At(hero.transform.position) + " facing " + hero.transform.rotation.eulerAngles.z.ToString("0", CultureInfo.InvariantCulture) + (hero.GetComponent<Animator>().GetBool("Moving") ? " moving" : " still");
        Vector3 camera = GameObject.Find("Main Camera").transform.position;
        text += " | camera " + At(camera) + " z " + camera.z + "\n";
        // A source here plays while its end time lies ahead; a looped Play never ends, shown as
        // (looped) when the clip playing is the source's own.
        text += "audio: " + (audio.isPlaying ? audio.playing.name + (audio.playing == audio.clip && audio.loop ? " (looped)" : "") : "silent") + "\n";
        GameObject panel = GameObject.Find("InfoCraft");
        if (panel != null)
        {
            text += "panel: ScrewNumber " + GameObject.Find("ScrewNumber").GetComponent<TextMeshProUGUI>().text + "; buttons StorageConstructBtn (10), RessourceConstructBtn (20), GunnerConstructBtn (25)\n";
        }
        GameObject death = GameObject.Find("Death");
        if (death != null)
        {
            text += "DEATH: " + death.GetComponent<TextMeshProUGUI>().text + "\n";
        }
        foreach (DieQuickScript icon in UnityEngine.Object.FindObjectsOfType<DieQuickScript>())
        {
            text += "repair icon at " + At(icon.transform.position) + ": press A\n";
        }
        text += "screws lying " + UnityEngine.Object.FindObjectsOfType<CollectScript>().Length + ", bullets " + UnityEngine.Object.FindObjectsOfType<BulletScript>().Length;
        foreach (CollisionDamageScript robot in UnityEngine.Object.FindObjectsOfType<CollisionDamageScript>())
        {
            text += "\n" + robot.gameObject.name + " " + At(robot.transform.position) + " life " + robot.life;
        }
        foreach (WormScript worm in UnityEngine.Object.FindObjectsOfType<WormScript>())
        {
            text += "\nworm " + At(worm.transform.position) + " life " + worm.life;
        }
        return text;
    }
}

/*
 * Runs the game's scripts end to end on the example's scene through the engine in UnityEngine.
 * xUnit builds a new instance for each test, so the constructor rebuilds the scene and runs one
 * frame; every test therefore starts after the Start pass, at t = 1/60 s. Tests drive the game
 * only as the host does: they set axes, press keys for one frame, invoke button listeners and step
 * frames. They then read state through Find, FindObjectsOfType and the master's public fields.
 * Engine, input and time are static, so the assembly attribute turns off parallel runs. Build and
 * TouchDamagedRobot chain these steps into setups shared by several tests.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job of ../shared/JOBS.md, then the rules they rest on, on the example's scene.</summary>
public class JobTests
{
    public JobTests()
    {
        Example.BuildScene();
        Engine.Frame();
    }

    /// <summary>
    /// Looked up on each use, since BuildScene can replace the scene mid-test.
    /// </summary>
    static MasterScript Master
    {
        get { return GameObject.Find("GameMaster").GetComponent<MasterScript>(); }
    }

    static GameObject Hero
    {
        get { return GameObject.Find("Hero"); }
    }

    /// <summary>
    /// Frames are seconds times 60, rounded: Run(1.6f) runs 96 frames and Run(59.9f) runs 3594.
    /// </summary>
    static void Run(float seconds)
    {
        for (int i = 0; i < System.Math.Round(seconds / Time.deltaTime); i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// The pressed key counts as down in exactly this one frame.
    /// </summary>
    static void Press(KeyCode key)
    {
        Input.PressKey(key);
        Engine.Frame();
    }

    /// <summary>
    /// The listeners run outside a frame, and the frame after lets their effects settle; the button
    /// must be showing, or Find returns null and this throws.
    /// </summary>
    static void Click(string button)
    {
        GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
        Engine.Frame();
    }

    static T[] All<T>()
    {
        return UnityEngine.Object.FindObjectsOfType<T>();
    }

    /// <summary>
    /// Tab opens the panel, which stays open; the new robot is the last CollisionDamageScript
    /// found, since clones join the object list at its end.
    /// </summary>
    static GameObject Build(string button)
    {
        Press(KeyCode.Tab);
        Click(button);
        return All<CollisionDamageScript>().Last().gameObject;
    }

    static int WaterIcons()
    {
        return All<Transform>().Count(t => t.gameObject.name == "waterImg(Clone)" && t.parent == GameObject.Find("UI").transform);
    }

    /// <summary>
    /// The raw z angle, so facing down-left reads -135, not 225.
    /// </summary>
    static float Facing(GameObject o)
    {
        return o.transform.rotation.eulerAngles.z;
    }

    [Fact]
    public void Job01_StartsARun()
    {
        AudioSource audio = Master.GetComponent<AudioSource>();
        Assert.Equal((100, 6, Gamestates.Play), (Master.screwsStock, Master.waterStock, Master.gamestates));
        Assert.Null(GameObject.Find("InfoCraft"));
        Assert.Null(GameObject.Find("Death"));
        Assert.Equal(6, WaterIcons());
        Assert.Equal("Choral", audio.playing.name);
        // Choral lasts 4 s; Music is 30 s long, so after 40 more seconds it still plays only
        // because the source loops.
        Run(4);
        Assert.Equal("Music", audio.playing.name);
        Run(40);
        Assert.True(audio.isPlaying && audio.loop);
        Assert.Equal("Music", audio.playing.name);
    }

    [Fact]
    public void Job02_MovesTheHeroOnlyInPlay()
    {
        Input.SetAxis("Horizontal", -1);
        Run(1);
        // Speed 3 at axis -1 for 1 s gives x -3, facing 180 degrees.
        Assert.Equal(-3, Hero.transform.position.x, 2);
        Assert.Equal(180, Facing(Hero), 1);
        Assert.True(Hero.GetComponent<Animator>().GetBool("Moving"));
        Input.SetAxis("Vertical", -1);
        Vector3 from = Hero.transform.position;
        Run(1);
        // Both axes at -1 still cover 3 units in a second, so the step is expected at unit length,
        // facing Atan2(-1, -1), which is -135 degrees.
        Assert.Equal(3, Vector2.Distance(from, Hero.transform.position), 2);
        Assert.Equal(-135, Facing(Hero), 1);
        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Vertical", 0);
        Engine.Frame();
        Assert.False(Hero.GetComponent<Animator>().GetBool("Moving"));
        // Death is set directly, with no death screen; the axis is then held at 1 and the hero
        // must not move.
        Master.gamestates = Gamestates.Death;
        Input.SetAxis("Horizontal", 1);
        from = Hero.transform.position;
        Run(1);
        Assert.Equal(from, Hero.transform.position);
    }

    [Fact]
    public void Job03_CameraFollowsTheHero()
    {
        Input.SetAxis("Vertical", -1);
        Run(0.5f);
        Vector3 hero = Hero.transform.position;
        Assert.Equal(new Vector3(hero.x, hero.y, -10), GameObject.Find("Main Camera").transform.position);
        Assert.NotEqual(0, hero.y);
    }

    [Fact]
    public void Job04_ScattersScrewsAroundEachSpawnSpot()
    {
        foreach (GameObject spot in GameObject.FindGameObjectsWithTag("SpawnSpot"))
        {
            Vector3 at = spot.transform.position;
            Assert.Equal(5, All<CollectScript>().Count(s => System.Math.Abs(s.transform.position.x - at.x) <= 2 && System.Math.Abs(s.transform.position.y - at.y) <= 2));
        }
        Assert.Equal(10, All<CollectScript>().Length);
    }

    [Fact]
    public void Job05_CollectsAScrew()
    {
        CollectScript screw = All<CollectScript>()[0];
        // At 0.9 from the hero at the origin, the screw is inside its trigger 0.5 plus the hero's
        // body 0.5.
        screw.transform.position = new Vector3(0.9f, 0, 0);
        Run(0.5f);
        Assert.Equal(101, Master.screwsStock);
        Assert.True(screw == null);
        Assert.Equal(9, All<CollectScript>().Length);
    }

    [Fact]
    public void Job06_TabShowsTheCraftPanelWithTheScrewStock()
    {
        Press(KeyCode.Tab);
        Assert.Equal("100", GameObject.Find("ScrewNumber").GetComponent<TextMeshProUGUI>().text);
        Press(KeyCode.Tab);
        Assert.Null(GameObject.Find("InfoCraft"));
    }

    [Fact]
    public void Job07_BuildsRobotsForTheirCost()
    {
        // The hero first walks to (-3, 0), so each robot must appear where the hero stands, not at
        // the origin; costs of 10, 20 and 25 take 100 to 90, 70 and 45.
        Input.SetAxis("Horizontal", -1);
        Run(1);
        Input.SetAxis("Horizontal", 0);
        Press(KeyCode.Tab);
        foreach ((string button, string robot, int stock) in new[] { ("StorageConstructBtn", "StorageRobot(Clone)", 90), ("RessourceConstructBtn", "RessourcesRobot(Clone)", 70), ("GunnerConstructBtn", "GunnerRobot(Clone)", 45) })
        {
            Click(button);
            Assert.Equal(stock, Master.screwsStock);
            Assert.True(Vector2.Distance(GameObject.Find(robot).transform.position, Hero.transform.position) < 0.1f);
        }
    }

    [Fact]
    public void Job08_RobotsFollowTheHero()
    {
        GameObject robot = Build("StorageConstructBtn");
        Input.SetAxis("Horizontal", -1);
        Run(1);
        Input.SetAxis("Horizontal", 0);
        // Half a second after the hero stops, the robot must still be walking left; five seconds
        // on, it must have stopped 1.5 from the hero, to one decimal.
        Run(0.5f);
        Assert.True(robot.GetComponent<Animator>().GetBool("Moving"));
        Assert.Equal(180, Facing(robot), 1);
        Run(5);
        Assert.False(robot.GetComponent<Animator>().GetBool("Moving"));
        Assert.Equal(1.5, Vector2.Distance(robot.transform.position, Hero.transform.position), 1);
    }

    [Fact]
    public void Job09_WaterRunsOutOnceAMinute()
    {
        // The constructor's frame leaves t at 1/60 s, so 3594 frames end near 59.92 s with water
        // still 6, and 12 more pass 60 s.
        Run(59.9f);
        Assert.Equal(6, Master.waterStock);
        Run(0.2f);
        Assert.Equal(5, Master.waterStock);
        Assert.Equal(5, WaterIcons());
        Master.waterStock = 0;
        Engine.Frame();
        Assert.Equal(0, WaterIcons());
        // With no water, the state must still be Play near t 119.6 s and Death by t 120.1 s.
        Run(59.5f);
        Assert.Equal(Gamestates.Play, Master.gamestates);
        Run(0.5f);
        Assert.Equal(Gamestates.Death, Master.gamestates);
        Assert.NotNull(GameObject.Find("Death"));
    }

    [Fact]
    public void Job10_WaterRobotBringsWaterAndWaitsAtTheHeroEachTrip()
    {
        GameObject robot = Build("RessourceConstructBtn");
        Animator animator = robot.GetComponent<Animator>();
        GameObject spot = GameObject.Find("WaterSpot");
        float stillSince = 0;
        float nearestSpot = float.MaxValue;
        int water = Master.waterStock;
        int trips = 0;
        while (trips < 2 && Time.time < 200)
        {
            // Reading Moving before and after the frame marks the frame in which the robot stops.
            bool moving = animator.GetBool("Moving");
            Engine.Frame();
            if (moving && !animator.GetBool("Moving"))
            {
                stillSince = Time.time;
            }
            nearestSpot = System.Math.Min(nearestSpot, Vector2.Distance(robot.transform.position, spot.transform.position));
            // A rise in water ends a trip: the robot must have passed within 1.5 of the spot, be
            // within 1.5 of the hero, and have stood still 20 s, to the whole second.
            if (Master.waterStock > water)
            {
                trips++;
                Assert.True(nearestSpot < 1.5f);
                Assert.True(Vector2.Distance(robot.transform.position, Hero.transform.position) < 1.5f);
                Assert.Equal(20, Time.time - stillSince, 0);
                nearestSpot = float.MaxValue;
            }
            water = Master.waterStock;
        }
        Assert.Equal(2, trips);
    }

    [Fact]
    public void Job11_WormChasesTheHeroInItsTriggerAndKillsOnTouch()
    {
        GameObject worm = GameObject.FindGameObjectsWithTag("Ennemi")[0];
        // The hero at (3, 0.6) is 2.4 from the worm: within its trigger 2.5 plus the hero's body
        // 0.5, but not body to body.
        Hero.transform.position = new Vector3(3, 0.6f, 0);
        Run(1);
        Assert.True(worm.transform.position.y < 2.6f);
        Hero.transform.position = new Vector3(-3, 0, 0);
        // Once the hero is out of range, one frame sends the exit; after it the worm must stay
        // where it is.
        Engine.Frame();
        Vector3 stopped = worm.transform.position;
        Run(1);
        Assert.Equal(stopped, worm.transform.position);
        Assert.Equal(Gamestates.Play, Master.gamestates);
        Hero.transform.position = stopped;
        // Placed on the worm, the hero's body overlaps the worm's, and death comes in that frame.
        Engine.Frame();
        Assert.Equal(Gamestates.Death, Master.gamestates);
    }

    [Fact]
    public void Job12_GunnerShootsTheWormUntilItDropsScrews()
    {
        WormScript worm = GameObject.FindGameObjectsWithTag("Ennemi")[0].GetComponent<WormScript>();
        int life = worm.life;
        Build("GunnerConstructBtn");
        GameObject turret = All<TurretScript>().Single().gameObject;
        Run(1.6f);
        // After 1.6 s the turret must face the worm at (3, 3), Atan2(3, 3) being 45 degrees, with
        // two bullets aimed at it.
        Assert.Equal(45, Facing(turret), 1);
        Assert.Equal(2, All<BulletScript>().Length);
        Assert.All(All<BulletScript>(), b => Assert.Same(worm.gameObject, b.target));
        Run(3);
        Assert.Equal(life - 1, worm.life);
        int screws = All<CollectScript>().Length;
        for (int i = 0; i < 30 * 60 && worm != null; i++)
        {
            Engine.Frame();
        }
        Assert.True(worm == null);
        Assert.InRange(All<CollectScript>().Length - screws, 1, 5);
        Engine.Frame();
        Assert.Empty(All<BulletScript>());
    }

    static CollisionDamageScript TouchDamagedRobot()
    {
        CollisionDamageScript robot = Build("StorageConstructBtn").GetComponent<CollisionDamageScript>();
        GameObject worm = GameObject.FindGameObjectsWithTag("Ennemi")[0];
        // The hero stands clear at (-5, 0) while the worm touches the robot at the origin and then
        // leaves; 10 of the robot's 100 life must be lost.
        Hero.transform.position = new Vector3(-5, 0, 0);
        worm.transform.position = robot.transform.position;
        Engine.Frame();
        worm.transform.position = new Vector3(3, 3, 0);
        Engine.Frame();
        Assert.Equal(90, robot.life);
        // The hero touching the damaged robot must bring up one repair icon.
        Hero.transform.position = robot.transform.position;
        Engine.Frame();
        Assert.Single(All<DieQuickScript>());
        return robot;
    }

    [Fact]
    public void Job13_WormsDamageRobotsAndTheHeroRepairsThem()
    {
        CollisionDamageScript robot = TouchDamagedRobot();
        Press(KeyCode.A);
        // The repair restores 100 life and costs 9 of the 90 screws left after building.
        Assert.Equal((100, 81), (robot.life, Master.screwsStock));
        Assert.Empty(All<DieQuickScript>());
    }

    [Fact]
    public void Job14_DeathStopsTheHeroAndResetStartsAgain()
    {
        Build("GunnerConstructBtn");
        Input.SetAxis("Horizontal", -1);
        Run(1);
        GameObject.FindGameObjectsWithTag("Ennemi")[0].transform.position = Hero.transform.position;
        Run(0.5f);
        Assert.Equal(Gamestates.Death, Master.gamestates);
        Assert.NotNull(GameObject.Find("Death"));
        Vector3 dead = Hero.transform.position;
        Run(0.5f);
        Assert.Equal(dead, Hero.transform.position);
        Input.SetAxis("Horizontal", 0);
        Press(KeyCode.R);
        Engine.Frame();
        Assert.Equal((100, 6, Gamestates.Play), (Master.screwsStock, Master.waterStock, Master.gamestates));
        Assert.Equal(Vector3.zero, Hero.transform.position);
        Assert.Null(GameObject.Find("InfoCraft"));
        Assert.Null(GameObject.Find("Death"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Ennemi"));
        Assert.Empty(All<CollisionDamageScript>());
        Assert.Equal(20, All<CollectScript>().Length);
    }

    [Fact]
    public void Job15_EscapeQuits()
    {
        Assert.False(Application.quitRequested);
        Press(KeyCode.Escape);
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void BuildWithTooFewScrewsChangesNothing()
    {
        Press(KeyCode.Tab);
        foreach ((string button, int cost) in new[] { ("StorageConstructBtn", 10), ("RessourceConstructBtn", 20), ("GunnerConstructBtn", 25) })
        {
            Master.screwsStock = cost - 1;
            Click(button);
            Assert.Equal(cost - 1, Master.screwsStock);
            Assert.Empty(All<CollisionDamageScript>());
        }
    }

    [Fact]
    public void RepairNeedsMoreScrewsThanItsCostAndLapsesAfterThreeSeconds()
    {
        CollisionDamageScript robot = TouchDamagedRobot();
        // With exactly the 9 the repair costs, A changes nothing.
        Master.screwsStock = 9;
        Press(KeyCode.A);
        Assert.Equal((90, 9), (robot.life, Master.screwsStock));
        Hero.transform.position = new Vector3(-5, 0, 0);
        Engine.Frame();
        Hero.transform.position = robot.transform.position;
        Engine.Frame();
        // Leaving and touching again adds a second icon; 3 s later both must be gone, and the
        // robot can no longer be repaired, even with 100 screws.
        Assert.Equal(2, All<DieQuickScript>().Length);
        Run(3);
        Assert.Empty(All<DieQuickScript>());
        Assert.False(robot.canRepaire);
        Master.screwsStock = 100;
        Press(KeyCode.A);
        Assert.Equal((90, 100), (robot.life, Master.screwsStock));
    }

    [Fact]
    public void TurretTakesTheNearestWormInRangeAndNoneUnderHalfLife()
    {
        GameObject[] worms = GameObject.FindGameObjectsWithTag("Ennemi");
        // At (-2.5, -2.5) this worm is 3.54 from the origin, nearer than the other at 4.24, so the
        // turret must take it.
        worms[1].transform.position = new Vector3(-2.5f, -2.5f, 0);
        Build("GunnerConstructBtn");
        Engine.Frame();
        GameObject turret = All<TurretScript>().Single().gameObject;
        Assert.Equal(-135, Facing(turret), 1);
        Assert.Same(worms[1], All<BulletScript>().Single().target);
        // Its target leaves alive and the range empties: the next worm in range is taken.
        worms[1].transform.position = new Vector3(-20, -20, 0);
        worms[0].transform.position = new Vector3(20, -20, 0);
        Engine.Frame();
        worms[0].transform.position = new Vector3(3, 3, 0);
        Engine.Frame();
        Assert.Equal(45, Facing(turret), 1);
        Assert.Contains(All<BulletScript>(), b => b.target == worms[0]);
        // A worm killed in range doesn't keep the next one out.
        worms[0].GetComponent<WormScript>().life = 0;
        Engine.Frame();
        worms[1].transform.position = new Vector3(-2.5f, -2.5f, 0);
        Engine.Frame();
        Assert.Equal(-135, Facing(turret), 1);

        Example.BuildScene();
        Engine.Frame();
        worms = GameObject.FindGameObjectsWithTag("Ennemi");
        // The rebuilt scene's first worm is moved out of range before the gunner is built and
        // brought back once the gunner's life is 49; the turret must then fire nothing for 3 s.
        worms[0].transform.position = new Vector3(20, 20, 0);
        CollisionDamageScript gunner = Build("GunnerConstructBtn").GetComponent<CollisionDamageScript>();
        gunner.life = 49;
        worms[0].transform.position = new Vector3(3, 3, 0);
        Run(3);
        Assert.Empty(All<BulletScript>());
    }
}

/*
 * Central state held on the object named "GameMaster". It keeps the screw and water stocks that
 * other scripts read and change, plus the Play/Death state. While playing, one water is used every
 * 60 seconds, and running out switches to Death. The water icons are rebuilt whenever their count
 * differs from the stock. Craft buttons spend screws to spawn robots at the hero. In Death, R
 * resets the stocks, enemies, robots and screw spawns.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MasterScript : MonoBehaviour
{
    /// <summary>
    /// One icon per unit of water, kept so WaterUi can destroy them before rebuilding.
    /// </summary>
    List<GameObject> allWaterUi = new List<GameObject>();
    /// <summary>
    /// Robots built with the craft buttons, tracked so ResetGame can destroy them; enemies are
    /// found by tag instead.
    /// </summary>
    List<GameObject> allRobots = new List<GameObject>();

    GameObject craftPanel;
    GameObject deathMessage;
    GameObject ui;
    GameObject hero;
    public int screwsStock;
    public int waterStock;
    public float timer;
    public GameObject StorageRobot;
    public GameObject RessourcesRobot;
    public GameObject GunnerRobot;
    public GameObject waterImg;

    public Gamestates gamestates;

    public AudioClip Music;
    public AudioClip Choral;
    AudioSource audioSource;
    // Start is called before the first frame update
    void Start()
    {
        screwsStock = 100;
        waterStock = 6;
        timer = 0;
        hero = GameObject.Find("Hero");
        ui = GameObject.Find("UI");
        craftPanel = GameObject.Find("InfoCraft");
        deathMessage = GameObject.Find("Death");
        audioSource = GetComponent<AudioSource>();
        // Runs before the panels are hidden, because GameObject.Find returns only active objects.
        SetListenersOnButtons();
        // Death and InfoCraft were looked up above while still active. Once hidden, Find can no
        // longer reach them, so the stored references are used to show them again.
        deathMessage.SetActive(false);
        craftPanel.SetActive(false);
        gamestates = Gamestates.Play;
        if(Choral != null)
        {
            audioSource.PlayOneShot(Choral);
        }

    }

    private void Awake()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
        if (gamestates == Gamestates.Play)
        {
            // Whenever the source stops, Music is started again, so it repeats without setting
            // loop.
            if (!audioSource.isPlaying && Music != null)
            {
                audioSource.clip = Music;
                audioSource.Play();
            }
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                craftPanel.SetActive(!craftPanel.activeSelf);
            }

            OnPanelActivation();
            WaterGestion();
            // Rebuild only on change, since WaterUi destroys and re-creates every icon.
            if (allWaterUi.Count != waterStock)
            {
                WaterUi();
            }
            
        }
        else if (gamestates == Gamestates.Death)
        {
            if (!deathMessage.activeSelf)
            {
                deathMessage.SetActive(true);
            }

            if (Input.GetKeyDown(KeyCode.R))
            {
                ResetGame();
            }
        }

    }

    private void OnPanelActivation()
    {
        if (craftPanel.activeSelf)
        {
            GameObject.Find("ScrewNumber").GetComponent<TextMeshProUGUI>().text = screwsStock.ToString();
        }
    }

    private void ResetGame()
    {
        screwsStock = 100;
        waterStock = 6;
        timer = 0;

        foreach (GameObject o in GameObject.FindGameObjectsWithTag("Ennemi"))
        {
            Destroy(o.transform.gameObject);
        }
        
        foreach (GameObject o in allRobots)
        {
            Destroy(o.transform.gameObject);
        }
        allRobots.Clear();
        foreach (GameObject o in GameObject.FindGameObjectsWithTag("SpawnSpot"))
        {
            o.GetComponent<ScrewSpawnScript>().Respawn();
            
        }

        this.hero.transform.position = Vector3.zero;
        craftPanel.SetActive(false);
        deathMessage.SetActive(false);
        gamestates = Gamestates.Play;



    }

    private void WaterUi()
    {
        allWaterUi.ForEach(o =>
        {
            Destroy(o.transform.gameObject);
        });
        allWaterUi.Clear();
        for (int i = 0; i < waterStock; i++)
        {
            // Icons step left by 50 units: with 3 water they sit at x = -60, -110 and -160, all at
            // y = -60. SetParent with false keeps these as local coordinates under UI.
            GameObject o = Instantiate(waterImg, new Vector3(-60 - 50 * i, -60, 1), Quaternion.identity);
            o.transform.SetParent(ui.transform, false);
            allWaterUi.Add(o);
        }
    }

    private void WaterGestion()
    {
        timer += Time.deltaTime;

        // Each full minute spends one water, and with 0 water the next full minute ends the game.
        // Starting from 6, the stock reaches 0 after six minutes and Death comes at the seventh.
        if(timer >= 60)
        {
            if(waterStock == 0)
            {
                gamestates = Gamestates.Death;
            }
            else
            {
                waterStock--;
            }
            
            timer = 0;

        }

    }

    private void SetListenersOnButtons()
    {
        GameObject.Find("StorageConstructBtn").GetComponent<Button>().onClick.AddListener(OnClickConstructStorage);
        GameObject.Find("RessourceConstructBtn").GetComponent<Button>().onClick.AddListener(OnClickConstructRessources);
        GameObject.Find("GunnerConstructBtn").GetComponent<Button>().onClick.AddListener(OnClickConstructGunner);
    }

    /// <summary>
    /// Prices are 10 screws for storage, 20 for resources and 25 for gunner. With 24 screws only
    /// the first two can be built.
    /// </summary>
    private void OnClickConstructStorage()
    {
        if(screwsStock >= 10)
        {
            screwsStock -= 10;
            GameObject o = Instantiate(StorageRobot, this.hero.transform.position, Quaternion.identity);
            allRobots.Add(o);
        }
    }
    private void OnClickConstructRessources()
    {
        if (screwsStock >= 20)
        {
            screwsStock -= 20;
            GameObject o= Instantiate(RessourcesRobot, this.hero.transform.position, Quaternion.identity);
            allRobots.Add(o);
        }
    }

    private void OnClickConstructGunner()
    {
        if (screwsStock >= 25)
        {
            screwsStock -= 25;
            GameObject o = Instantiate(GunnerRobot, this.hero.transform.position, Quaternion.identity);
            allRobots.Add(o);
        }
    }
    
}

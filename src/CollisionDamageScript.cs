/*
 * Health and repair for an object the worms can hit. Each collision with an "Ennemi" object starts
 * GetDamage, which takes 10 life at once. A "Player" collision while life is below 100 spawns a
 * repair icon at the contact point and opens a three-second window. Pressing A in that window pays
 * cout screws from the shared MasterScript stock to restore life to 100. The icon is destroyed and
 * the window closes on payment or when time runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollisionDamageScript : MonoBehaviour
{
    public int life;
    bool isTakingDamage;

    public bool canRepaire;
    float timer;

    int cout;

    MasterScript masterScript;

    public GameObject icone;
    public GameObject repairIcon;
    // Start is called before the first frame update
    void Start()
    {
        timer = 3;
        life = 100;
        canRepaire = false;
        isTakingDamage = false;
        masterScript = GameObject.Find("GameMaster").GetComponent<MasterScript>();
    }

    // Update is called once per frame
    void Update()
    {
       if(canRepaire && repairIcon != null)
        {
            timer -= Time.deltaTime;

            if (Input.GetKeyDown(KeyCode.A) && masterScript.screwsStock > cout)
            {
                masterScript.screwsStock -= cout;
                life = 100;
                Destroy(this.repairIcon.transform.gameObject);
                canRepaire = false;
                timer = 3;
            }
            

            if (timer <= 0)
            {
                Destroy(this.repairIcon.transform.gameObject);
                canRepaire = false;
                timer = 3;
                
            }

            

        }
        
        
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.transform.CompareTag("Ennemi") && !isTakingDamage)
        {
            StartCoroutine("GetDamage");
            isTakingDamage = false;
        }

        if(collision.transform.CompareTag("Player") && life < 100)
        {
            if(collision.contacts != null)
            {
                repairIcon = Instantiate(this.icone, collision.contacts[0].point, Quaternion.identity);
                canRepaire = true;
                timer = 3;
                // The price is life / 10 with integer division, so life 35 costs 3 screws. The
                // check on A needs stock strictly above that, so at least 4 screws are needed.
                cout = life / 10;
            }
            
        }

        
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.transform.CompareTag("Ennemi"))
        {
            // Leaving an enemy stops any running GetDamage; its 10 damage was already applied when
            // it started.
            StopAllCoroutines();
        }
    }


    IEnumerator GetDamage()
    {
        Debug.Log("GetDamageStarted");
          this.life -= 10;

        yield return new WaitForSeconds(2.5f);
       
    }
}

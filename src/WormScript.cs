/*
 * Enemy worm. It chases a "Player" collider only while that collider is inside its trigger, and
 * bullets lower its life. At zero life or below it drops nbLoot copies of the loot prefab and
 * destroys itself. A physical collision with a player sets the GameMaster state to Death.
 */
using UnityEngine;

public class WormScript : MonoBehaviour
{
    GameObject target;
    int nbLoot;
    public GameObject loot;
    public int life;

    // Start is called before the first frame update
    void Start()
    {
        // The int form of Random.Range excludes the max, so life is 3 to 9 bullet hits and loot is
        // 1 to 5 pieces.
        life = Random.Range(3, 10);
        nbLoot = Random.Range(1, 6);
    }

    // Update is called once per frame
    void Update()
    {
        if(life <= 0)
        {
            for(int i = 0; i < nbLoot; i++)
            {
                Instantiate(loot, transform.position, Quaternion.identity);
            }
            // Destroy takes effect at the end of the frame, so the movement below still runs this
            // frame.
            Destroy(this.transform.gameObject);
        }
        if(target != null)
        {
            float step = .0075f;
            transform.position = Vector2.MoveTowards(transform.position, target.transform.position, step);
            Vector3 dif = target.transform.position - transform.position;
            float rotationZ = Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(0f, 0f, rotationZ);
        }
        
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            target = collision.transform.gameObject;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            target = null;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.transform.CompareTag("Player"))
        {
            GameObject.Find("GameMaster").GetComponent<MasterScript>().gamestates = Gamestates.Death;
        }
    }



}

public enum Gamestates
{
    Play,
    Death,
    Menu
}

/*
 * A screw pickup. When a "Player" collider enters its trigger it locks onto the object named
 * "Hero" and slides 0.1 units per frame toward it. Within 0.015 units it adds one to the
 * GameMaster's screwsStock and destroys itself.
 */
using UnityEngine;

public class CollectScript : MonoBehaviour
{
    public GameObject finder;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (finder != null)
        {
            float step = .1f;
            transform.position = Vector2.MoveTowards(transform.position, finder.transform.position, step);
            // MoveTowards never overshoots, so the last step lands on the finder and passes this
            // check.
            if(Vector2.Distance(transform.position, finder.transform.position) < .015f)
            {
                MasterScript master = GameObject.Find("GameMaster").GetComponent<MasterScript>();
                master.screwsStock += 1;
                Destroy(this.transform.gameObject);
            }
        }
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.transform.CompareTag("Player"))
        {
            this.finder = GameObject.Find("Hero");
        }
    }
}

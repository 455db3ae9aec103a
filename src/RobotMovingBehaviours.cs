/*
 * Follower robot. While farther than 1.5 units from the object named "Hero", it moves toward him,
 * faces him and sets Moving on its animator. Within that radius it stays put and Moving is
 * cleared.
 */
using UnityEngine;

public class RobotMovingBehaviours : MonoBehaviour
{

    GameObject hero;

    Animator anim;

    // Start is called before the first frame update
    void Start()
    {
        hero = GameObject.Find("Hero");
        anim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        if (hero != null)
        {
            if (Vector2.Distance(transform.position, hero.transform.position) > 1.5f)
            {
                // At 60 frames per second this step gives 0.6 units per second.
                float step = .01f;
                transform.position = Vector2.MoveTowards(transform.position, hero.transform.position, step);

                Vector3 dif = hero.transform.position - transform.position;
                float rotationZ = Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.Euler(0f, 0f, rotationZ);
                anim.SetBool("Moving", true);

            }
            else
            {
                anim.SetBool("Moving", false);
            }
        }
    }
}

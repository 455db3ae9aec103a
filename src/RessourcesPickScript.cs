/*
 * Water-gathering robot. It walks to the nearest "WaterSpot" and parks there until FillWaterHandle
 * marks it full after 20 seconds. It then heads to the hero, and near him counts down another 20
 * seconds before adding one water to the GameMaster stock and starting over. Arrival counts only
 * after the robot has been seen more than 1.5 units from its current target, because isWaiting is
 * set only then.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RessourcesPickScript : MonoBehaviour
{

    List<GameObject> WaterSpotsList = new List<GameObject>();
    GameObject nearestTarget;
    GameObject hero;
    GameObject target;
    Animator animator;

    bool fillWithWater;
    bool isWaiting;

    float timer;
    // Start is called before the first frame update
    void Start()
    {
        fillWithWater = false;
        isWaiting = false;
        timer = 20;
        hero = GameObject.Find("Hero");
        animator = this.GetComponent<Animator>();
        foreach(GameObject g in GameObject.FindGameObjectsWithTag("WaterSpot"))
        {
            WaterSpotsList.Add(g);
        }
    }

    // Update is called once per frame
    void Update()
    {

        if (target != null  && Vector2.Distance(target.transform.position, transform.position) < 1.5f && isWaiting)
        {
            animator.SetBool("Moving", false);
            if (!fillWithWater)
            {
                
                // This call repeats every parked frame, so several FillWaterHandle copies can run
                // at once. The first to finish sets the flags, and its StopAllCoroutines ends the
                // rest.
                StartCoroutine("FillWaterHandle");
            }
            else
            {
                timer -= Time.deltaTime;
                if (timer <= 0)
                {
                    MasterScript master = GameObject.Find("GameMaster").GetComponent<MasterScript>();
                    master.waterStock += 1;
                    // Reset for the next trip. nearestTarget is recomputed every moving frame, so
                    // the robot goes to whichever spot is closest then.
                    timer = 20;
                    fillWithWater = false;
                    isWaiting = false;
                }


            }


        }
        else
        {
            animator.SetBool("Moving", true);
            // WaterSpotsList is filled once in Start and must hold at least one spot, since
            // First() throws on an empty sequence.
            nearestTarget = WaterSpotsList.OrderBy(x => Vector2.Distance(transform.position, x.transform.position)).First();
            target = fillWithWater ? hero : nearestTarget;
            float step = .0075f;
            if (Vector2.Distance(target.transform.position, transform.position) > 1.5f && !isWaiting)
            {
                isWaiting = true;
                
            }

            transform.position = Vector2.MoveTowards(transform.position, target.transform.position, step);
            Vector3 dif = target.transform.position - transform.position;
            float rotationZ = Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(0f, 0f, rotationZ);

        }

        
    }

    IEnumerator FillWaterHandle()
    {
        yield return new WaitForSeconds(20);
        fillWithWater = true;
        isWaiting = false;
        StopAllCoroutines();
    }
}

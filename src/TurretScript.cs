using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Gunner turret: aims at the nearest worm in range and fires a bullet every 1.5 seconds while its
/// parent robot has at least 50 life.
/// </summary>
public class TurretScript : MonoBehaviour
{
    IEnumerator shooting;
    List<GameObject> TargetList = new List<GameObject>();
    GameObject nearestTarget;

    GameObject papa;
    public GameObject bullet;
    // Start is called before the first frame update
    void Start()
    {
        papa = transform.parent.gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        // Needs a parent with CollisionDamageScript; below 50 life it stops aiming or choosing
        // targets, but an already running shooting coroutine keeps firing.
        if(papa.GetComponent<CollisionDamageScript>().life >= 50)
        {
            if (TargetList.Any())
            {
                if (TargetList.Any(g => g == null))
                {
                    // Worms killed while in range leave null entries; they are purged before any
                    // distance sort runs.
                    TargetList.RemoveAll(g => g == null);
                    return;
                }
                // A new target is picked only once the current one is destroyed or out of range, not
                // when a closer worm arrives.
                if (nearestTarget == null)
                {
                    TargetList = TargetList.OrderBy(x => Vector2.Distance(this.transform.position, x.transform.position)).ToList();
                    nearestTarget = TargetList.First();
                    shooting = Shoot(nearestTarget);
                    StartCoroutine(shooting);
                }

                if (nearestTarget != null)
                {
                    Vector3 dif = nearestTarget.transform.position - transform.position;
                    float rotationZ = Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg;
                    transform.rotation = Quaternion.Euler(0f, 0f, rotationZ);
                }

            }

        }

        // With no worm left in range, firing stops.
        if (!TargetList.Any())
        {
            StopAllCoroutines();
        }

        
    }

    IEnumerator Shoot(GameObject nearestTarget)
    {
        while (true)
        {
            if (nearestTarget != null)
            {
                GameObject o = Instantiate(bullet, this.transform.position, this.transform.rotation);
                o.GetComponent<BulletScript>().target = nearestTarget;
            }
            

            // Also keeps a bullet-free wait once the target is gone, until Update stops the
            // coroutine.
            yield return new WaitForSeconds(1.5f);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        
        if (collision.CompareTag("Ennemi"))
        {
            // Destroyed worms are dropped first: their transform can no longer be read.
            TargetList.RemoveAll(g => g == null);
            // Prevents a worm with several colliders from being listed twice.
            if (!TargetList.Any(t => t.transform.gameObject.Equals(collision.transform.gameObject)))
            {
                this.TargetList.Add(collision.transform.gameObject);

            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Ennemi"))
        {
            TargetList.RemoveAll(g => g == null);
            if (TargetList.Any(t => t.transform.gameObject.Equals(collision.transform.gameObject)))
            {
                this.TargetList.RemoveAll(r => r.transform.gameObject.Equals(collision.transform.gameObject));
                // The target left range alive: stop firing at it so that Update takes the nearest again.
                if (nearestTarget == collision.transform.gameObject)
                {
                    nearestTarget = null;
                    StopAllCoroutines();
                }

            }



        }
    }
}

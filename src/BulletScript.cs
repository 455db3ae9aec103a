/*
 * Homing projectile aimed at one GameObject. Each frame it steps toward that target, turns to face
 * it, and within 0.5 units takes one point from the target's WormScript life and destroys itself.
 * If the target is gone it destroys itself at once. Once a target has been seen, the Lifetime
 * coroutine also removes the bullet five seconds after it starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletScript : MonoBehaviour
{
    public GameObject target;
    bool targetAquired;
    // Start is called before the first frame update
    void Start()
    {
        targetAquired = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (target != null)
        {
            targetAquired = true;
            // The step is fixed per frame, so at 60 frames per second the bullet moves 0.9 units
            // per second.
            float step = .015f;
            transform.position = Vector2.MoveTowards(transform.position, target.transform.position, step);

            Vector3 dif = target.transform.position - transform.position;
            float rotationZ = Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(0f, 0f, rotationZ);
            if(Vector2.Distance(target.transform.position, transform.position) <= .5f)
            {
                target.GetComponent<WormScript>().life -= 1;
                Destroy(this.transform.gameObject);
            }

        }

        if (target == null)
        {
            Destroy(this.transform.gameObject);
        }

        if(targetAquired)
        {
            StartCoroutine("Lifetime");
        }

    }

    IEnumerator Lifetime()
    {
        yield return new WaitForSeconds(5);
        Destroy(this.transform.gameObject);
    }



}

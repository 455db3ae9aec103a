/*
 * Player movement that runs only in the Play state. It reads the Horizontal and Vertical axes and
 * turns the hero toward the input direction. It moves him speed units per second along that
 * direction and sets the animator's Moving flag for frames where he moved.
 */
using UnityEngine;

public class HeroMovingBehaviours : MonoBehaviour
{
    public float speed;
    public Vector3 tempVect;
    private Transform obj;
    Animator anim;


    MasterScript master;
    // Start is called before the first frame update
    void Start()
    {
        obj = GetComponent<Transform>();
        anim = GetComponent<Animator>();
        master = GameObject.Find("GameMaster").GetComponent<MasterScript>();
    }

    public void Update()
    {
        if (master.gamestates == Gamestates.Play)
        {
            float h = Input.GetAxis("Horizontal");
            float v = Input.GetAxis("Vertical");
            tempVect = new Vector3(h, v, 0);

            // With no input Atan2(0, 0) is 0, so he turns only while moving and keeps facing his way.
            if (!tempVect.Equals(Vector3.zero))
            {
                float rotationZ = Mathf.Atan2(v, h) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.Euler(0f, 0f, rotationZ);
            }

            // Normalizing keeps diagonals from being faster: input (1, 1) becomes about (0.707,
            // 0.707). With speed 5 at 60 frames per second, each step is about 0.083 units long.
            tempVect = tempVect.normalized * speed * Time.deltaTime;
            obj.transform.position = obj.transform.position + tempVect;
            if (!tempVect.Equals(Vector3.zero))
            {
                anim.SetBool("Moving", true);
            }
            else
            {
                anim.SetBool("Moving", false);
            }
        }
    }
}

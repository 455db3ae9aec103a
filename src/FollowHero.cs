using UnityEngine;

/// <summary>
/// Keeps the camera over the hero; z stays at -10 so the 2D scene remains in front of the camera.
/// </summary>
public class FollowHero : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        GameObject o = GameObject.Find("Hero");
        if(o != null)
        {
            transform.position = new Vector3(o.transform.position.x, o.transform.position.y, -10);
        }
        
    }
}

using UnityEngine;

/// <summary>
/// Removes its object three seconds after it starts.
/// </summary>
public class DieQuickScript : MonoBehaviour
{

    float timer;
    // Start is called before the first frame update
    void Start()
    {
        timer = 3;
    }

    // Update is called once per frame
    void Update()
    {
        timer -= Time.deltaTime;
        if(timer <= 0)
        {
            Destroy(this.transform.gameObject);
        }
    }
}

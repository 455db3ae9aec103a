using UnityEngine;

/// <summary>
/// Scatters numberOfScrew screws at random inside a square of half-width midLenght around this
/// spawn point.
/// </summary>
public class ScrewSpawnScript : MonoBehaviour
{

    public GameObject screw;
    public int numberOfScrew;

    public float midLenght;
    // Start is called before the first frame update
    void Start()
    {
        Respawn();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Respawn()
    {
        for(int i = 0; i < numberOfScrew; i++)
        {
            // With midLenght 2 at (5, 5), screws land between 3 and 7 on each axis.
            Instantiate(screw, new Vector3(Random.Range(transform.position.x - midLenght, transform.position.x + midLenght), Random.Range(transform.position.y - midLenght, transform.position.y + midLenght), 0), Quaternion.identity);
        }
    }
}

/*
 * Every 2 to 5 seconds, with a new random wait each time, jumps the object to a random point
 * within one unit of its starting X and Z. Its current height is kept.
 */
using UnityEngine;



public class MoveInProximity : MonoBehaviour
{
    float freq;
    float timer;
    Vector3 initPos;
    void Awake()
    {
        freq = Random.Range(2f, 5f);
        timer = 0;
        initPos = transform.position;
    }

    void Update()
    {
        if (timer >= freq)
        {
            timer = 0;
            freq = Random.Range(2f, 5f);
            Vector2 randPos = Random.insideUnitCircle;
            transform.position = new Vector3(initPos.x + randPos.x, transform.position.y, initPos.z + randPos.y);

        }
        else
        {
            timer += Time.deltaTime;
        }
    }
}

/*
 * Puts anything that collides with this object back into play. Objects tagged Key go to one spawn
 * point and everything else goes to the other.
 */
using UnityEngine;

public class PhysicsFuckup : MonoBehaviour
{
    public Transform ThoseWhoFellOutOfTheMapShallBeSpawnedHere;
    public Transform ExceptTheKeyCauseItGoesHere;
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Key")
        {
            collision.transform.position = ExceptTheKeyCauseItGoesHere.position;
        }
        else
        {
            collision.transform.position = ThoseWhoFellOutOfTheMapShallBeSpawnedHere.position;
        }
    }
}

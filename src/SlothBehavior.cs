/*
 * Keeps DrawThrow disabled until GameManager.SlothCanPickUp is set. After that, hitting a
 * Door-tagged object kicks the sloth out, calls dt.kill, and destroys it.
 */
using UnityEngine;

public class SlothBehavior : MonoBehaviour
{
    public DrawThrow dt;

    
    void Start()
    {
        dt.enabled = false;
    }

    
    void Update()
    {
        if (GameManager.Instance.SlothCanPickUp)
        {
            dt.enabled = true;
        }
    }

    private void OnCollisionEnter(Collision c)
    {
        if (c.gameObject.tag == "Door")
        {
            if (GameManager.Instance.SlothCanPickUp)
            {
                GameManager.Instance.KickPeopleOut();
                dt.kill();
                Destroy(this.gameObject);
            }
        }
    }
}

using UnityEngine;

public class SlothHolderOfCOllider : MonoBehaviour
{

    /// <summary>
    /// Stays as set in the scene until TurnOnBB enables it after the sloth stands up.
    /// </summary>
    public BoxCollider BB;

    public void TurnOnBB()
    {
        BB.enabled = true;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

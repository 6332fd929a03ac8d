using UnityEngine;

/// <summary>
/// Drag to throw: pressing the mouse over this object grabs it, releasing throws it by the
/// pointer's travel since the grab, times throwForce.
/// </summary>
public class DrawThrow : MonoBehaviour
{
    public LayerMask mask;
    public float throwForce = 1f;
    bool isHeld = false;
    Vector3 grabPoint;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0) && CaptureCursor.CursorOverObject(mask, out GameObject hit) && hit == this.gameObject)
        {
            isHeld = true;
            grabPoint = Input.mousePosition;
        }
        if (isHeld && Input.GetKeyUp(KeyCode.Mouse0))
        {
            isHeld = false;
            // Screen x and y map to the floor's x and z.
            Vector3 drag = Input.mousePosition - grabPoint;
            GetComponent<Rigidbody>().velocity = new Vector3(drag.x, 0, drag.y) * throwForce;
        }
    }

    public void kill()
    {
        isHeld = false;
    }
}

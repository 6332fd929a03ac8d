using UnityEngine;

/// <summary>
/// Finds the object under the mouse pointer.
/// </summary>
public static class CaptureCursor
{
    /// <summary>
    /// Casts a ray from the main camera through the pointer against mask. Gives the object hit,
    /// or false and null.
    /// </summary>
    public static bool CursorOverObject(LayerMask mask, out GameObject hit)
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out RaycastHit info, 1000f, mask))
        {
            hit = info.collider.gameObject;
            return true;
        }
        hit = null;
        return false;
    }
}

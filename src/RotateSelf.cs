using UnityEngine;

public class RotateSelf : MonoBehaviour
{
    public float RotationSpeed=10f;
    /// <summary>
    /// Turns RotationSpeed degrees a second around world up.
    /// </summary>
    void Update()
    {
        transform.RotateAround(this.transform.position, Vector3.up, RotationSpeed * Time.deltaTime);
    }
}

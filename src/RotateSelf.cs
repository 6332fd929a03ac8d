using UnityEngine;

public class RotateSelf : MonoBehaviour
{
    public float RotationSpeed=10f;
    /// <summary>
    /// RotationSpeed is ignored; the rate is fixed at 20 degrees a second around world up.
    /// </summary>
    void Update()
    {
        transform.RotateAround(this.transform.position, Vector3.up, 20 * Time.deltaTime);
    }
}

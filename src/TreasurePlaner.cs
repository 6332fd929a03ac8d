using UnityEngine;

/// <summary>
/// Marks the treasure planer that PlayMovie shows.
/// </summary>
public class TreasurePlaner : MonoBehaviour
{
}

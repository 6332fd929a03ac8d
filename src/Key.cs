/*
 * When the key hits an Interactive-layer object whose Interactible puzzle equals PuzzlePart, it
 * starts the room transition through GameManager.EnterTheRoom and destroys itself.
 */
using UnityEngine;
using FMODUnity;

public class Key : MonoBehaviour
{
    public Interactible.Puzzle PuzzlePart;
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Interactive"))
        {
            if (collision.gameObject.GetComponent<Interactible>() != null)
            {
                if (collision.gameObject.GetComponent<Interactible>().puzzle == PuzzlePart)
                {
                    GameManager.Instance.EnterTheRoom();
                    Destroy(this.gameObject);
                }
            }
        }
    }
}

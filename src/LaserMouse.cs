using UnityEngine;
using FMODUnity;

/// <summary>
/// Clicking the pointer swaps the cursor and lets cats be picked up. RevertCursor restores the
/// normal cursor.
/// </summary>
public class LaserMouse : MonoBehaviour
{
    public Vector2 hotspot = Vector2.zero;
    public Texture2D cursorTexture;
    public Texture2D OGCursor;
    public CursorMode cursorMode = CursorMode.Auto;

    [EventRef] public string audio_sound_on = "";
    [EventRef] public string audio_sound_off = "";
    /// <summary>
    /// Guards the off sound, because RevertCursor is called every frame once the cats are gone.
    /// </summary>
    private bool hasPlayedOffSound = false;

    private void Start()
    {
        Cursor.SetCursor(OGCursor, hotspot, cursorMode);
    }

    private void OnMouseDown()
    {
        Cursor.SetCursor(cursorTexture, hotspot, cursorMode);
        AudioManager.Instance.PlaySFX(audio_sound_on, 0.75f);
        GameManager.Instance.CanPickUpCat = true;
    }

    public void RevertCursor()
    {
        Cursor.SetCursor(OGCursor, hotspot, cursorMode);

        if (!hasPlayedOffSound)
        {
            AudioManager.Instance.PlaySFX(audio_sound_off, 0.75f);
            hasPlayedOffSound = true;
        }
    }

}

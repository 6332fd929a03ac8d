/*
 * Once the cursor is over this object on a left click, tested through CaptureCursor against the
 * interactive mask, the shelf plays a sound and slides to the side position. It then spawns four
 * bunnies, each sent by its NavMeshAgent to a random MoveToPoints target. isActivated makes this
 * happen only once.
 */
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class SecretClosetOrBookshelf : MonoBehaviour
{
    public LayerMask interactive;
    GameObject outHit;
    bool isActivated=false;
    public Transform MoveToSideShelf;
    public Transform BunnySpawn;
    public GameObject BunnyPrefab;
    [EventRef] public string audio_openSound = "";

    public Transform[] MoveToPoints;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            if (CaptureCursor.CursorOverObject(interactive, out outHit))
            {
                if (outHit == this.gameObject)
                {
                    // Later clicks do nothing, so the coroutine never starts twice.
                    if (!isActivated)
                    {
                        GetClickedOnSon();
                    }
                }
            }
        }
    }

    public void GetClickedOnSon()
    {
        AudioManager.Instance.PlaySFX(audio_openSound, 0.75f);
        isActivated=true;
        this.transform.position = MoveToSideShelf.position;
        // With freq 2, the bunnies appear at 0, 2, 4 and 6 seconds after the click.
        StartCoroutine(SpawnBunnys(2));
    }

    IEnumerator SpawnBunnys(float freq)
    {
        SpawnBunny();
        yield return new WaitForSeconds(freq);
        SpawnBunny();
        yield return new WaitForSeconds(freq);
        SpawnBunny();
        yield return new WaitForSeconds(freq);
        SpawnBunny();
    }

    void SpawnBunny()
    {
        var bunny=Instantiate(BunnyPrefab,BunnySpawn.position,Quaternion.identity);
        // The int Range excludes its upper bound, so every index from 0 to Length - 1 can be
        // picked.
        bunny.GetComponent<NavMeshAgent>().SetDestination(MoveToPoints[Random.Range(0,MoveToPoints.Length)].position);
    }
}

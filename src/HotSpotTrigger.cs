/*
 * Represents one launch pad spot that cycles between free with a raised flag, occupied by a
 * launcher, and covered in rubble. Awake registers the spot in LevelManager.instance.launcherHS.
 * MouseClick then routes a click to upgrading, spawning or rubble clearing, depending on amUsed
 * and whether the rubble is active. The flag is raised or lowered by showFlag, a coroutine that
 * turns it about its y axis, and changingFlag keeps a second animation from starting while one
 * runs.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class HotSpotTrigger : MonoBehaviour
{
    public bool amUsed;
    public Transform myFlag;
    public GameObject myRubble;
    public Transform myLauncher;
    public Launcher myLauncherScript;
    private bool changingFlag;
    public int myArrayNum = 99;

    public void Awake()
    {
        // The slot is launchPadSpots minus one, so a count of 3 places this spot at index 2; the
        // count must already include this spot.
        myArrayNum = LevelManager.instance.launchPadSpots - 1;
        LevelManager.instance.launcherHS[myArrayNum] = this;
        myRubble.SetActive(false);
        amUsed = false;
        // On a restored game the flag is not raised here.
        if (!GameManager.savedGame)
        {
            StartCoroutine(showFlag(true));
        }
    }
    /// <summary>
    /// The checks run in order: a standing launcher with no rubble opens upgrades, a free spot
    /// spawns a launcher unless its flag is still turning, and rubble is cleared last.
    /// </summary>
    public void MouseClick()
    {
        if (amUsed && !myRubble.activeSelf)
        {
            LevelManager.instance.openUpgradePanel(myLauncherScript);
        }
        else if (!amUsed && !changingFlag)
        {
            myLauncher = LevelManager.instance.spawnLauncher(transform, this);
        }
        else if (myRubble.activeSelf)
        {
            ClearRubble();
        }
    }
    /// <summary>
    /// Acts only on a free spot without rubble; showFlag's guard is checked when StartCoroutine is
    /// called, before the rubble is activated one frame later.
    /// </summary>
    public IEnumerator rubbleFromAsteroid()
    {
        if (!myRubble.activeSelf && !amUsed)
        {
            StartCoroutine(showFlag(false));
            yield return null;
            myRubble.SetActive(true);
            amUsed = true;
        }
    }
    /// <summary>
    /// amUsed stays true, so the next click on this spot reaches the rubble-clearing branch.
    /// </summary>
    public void killTower()
    {
        myRubble.SetActive(true);
        LevelManager.instance.launchPads -= 1;
        myLauncher = null;
    }
    public void ClearRubble()
    {
        // Below 250 resources nothing happens; with 300 the rubble goes, 50 remain and setFlags
        // receives false because fewer than 100 are left.
        if (!(LevelManager.instance.resources < 250))
        {
            myRubble.SetActive(false);
            LevelManager.instance.resources -= 250f;
            amUsed = false;
            if (!(LevelManager.instance.resources < 100)) LevelManager.instance.setFlags(true);
            else LevelManager.instance.setFlags(false);
        }
    }
    public IEnumerator showFlag(bool state)
    {
        if (myLauncher != null || myRubble.activeSelf || changingFlag)
        {
            yield break;
        }

        changingFlag = true;
        if (state)
        {
            while (myFlag.localEulerAngles.y < 180)
            {
                Vector3 angles = myFlag.localEulerAngles;
                // Lerping toward 185 rather than 180 lets the angle pass 180 and end the loop; the
                // flag's renderer turns on once the angle passes 110.
                angles.y = Mathf.Lerp(myFlag.localEulerAngles.y, 185f, Time.deltaTime * 10);
                myFlag.localEulerAngles = angles;
                yield return null;
                if (myFlag.localEulerAngles.y <= 110 || myFlag.renderer.enabled) continue;
                myFlag.renderer.enabled = true;
            }
        }
        else
        {
            while (myFlag.localEulerAngles.y > 90)
            {
                Vector3 angles = myFlag.localEulerAngles;
                // The target of 85 lets the angle drop below 90 and end the loop; the renderer
                // turns off once the angle falls under 115.
                angles.y = Mathf.Lerp(myFlag.localEulerAngles.y, 85f, Time.deltaTime * 10);
                myFlag.localEulerAngles = angles;
                yield return null;
                if (myFlag.localEulerAngles.y >= 115 || !myFlag.renderer.enabled) continue;
                myFlag.renderer.enabled = false;
            }
        }
        changingFlag = false;
    }
}

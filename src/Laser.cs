/*
 * Drives a laser projectile that steers toward a target while its child beams lengthen and its
 * inner transform spins. Awake adds it to LevelManager.instance.lasers at a scale of 0.2, Start
 * grows it to 2, and afterLoad restores a saved pose. doUpdate is not a Unity message, so the
 * laser moves only when it is called each frame. bang or leaving every camera's view destroys the
 * object.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Laser : MonoBehaviour
{
    public Transform myTarget;
    public float mySpeed = 10f;
    public float myRotSpeed = 5f;
    public Transform myT;
    public Transform myTR;
    public string myType;
    public Transform[] myLasers = null;
    private float flightTime;
    private bool stretching = true;
    private int loopCount;
    private Vector3 dir = Vector3.zero;
    private float rotSpeed = 25f;

    public void Awake()
    {
        LevelManager.instance.lasers.Add(this);
        myT.localScale = new Vector3(0.2f, 0.2f, 0.2f);
    }

    /// <summary>
    /// Start still ends by forcing scale 2, so a restored sx of 1.5 grows to 2 and a sx of 3 drops
    /// to 2 if Start has not finished.
    /// </summary>
    public void afterLoad(float rot, Transform targ, float sx, float laser_z)
    {
        Vector3 angles = myT.eulerAngles;
        angles.y = rot;
        myT.eulerAngles = angles;
        myTarget = targ;
        myT.localScale = new Vector3(sx, sx, sx);
        loopCount = 0;
        for (; loopCount < myLasers.Length; loopCount++)
        {
            Vector3 scale = myLasers[loopCount].localScale;
            scale.z = laser_z;
            myLasers[loopCount].localScale = scale;
        }
    }

    public IEnumerator Start()
    {
        // Each axis grows by Time.deltaTime, so going from 0.2 to 2 takes about 1.8 seconds.
        while (myT.localScale.x < 2f)
        {
            Vector3 scale = myT.localScale;
            scale.x = myT.localScale.x + Time.deltaTime;
            myT.localScale = scale;
            scale = myT.localScale;
            scale.y = myT.localScale.y + Time.deltaTime;
            myT.localScale = scale;
            scale = myT.localScale;
            scale.z = myT.localScale.z + Time.deltaTime;
            myT.localScale = scale;
            yield return null;
        }
        myT.localScale = new Vector3(2f, 2f, 2f);
    }

    public void doUpdate()
    {
        if (stretching)
        {
            loopCount = 0;
            for (; loopCount < myLasers.Length; loopCount++)
            {
                Vector3 scale = myLasers[loopCount].localScale;
                // Beams lengthen by 2 per second within 0.2 to 10, so a beam starting at 0.2
                // reaches 10 after 4.9 seconds, before stretching stops at 10 seconds.
                scale.z = Mathf.Clamp(myLasers[loopCount].localScale.z + Time.deltaTime * 2, 0.2f, 10f);
                myLasers[loopCount].localScale = scale;
            }
        }

        flightTime += Time.deltaTime;
        if (flightTime > 10f && stretching) stretching = false;
        // A destroyed target tests false, leaving the laser flying straight.
        if (myTarget)
        {
            Quaternion _newRot = Quaternion.LookRotation(myTarget.position - myT.position);
            myT.rotation = Quaternion.Lerp(myT.rotation, _newRot, Time.deltaTime * myRotSpeed);
            Vector3 _euler = myT.eulerAngles;
            // Zeroing z removes any roll that the lerp introduces.
            _euler.z = 0;
            myT.eulerAngles = _euler;
        }

        // The spin accelerates from 25 degrees per second by 2 degrees per second each second.
        rotSpeed += Time.deltaTime * 2;
        // The factor 2 gives 20 units per second at the default mySpeed.
        myT.Translate(Vector3.forward * mySpeed * Time.deltaTime * 2f);
        myTR.Rotate(Vector3.up * Time.deltaTime * rotSpeed);
    }

    public void setTarget(Transform t) => myTarget = t;

    public void bang() => Destroy(gameObject);

    public void OnBecameInvisible() => Destroy(gameObject);
}

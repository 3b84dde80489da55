/*
 * After a 1.5 second delay, moves its own GameObject along a LeanTween spline of four local points
 * over 2 seconds with ease-out quad. Target, Projectile, firingAngle and gravity are not read by
 * this code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class TestMove : MonoBehaviour
{
    public Transform Target;
    public Transform Projectile;

    private Transform myTransform;

    public float firingAngle = 45f;
    public float gravity = 9.8f;

    private void Awake()
    {
        myTransform = transform;
    }

    private void Start()
    {
        StartCoroutine(SimulateProjectile());
    }

    IEnumerator SimulateProjectile()
    {
        // Short delay added before Projectile is thrown
        yield return new WaitForSeconds(1.5f);
        List<Vector3> path = new List<Vector3>();
        path.Add(new Vector3(0, 0, 0));
        path.Add(new Vector3(100, 0, 0));
        path.Add(new Vector3(100, 0, 0));
        path.Add(new Vector3(100, 0, 100));

        // setOrientToPath(false) keeps the rotation unchanged while the position follows the
        // spline.
        LeanTween.moveSplineLocal(gameObject, path.ToArray(), 2f).setEase(LeanTweenType.easeOutQuad).setOrientToPath(false);
    }
}

/*
 * After a random delay of up to two seconds, spawns the PoliceLights resource at this transform,
 * then removes this component.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Police_StartLights : MonoBehaviour
{
    public virtual IEnumerator Start()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 2f));
        Instantiate(Resources.Load("PoliceLights"), transform.position, transform.rotation);
        Destroy(this);
    }
}

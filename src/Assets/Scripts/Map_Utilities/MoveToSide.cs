/*
 * Scales the local x position once at start by the screen aspect over 4:3; 16:9 multiplies it by
 * about 1.33.
 */
using System;
using UnityEngine;

[Serializable]
public class MoveToSide : MonoBehaviour
{
    public virtual void Start()
    {
        var aspect = Screen.width * 1f / Screen.height;
        var pos = transform.localPosition;
        pos.x *= aspect * 3f / 4f;
        transform.localPosition = pos;
    }
}

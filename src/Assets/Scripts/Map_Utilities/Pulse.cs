/*
 * Throbs the scale between 1.0 and 1.2 times the scale captured at PulseOn, and restores that
 * scale on PulseOff; repeated calls to either are ignored.
 */
using System;
using UnityEngine;

[Serializable]
public class Pulse : MonoBehaviour
{
    private Vector3 startScale;
    private bool pulse;

    public virtual void PulseOn()
    {
        if (pulse)
            return;
        startScale = transform.localScale;
        pulse = true;
    }

    public virtual void PulseOff()
    {
        if (!pulse)
            return;
        pulse = false;
        transform.localScale = startScale;
    }

    public virtual void Update()
    {
        if (!pulse)
            return;
        transform.localScale = startScale * (1.1f + Mathf.Sin(Time.time * 4f) * 0.1f);
    }
}

/*
 * Scrolls the renderer's main texture horizontally in fixed steps on an endless coroutine. Each
 * instance starts at a random step, and its interval is jittered by up to ±10%.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class OffsetTexture : MonoBehaviour
{
    public float step = 0.25f;
    public float time = 0.05f;

    public virtual void Start()
    {
        GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0.0125f, 0.0f));
        StartCoroutine(Work());
    }

    public virtual IEnumerator Work()
    {
        var offset = UnityEngine.Random.Range(0, 4) * step;
        time *= UnityEngine.Random.Range(0.9f, 1.1f);
        while (true)
        {
            offset += step;
            // Wraps back into range, so with step 0.25 an offset of 1.25 becomes 0.25.
            if (offset > 1.0)
                --offset;
            GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(offset, 0.0f));
            yield return new WaitForSeconds(time);
        }
    }
}

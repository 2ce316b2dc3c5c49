using System;
using UnityEngine;

[Serializable]
public class MoveToSide : MonoBehaviour
{
    public virtual void Start()
    {
        var num1 = Screen.width * 1f / Screen.height;
        var num2 = num1 * 3f / 4f;
        var vector3 = transform.localPosition;
        vector3.x *= num2;
        transform.localPosition = vector3;
    }

    public virtual void Main()
    {
    }
}

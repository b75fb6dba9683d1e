/*
 * Spins a snowball clockwise 5 degrees every fixed step.
 */
using UnityEngine;

public class SnowballControl : MonoBehaviour
{
    void Start()
    {
    }

    void FixedUpdate()
    {
        transform.Rotate(0,0,-5);
    }
}

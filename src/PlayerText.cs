/*
 * Turns this object to face the last object tagged MainCamera found at start, re-aiming every
 * frame.
 */
using FishNet;
using UnityEngine;

public class PlayerText : MonoBehaviour
{
    public Transform lookCamera;

    void Start()
    {
        foreach (GameObject gameObject in GameObject.FindGameObjectsWithTag("MainCamera"))
        {
            lookCamera = gameObject.transform;
        }
    }

    void Update()
    {
        transform.LookAt(lookCamera);
    }
}

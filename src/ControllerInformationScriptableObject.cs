/*
 * Asset holding per-controller setup: prefabs for the controller model and the hand, each with
 * position and rotation offsets, tutorial hint texts, and vibration strength and duration.
 * Instances are created from the asset menu, and the class has no logic.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ControllerInformationScriptableObject", menuName = "CustomXR/ControllerInformationScriptableObject", order = 1)]
public class ControllerInformationScriptableObject : ScriptableObject
{
    [Header("Info")]
    public string controllerName;

    [Header("Controller")]
    public GameObject controllerPrefab;
    public Vector3 controllerOffset;
    public Vector3 controllerRotationOffset;

    [Header("Hand")]
    public GameObject handPrefab;
    public Vector3 handOffset;
    public Vector3 handRotationOffset;

    [Header("Tutorial strings")] 
    public string turnHintText;
    public string moveHintText;
    public string teleportStartHintText;
    public string invalidTeleportHintText;
    public string teleportHintText;
    public string gripHintText;
    
    
    public float vibrationStrength = .5f;
    public float vibrationDuration = .5f;
}

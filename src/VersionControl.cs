using UnityEngine;

/// <summary>
/// Version component on the Manager prefab. Nothing in the game calls into it yet.
/// </summary>
public class VersionControl : MonoBehaviour
{
}

using UnityEngine;

/// <summary>
/// Achievement component on the Manager prefab. Nothing in the game calls into it yet.
/// </summary>
public class AchievementManager : MonoBehaviour
{
}

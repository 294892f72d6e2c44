using UnityEngine;

/// <summary>
/// The map's PVP notice widget (an inspector field of MapPanel); src uses no member of it.
/// </summary>
public class PVPAlert : MonoBehaviour
{
}

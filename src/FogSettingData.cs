using UnityEngine;

/// <summary>
/// Fog for the map camera when its target is at m_z.
/// </summary>
[System.Serializable]
public class FogSettingData
{
    public float m_z;
    public Color color = Color.white;
    public float fog_start;
    public float fog_end;
}

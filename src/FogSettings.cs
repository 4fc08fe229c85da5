using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map's fog along the camera path: points sorted by m_z, blended in between.
/// </summary>
[System.Serializable]
public class FogSettings
{
    public List<FogSettingData> mDatas = new List<FogSettingData>();

    /// <summary>
    /// The fog at z: before the first point the first, past the last the last, else a blend of
    /// the two around z. With no points it is a default FogSettingData.
    /// </summary>
    public static FogSettingData GetInterpValue(float z, List<FogSettingData> datas)
    {
        if (datas == null || datas.Count == 0)
            return new FogSettingData();
        if (z <= datas[0].m_z)
            return datas[0];
        for (int i = 1; i < datas.Count; i++)
        {
            FogSettingData a = datas[i - 1];
            FogSettingData b = datas[i];
            if (z <= b.m_z)
            {
                float t = (z - a.m_z) / (b.m_z - a.m_z);
                FogSettingData d = new FogSettingData();
                d.m_z = z;
                d.color = Color.Lerp(a.color, b.color, t);
                d.fog_start = Mathf.Lerp(a.fog_start, b.fog_start, t);
                d.fog_end = Mathf.Lerp(a.fog_end, b.fog_end, t);
                return d;
            }
        }
        return datas[datas.Count - 1];
    }
}

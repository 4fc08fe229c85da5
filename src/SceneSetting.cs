using UnityEngine;

/// <summary>
/// The map scene's light and fog. Zooming in to a stage pushes the fog back by
/// m_cameraInFogOffset, zooming out takes it back.
/// </summary>
public class SceneSetting : MonoBehaviour
{
    public static SceneSetting Instance;

    public Color m_ambient = Color.white;
    public float m_cameraInFogOffset = 0;

    private float m_fogOffset = 0;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public void setFog(FogSettingData data)
    {
        RenderSettings.fog = true;
        RenderSettings.fogStartDistance = data.fog_start + m_fogOffset;
        RenderSettings.fogEndDistance = data.fog_end + m_fogOffset;
    }

    public void SetFogOffsetWhenCameraIn()
    {
        m_fogOffset = m_cameraInFogOffset;
    }

    public void SetFogOffsetWhenCameraOut()
    {
        m_fogOffset = 0;
    }
}

/// <summary>
/// Game constants: the map's stage kinds, analytics switch, tween times, and the heart refill time.
/// </summary>
public class CapsConfig
{
    public static bool EnableGA = true;
    public static float FacebookIcon3dMoveTime = 0.5f;

    // One entry per stage on the map, in order: 5 is a story (diary) stage, 1 a normal stage.
    public static int[] StageTypeArray = new int[] {
        1, 1, 1, 1, 1, 1, 1, 1, 1, 5,
        1, 1, 1, 1, 1, 1, 1, 1, 1, 5,
        1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };

    static CapsConfig m_instance = null;
    public static CapsConfig Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new CapsConfig();
            }
            return m_instance;
        }
    }

    // Seconds to refill one heart; it follows the player's ward level.
    public int GetHeartInterval;

    CapsConfig()
    {
        int ward = UnityEngine.Mathf.Clamp(GlobalVars.m_Player.m_curLevel, 0, SkillManager.m_wardConfigs.Length - 1);
        GetHeartInterval = SkillManager.m_wardConfigs[ward].m_time;
    }

    /// <summary>
    /// The number shown on a stage: story stages and normal stages are counted apart, so index 10
    /// (after the story stage at 9) shows 10 and the story stage shows 1.
    /// </summary>
    public static int GetStageNumber(int index)
    {
        bool story = StageTypeArray[index] == 5;
        int number = 0;
        for (int i = 0; i <= index; i++)
        {
            if ((StageTypeArray[i] == 5) == story)
            {
                number++;
            }
        }
        return number;
    }
}

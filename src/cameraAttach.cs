/*
 * Keeps this transform's local z at the target's local z plus an offset. The offset eases toward
 * m_forwardOffsetMax while the target moves forward or stands still, and toward
 * m_backwardOffsetMax while it moves back. Each frame the target's movement is first taken off the
 * offset, so the camera lags, then Lerp pulls it back. PlayStartMove starts an intro from
 * m_startOffset with map input blocked. Input is released, and MapController told, once the offset
 * climbs above m_forwardOffsetMin.
 */
using System;
using UnityEngine;
public class CameraAttach : MonoBehaviour
{
    public Transform m_attach;
    public float m_forwardOffsetMax = 70;
    public float m_forwardOffsetMin = -100;
    public float m_speed = 1.5f;
    public float m_backwardOffsetMax = 10;
    public float m_backSpeed = 5;
    public float m_startOffset = -400f;
    public float m_goBackFixedOffset = 0f;

    //不做插值的偏移值
    private float m_deltaOffset = 0;
    private float m_lastTargetZ;
    private Boolean m_is_start_moving = false;

    void Awake(){
        m_deltaOffset = m_forwardOffsetMax;
        m_is_start_moving = false;
        m_lastTargetZ = m_attach.localPosition.z;
    }

    public void PlayStartMove()
    {
        m_is_start_moving = true;
        m_deltaOffset = m_startOffset;
        m_lastTargetZ = m_attach.localPosition.z;
        // Calls Update at once so the start offset is applied in the same frame.
        Update();
        MapController.Instance.Map.SetBlockInput(true);
    }

	// Use this for initialization
	void Start () {
        
	}

    void Update()
    {

        // A zero move counts as forward.
        float ft = m_attach.localPosition.z - m_lastTargetZ;// 每一帧移动量
        Boolean front = ft >= 0;
        // Example: offset 70 with the target moving +10 gives 60 before easing.
        m_deltaOffset -= ft;

        m_lastTargetZ = m_attach.localPosition.z;

        if (m_is_start_moving)
        {
            // With the defaults (start -400, min -100), the finish runs on the first frame the
            // offset passes -100, and it runs only once because the flag is cleared.
            if (m_deltaOffset > m_forwardOffsetMin)
            {
                m_is_start_moving = false;
                MapController.Instance.Map.SetBlockInput(false);
                MapController.Instance.cameraMoveFinish();
            }
#pragma warning disable 612,618
            // Lerp moves a share of the gap of deltaTime times speed; at 0.016 s and 1.5 that is
            // 2.4% per frame.
            m_deltaOffset = Mathf.Lerp(m_deltaOffset, m_forwardOffsetMax, Time.deltaTime * m_speed);
#pragma warning restore 612,618
        }
        //相机在往前走
        else if (front)
        {
            // Clamps before easing so a sudden forward jump cannot leave the camera further behind
            // than m_forwardOffsetMin.
            if (m_deltaOffset < m_forwardOffsetMin)
            {
                m_deltaOffset = m_forwardOffsetMin;
            }
#pragma warning disable 612,618
            m_deltaOffset = Mathf.Lerp(m_deltaOffset, m_forwardOffsetMax, Time.deltaTime * m_speed);
#pragma warning restore 612,618
        }
        else
        {

            // Moving back, the offset is capped at m_backwardOffsetMax before it eases at
            // m_backSpeed.
            if (m_deltaOffset > m_backwardOffsetMax)
            {
                m_deltaOffset = m_backwardOffsetMax;
            }
#pragma warning disable 612,618
            m_deltaOffset = Mathf.Lerp(m_deltaOffset,m_backwardOffsetMax, Time.deltaTime * m_backSpeed);
#pragma warning restore 612,618
        }
        
        transform.LocalPositionZ(m_deltaOffset + m_attach.localPosition.z);
    }
}

/*
 * Stores achievement settings. Each group has a type, display flags, an order and a tiered array
 * of levels with target counts. The list asset builds a lookup from type to group, then sets the
 * active flag of the weichat and FaceBook groups from which platform components report enabled.
 * init must run before InitEnable or RefreshEnable, because both index m_dict. RefreshEnable
 * applies the same rules and also deactivates FaceBook when the social manager reports disabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class AchiveData
{
    public string m_title; //成就的名字
    public string m_des; //成就的描述
    public string m_rewardId; //成就的奖励
    public int m_rewardNum; //商品数量
    public int m_targetNum; //成就的目标
}
[System.Serializable]
public class AchiveGroup
{
    public AchievementType m_type; //成就的类型

    public bool m_showProcess;

    public int m_order; //成就的顺词

    public bool m_isActive;

    public AchiveData[] m_datas; //成就的等级

    /// <summary>
    /// Assumes targets ascend and returns the index of the highest reached level. With targets [10,
    /// 50, 100]: target 5 gives -1, target 60 gives 1, and target 100 or more gives 2. An empty
    /// array gives -1.
    /// </summary>
    public int getLevelFromTarget(int target)
    {
        int childIndex = m_datas.Length - 1;
        for (int i = 0; i < m_datas.Length; i++) {
            if (target < m_datas[i].m_targetNum)
            {
                childIndex = i - 1;
                break;
            }
        }
        return childIndex;
    }
}

public class AchiveDataList : ScriptableObject
{
    public AchiveGroup[] m_groups; //成就组
    public Dictionary<AchievementType,AchiveGroup> m_dict; //成就组
    public void init()
    {
        m_dict = new Dictionary<AchievementType, AchiveGroup>();
        for (int i = 0; i < m_groups.Length; i++) {
            // Add throws on a duplicate m_type, so each group type may appear only once in
            // m_groups.
            m_dict.Add(m_groups[i].m_type, m_groups[i]);
        }

        InitEnable();
    }

    public void InitEnable()
    {
        // The indexer throws if m_groups holds no weichat or FaceBook group.
        if (PayVerification.IsEnable()) //android版本
        {
            m_dict[AchievementType.weichat].m_isActive = true;
            m_dict[AchievementType.FaceBook].m_isActive = false;
        }
        else //其他版本
        {
            m_dict[AchievementType.weichat].m_isActive = false;
            m_dict[AchievementType.FaceBook].m_isActive = true;
        }
        // Runs after the branch above so that it can override the weichat choice.
        if (ZalsaRixSDK.IsEnable())//不是一般版本时
        {
            m_dict[AchievementType.weichat].m_isActive = false;
        }
        
    }

    public void RefreshEnable()
    {
        if (PayVerification.IsEnable()) //android版本
        {
            m_dict[AchievementType.weichat].m_isActive = true;
            m_dict[AchievementType.FaceBook].m_isActive = false;
        }
        else //其他版本
        {
            m_dict[AchievementType.weichat].m_isActive = false;
            m_dict[AchievementType.FaceBook].m_isActive = true;
        }
        if (ZalsaRixSDK.IsEnable())//不是一般版本时
        {
            m_dict[AchievementType.weichat].m_isActive = false;
        }

        // Runs last so that a disabled social manager turns FaceBook off whatever the branches
        // above chose.
        if (!SocialManager.Instance.IsEnable())
        {
            m_dict[AchievementType.FaceBook].m_isActive = false;
        }

    }
}

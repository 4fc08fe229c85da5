/*
 * Pools sprite objects that fly between two points. AddFlyEffect reuses a freed entry or clones
 * the scene object named FlyEffect, restarts its position tween and records when it ends; Update
 * hides expired entries and moves them to the free list. The constructor allows one instance,
 * publishing it as Singleton and throwing if one already exists, and OnCreate's lookup must find
 * the sample before any effect is added.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlyEffectManager
{
    GameObject m_effectSample;
    LinkedList<FlyEffectData> m_effectList = new LinkedList<FlyEffectData>();
    LinkedList<FlyEffectData> m_freeEffectList = new LinkedList<FlyEffectData>();

    public FlyEffectManager()
    {
        if(Singleton == null)
        {
            Singleton = this;
            OnCreate();
        }
        else
        {
            throw new System.Exception();
        }
    }

    public static FlyEffectManager Singleton { get; private set; }

    public void Update()
    {
        // At most one expired effect is recycled per call; the break is required because removing
        // from the list being enumerated would invalidate the foreach.
        foreach (FlyEffectData d in m_effectList)
        {
            if(Timer.GetRealTimeSinceStartUp() > d.lifeEndTime)
            {
                m_freeEffectList.AddLast(d);
                d.sprite.gameObject.SetActive(false);
                m_effectList.Remove(d);
                break;
            }
        }
    }

    public void OnCreate()
    {
        m_effectSample = GameObject.Find("FlyEffect");
    }

    private FlyEffectData GetFreeFlyEffect()
    {
        if (m_freeEffectList.Count != 0)
        {
            FlyEffectData result = m_freeEffectList.Last.Value;
            m_freeEffectList.RemoveLast();
            return result;
        }
        else
        {
            FlyEffectData result;
            result = new FlyEffectData();
            // Clones go under the sample's parent with unit scale, and each keeps its sprite and
            // tween references for reuse.
            GameObject clone = Object.Instantiate(m_effectSample) as GameObject;
            clone.transform.parent = m_effectSample.transform.parent;
            clone.transform.localScale = Vector3.one;
            result.sprite = clone.GetComponent<UISprite>();
            result.posTweener = clone.GetComponent<TweenPosition>();
            return result;
        }
    }

    public void AddFlyEffect(FlyEffectCase flyCase, string name, Vector2 from, Vector2 to, float duration)
    {
        // Only the OPEN_BALL_CONTAINER case spawns an effect; other cases are ignored.
        if(flyCase == FlyEffectCase.OPEN_BALL_CONTAINER)
        {
            FlyEffectData data = GetFreeFlyEffect();
            data.sprite.gameObject.SetActive(true);
            data.sprite.spriteName = name;
            data.posTweener.from = from;
            data.posTweener.to = to;
            data.posTweener.ResetToBeginning();
            data.posTweener.Play(true);
            data.posTweener.duration = duration;
            data.lifeEndTime = Timer.GetRealTimeSinceStartUp() + duration;
            m_effectList.AddLast(data);
        }
    }
}

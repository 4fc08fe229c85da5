/// <summary>
/// One pooled fly effect of FlyEffectManager.
/// </summary>
public class FlyEffectData
{
    public UISprite sprite;
    public TweenPosition posTweener;
    public float lifeEndTime;
}

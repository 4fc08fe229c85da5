/// <summary>
/// Bag panel on the map. The map heart window slides its side buttons out before showing it, and
/// hide slides them back.
/// </summary>
public class UIInventory : ScenePanel<UIInventory>
{
    public override void hide()
    {
        base.hide();
        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().ShowStoreAndMailBtn();
    }
}

using UnityEngine;

/// <summary>
/// A stage number on the 3D map: one MeshAtlas digit per child, the leftmost first; unused digits hide.
/// </summary>
public class StageNumber3D : MonoBehaviour
{
    public string m_prefix = "Digi_";

    public void SetStageNumber(int num)
    {
        string text = num.ToString();
        MeshAtlas[] digits = GetComponentsInChildren<MeshAtlas>(true);
        for (int i = 0; i < digits.Length; ++i)
        {
            digits[i].gameObject.SetActive(i < text.Length);
            if (i < text.Length)
            {
                digits[i].spriteName = m_prefix + text[i];
            }
        }
    }
}

/*
 * Holds stage unlock data, an item count and usage kind; clear resets only the usage.
 */
using UnityEngine;

//ステージ解禁情報
public class UnlockStageData
{
	public int					m_unlockItemNum;
	public UnlockUseage			m_useage = UnlockUseage.none;

	public UnlockStageData()
	{
	}
	public void clear()
	{
		m_useage = UnlockUseage.none;
	}
}

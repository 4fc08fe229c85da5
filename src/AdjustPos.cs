/*
 * Component holding one Inspector-hidden boolean, m_isChanged, which starts false.
 */
using UnityEngine;

public class AdjustPos : MonoBehaviour
{
    [HideInInspector]    
    public bool m_isChanged = false;
}

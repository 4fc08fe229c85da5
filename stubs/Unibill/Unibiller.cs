// Stand-in for the Unibill billing plugin (Unibiller). Nothing has been bought here, so a restore
// restores nothing. src reads no purchase, so there is no way to set one.
using UnityEngine;

public static class Unibiller
{
    public static void restoreTransactions()
    {
        Debug.Log("Unibill: no transactions to restore");
    }
}

// Stand-in for the store's billing: every purchase fails, so nothing is unlocked.
using System;
using UnityEngine;

public class InAppPurchaser : MonoBehaviour
{
    private static InAppPurchaser instance;

    public static InAppPurchaser GetInstance()
    {
        if (!instance)
        {
            instance = FindObjectOfType<InAppPurchaser>();
        }
        return instance;
    }

    public void BuyNonConsumable()
    {
        Console.WriteLine("[store] purchase failed: not paid");
    }
}

// Stand-in for the Flurry analytics plug-in: a purchase event is printed.
using System.Collections.Generic;
using UnityEngine;

public class FlurryStat
{
    public static void LogPurchase(float price, string currency, Dictionary<string, object> param)
    {
        string text = "";
        foreach (KeyValuePair<string, object> kv in param)
        {
            text += " " + kv.Key + "=" + kv.Value;
        }
        Debug.Log("[Flurry] purchase " + price + " " + currency + text);
    }
}

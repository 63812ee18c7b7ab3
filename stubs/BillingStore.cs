// Stand-in for the device's billing service, the app store that PurchaseManager asks. It answers
// unpaid: no prices, and every purchase fails. Only a test's own call (AnswerPaid) makes it answer
// prices and paid purchases.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class BillingStore
{
    static string[] prices;
    static string currency;

    /// <summary>Host side: every product a purchase was asked for.</summary>
    public static readonly List<string> purchases = new List<string>();

    /// <summary>For a test only: until the host resets, the store answers these prices and every purchase paid.</summary>
    public static void AnswerPaid(string[] productPrices, string priceCurrency)
    {
        prices = productPrices;
        currency = priceCurrency;
    }

    /// <summary>Calls back with the products' prices and currency only when the store answers.</summary>
    public static void RequestPrices(string[] productIds, Action<string[], string> onPrices)
    {
        Debug.Log("Store: prices asked for " + string.Join(", ", productIds) + (prices == null ? ", no answer" : ""));
        if (prices != null)
            onPrices(prices, currency);
    }

    public static void Purchase(string productId, Action<string, bool> onResult)
    {
        purchases.Add(productId);
        bool paid = prices != null;
        Debug.Log("Store: purchase of " + productId + (paid ? " paid" : " failed"));
        onResult(productId, paid);
    }

    internal static void Reset()
    {
        prices = null;
        currency = null;
        purchases.Clear();
    }
}

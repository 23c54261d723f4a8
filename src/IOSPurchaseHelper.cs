/*
 * Runs IapPurchase's static coroutines on a MonoBehaviour, because only a MonoBehaviour can start
 * coroutines, and sets status flags around them that callers poll. InitIapUtil starts
 * initialization and a loop that, every 2 seconds, queries the Google billing inventory when
 * RequestIapProductList has asked for it. The loop keeps going until RequestIapProdectListSuc
 * marks the product list as received.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IOSPurchaseHelper : MonoBehaviour {

    static private IOSPurchaseHelper m_instance;

    static private readonly float CHECK_INTERVAL = 3 * 60;

    static private bool m_iap_init = false;
    /// <summary>
    /// Set by RequestIapProductList and cleared before each query, so one request leads to at most
    /// one inventory query.
    /// </summary>
    static private bool m_need_request = false;

    public void InitIapUtil()
    {
        StartCoroutine(InitIapUtilHelper());
        StartCoroutine(RequestProductList());
    }

    public void Purchase(string product_id, long instant_id = 0, long project_id = 0, bool retry = false, 
        int uid = 0, long gem_seq = 0, int gem_num = -1)
    {
        StartCoroutine(PurchaseHelper(product_id, instant_id, project_id, retry, uid, gem_seq, gem_num));
    }

    /// <summary>
    /// The flag is cleared before the inner coroutine and set after it, so GetLastPurchaseStatus
    /// reads false while a purchase is running.
    /// </summary>
    IEnumerator PurchaseHelper(string product_id, long instant_id = 0, long project_id = 0, bool retry = false,
                                            int uid = 0, long gem_seq = 0, int gem_num = -1)
    {
        IapPurchase.m_last_purchase_over = false;
        yield return StartCoroutine(IapPurchase.Purchase(product_id, instant_id, project_id, retry, uid, gem_seq, gem_num));
        IapPurchase.m_last_purchase_over = true;
    }

    IEnumerator InitIapUtilHelper()
    {
        IapPurchase.m_init_over = false;
        yield return StartCoroutine(IapPurchase.InitIapUtil());
        IapPurchase.m_init_over = true;
    }

    IEnumerator RequestProductList()
    {
        // Ends once RequestIapProdectListSuc sets m_iap_init, after which requests are no longer
        // served. If the flag is already set when started, the loop never runs.
        while (!m_iap_init)
        {
            if (m_need_request)
            {
                m_need_request = false;
                if (Prime31.GoogleIAB.isBillingSupported())
                {
                    Prime31.GoogleIAB.queryInventory(IapUtil.m_real_product_id);
                }
            }
            yield return new WaitForSeconds(2);
        }
    }

    static public void RequestIapProductList()
    {
        m_need_request = true;
    }

    static public void RequestIapProdectListSuc()
    {
        m_iap_init = true;
    }

    /// <summary>
    /// m_is_delay_purchasing is true only while the delayed resend of a stored purchase is running.
    /// </summary>
    public IEnumerator CheckExceptionPurchase(IapGem iap_gem)
    {
        IapPurchase.m_is_delay_purchasing = true;
        yield return StartCoroutine(IapPurchase.DelayServerPuchase(iap_gem));
        IapPurchase.m_is_delay_purchasing = false;
    }

}

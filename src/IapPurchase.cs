/*
 * Takes an in-app gem purchase from the store step to server confirmation, and keeps an encrypted
 * local record so an unconfirmed purchase can be resent later. Purchase waits for the store
 * callbacks, then writes the purchase to iap_info.txt under its token with step SEND_SERVER_BEGIN.
 * It posts the purchase to the server and removes the record on success or on certain error codes.
 * DelayServerPuchase later reads the first stored record and resends it. Static fields hold the
 * current transaction, step and last error code, shared by the coroutines and the store callbacks.
 * The Async* entry points run coroutines on the manager object's IOSPurchaseHelper.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using Prime31;

public class IapPurchase
{
    /// <summary>
    /// Progress of a purchase. Its int value is written into the local record's step field, and
    /// DelayServerPuchase resends only records still at SEND_SERVER_BEGIN.
    /// </summary>
    public enum IAP_PURCHASE_STEP
    {
        SEND_APPLE_BEGIN = 0,
        SEND_APPLE_END,
        SEND_SERVER_BEGIN,
        SEND_SERVER_END,
    }

    public static bool m_is_delay_purchasing = false;

    /// <summary>
    /// Last outcome code of a purchase or init attempt. Purchase sets a nonzero code up front and
    /// replaces it at each phase it reaches. After a purchase, only server confirmation resets it
    /// to 0.
    /// </summary>
    static int m_error_code;
    static IAP_PURCHASE_STEP m_purchase_step;
    /// <summary>
    /// Store transaction of the latest purchase. A retry, or a platform without a store step, sends
    /// whatever this still holds.
    /// </summary>
    static GooglePurchase m_cur_transaction;
    /// <summary>
    /// Both flags are toggled by IOSPurchaseHelper around the init and purchase coroutines, and are
    /// read back through GetInitOver and GetLastPurchaseStatus.
    /// </summary>
    public static bool m_init_over = false;
    public static bool m_last_purchase_over = false;
    /// <summary>
    /// True only while Purchase waits for the reply to its own server request.
    /// </summary>
    static bool m_is_regular_sending = false;

    public static bool IsRegularSending
    {
        get { return m_is_regular_sending; }
        set { m_is_regular_sending = value; }
    }

    /// <summary>
    /// Finds the IOSPurchaseHelper on the manager object, adding one if absent, and starts the
    /// delayed resend on it. iap_gem receives the confirmed gem count if the resend succeeds.
    /// </summary>
    public static void AsyncDelayPurchase(IapGem iap_gem)
    {
        IOSPurchaseHelper ioshelper = Manager.GetManagerObj().GetComponent<IOSPurchaseHelper>();
        if (ioshelper == null)
        {
            ioshelper = Manager.GetManagerObj().AddComponent<IOSPurchaseHelper>();
        }
        ioshelper.StartCoroutine(ioshelper.CheckExceptionPurchase(iap_gem));
    }

    /// <summary>
    /// Reports a confirmed purchase. It first sends the per-bundle tracking action, then a price
    /// derived from the gem count, always with currency USD.
    /// </summary>
    static void LogPurchaseEvent(int gem_num)
    {
        trackPurchase(gem_num);

        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("gems", gem_num);
        string currency = "USD";
        float price = IapUtil.RealGemsToPrice(gem_num);

        FlurryStat.LogPurchase(price, currency, dict);

        UnityEngine.Debug.LogError("LogPurchaseEvent success " + gem_num);
    }

    /// <summary>
    /// Writes the same delayed-resend outcome line to the operate log, the CB log and over UDP. The
    /// error code is included only on failure.
    /// </summary>
    static void LogGemRechargeOperation(long productId, bool isSuccess, int failedErrorCode)
    {
        UnityEngine.Debug.LogError("LogGemRechargeOperation " + isSuccess);
        if (isSuccess)
        {
            LogManager.DebugLog("[IAP_TRACK] Dekay Server purchase successfully");
            LogUtil.OperateLog("[IAP_TRACK] Delay PURCHASE_SUCCESS:" + productId);

            LogManager.CBLog(CB_LOG_TYPE.IAP, "[IAP_TRACK] Delay PURCHASE_SUCCESS:" + productId);
            UDPSender.sendMessage("[IAP_TRACK] Delay PURCHASE_SUCCESS:" + productId);

        }
        else
        {
            LogManager.DebugLog("[IAP_TRACK] Delay server purchase failed");
            LogUtil.OperateLog("[IAP_TRACK] Delay PURCHASE_SERVER_ERROR:" + productId + ",  error_code : " + failedErrorCode);

            LogManager.CBLog(CB_LOG_TYPE.IAP, "[IAP_TRACK] Delay PURCHASE_SERVER_ERROR:" + productId + ",  error_code : " + failedErrorCode);
            UDPSender.sendMessage("[IAP_TRACK] Delay PURCHASE_SERVER_ERROR:" + productId + ",  error_code : " + failedErrorCode);

        }
    }

    static public int GetLastErrorCode()
    {
        return m_error_code;
    }

    /// <summary>
    /// Purchase checks the same condition first and exits with 10102 when it fails.
    /// </summary>
    static public bool CanPurchase()
    {
        return IapUtil.IsProductListValid();
    }

    /// <summary>
    /// Same find-or-add of the helper as the other Async methods. The helper then starts both
    /// initialization and the product-list polling loop.
    /// </summary>
    static public void AsyncInitIapUtil()
    {
        IOSPurchaseHelper ioshelper = Manager.GetManagerObj().GetComponent<IOSPurchaseHelper>();
        if (ioshelper == null)
        {
            ioshelper = Manager.GetManagerObj().AddComponent<IOSPurchaseHelper>();
        }
        ioshelper.InitIapUtil();
    }

    static public bool GetInitOver()
    {
        return m_init_over;
    }

    static public IEnumerator InitIapUtil()
    {
        m_error_code = 0;

        // Returns at once when the product list is already valid.
        if (!IapUtil.IsProductListValid())
        {
            // Captured by both callbacks, so a write from a callback ends the wait loop below: 1
            // on success, -1 on failure, 0 while nothing has arrived.
            int has_init_finish = 0;
            IapUtil.receivedEventCallBack = delegate (List<object> purchases, List<object> skus)
            {
                Debug.Log("[purchases:]" + skus);
                has_init_finish = 1;
            };
            IapUtil.receivedFailEventCallBack = delegate (string error)
            {
                has_init_finish = -1;
            };

            IapUtil.Init();

            // realtimeSinceStartup ignores timeScale, so the 15-second limit holds even while the
            // game is paused.
            float apple_end_time = UnityEngine.Time.realtimeSinceStartup + 15;

            while (UnityEngine.Time.realtimeSinceStartup < apple_end_time && has_init_finish == 0)
            {
                yield return null;
            }

            // Only an explicit failure exits here. A timeout leaves the flag at 0 and continues
            // the same way as success.
            if (has_init_finish == -1)
            {
                yield break;
            }
            m_error_code = 0;
        }
    }

    /// <summary>
    /// Runs in three phases: store purchase (skipped when retry is true), local record, then server
    /// confirmation. Each early exit leaves m_error_code at the code of the phase reached, for
    /// GetLastErrorCode to report.
    /// </summary>
    static public IEnumerator Purchase(string product_id, long instant_id = 0, long project_id = 0, bool retry = false,
                                            int uid = 0, long gem_seq = 0, int gem_num = -1)
    {
        LogUtil.OperateLog("[IAP_TRACK]buy item:" + product_id + ", instant_id:" + instant_id + ", project_id:" + project_id);

        LYUtil.TrackMATAction(57);

        UnityEngine.Debug.LogError("[IAP]Purchase id" + product_id + "instant_id" + instant_id + "project_id" + project_id);

        // Set before the product-list check so that exiting on an invalid list leaves this code.
        m_error_code = 10102;

        if (!IapUtil.IsProductListValid())
            yield break;

        Hashtable param = new Hashtable();
        // When retry is set, or on a platform other than the two below, no store purchase is made.
        // The transaction already held in m_cur_transaction goes to the server phase.
        if (!retry)
        {
            //Apple内购环节测试环境
            if (UnityEngine.Application.platform == RuntimePlatform.OSXEditor)
            {
                m_purchase_step = IAP_PURCHASE_STEP.SEND_APPLE_END;
                string packageName = TimerManager.GameTime().ToString() + uid;
                string purchase_token = "editor-test" + TimerManager.GameTime().ToString();
                Dictionary<string, object> dic = new Dictionary<string, object>()
                {
                    {"productId", product_id},
                    {"packageName", packageName},
                    {"purchaseToken", purchase_token}
                };
                m_cur_transaction = new GooglePurchase(dic);
                yield return new WaitForSeconds(2);
            }
            //内购环节正式环境
            else if (UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                // A new purchase is refused with 12045 while the local file holds any record,
                // meaning a purchase not yet confirmed or cleared. A read or decrypt error is only
                // logged and leaves iap_json null for the check.
                string file_path = GetLocalDataPath();
                if (File.Exists(file_path))
                {
                    JSONObject iap_json = null;
                    try
                    {
                        string en_user_info = CFileUtil.LoadFile(file_path);
                        en_user_info = DecryptUserInfo(en_user_info);
                        iap_json = new JSONObject(en_user_info);
                    }
                    catch (System.Exception e)
                    {
                        if (e != null && e.StackTrace != null)
                        {
                            Debug.LogError(e.StackTrace);
                        }
                        else
                        {
                            Debug.LogError("Unknow Exception!");
                        }
                    }

                    if (JSONObject.IsObject(iap_json) && iap_json.keys_count > 0)
                    {
                        m_error_code = 12045;
                        yield break;
                    }
                }

                int apple_result = 0;
                m_purchase_step = IAP_PURCHASE_STEP.SEND_APPLE_BEGIN;

                // The store callbacks talk to this coroutine through apple_result: 1 means
                // success, -1 means failure. A failure message containing "User canceled" changes
                // the code from 10104 to 10110.
                IapUtil.purchaseFailedCallBack = delegate (string error)
                {
                    UnityEngine.Debug.LogError("[IAP_TRACK]error:" + error);
                    m_error_code = 10104;
                    apple_result = -1;
                    if (error.Contains("User canceled"))
                    {
                        m_error_code = 10110;
                    }

                    LogUtil.OperateLog("[IAP_TRACK]purchaseFailedCallBack:" + error);
                    LogUtil.OperateLog("[IAP_TRACK]PURCHASE_APPLE_ERROR:" + product_id);

                    LYUtil.TrackMATAction(59);
                };

                // The transaction is kept in the static field because the server phase reads it
                // after the wait ends.
                IapUtil.purchaseSuccessCallBack = delegate (object transaction)
                {
                    UnityEngine.Debug.LogError("[IAP_TRACK]consumeSuccessCallBack2");
                    m_purchase_step = IAP_PURCHASE_STEP.SEND_APPLE_END;

                    m_cur_transaction = (GooglePurchase)transaction;
                    apple_result = 1;
                    LogUtil.OperateLog("[IAP_TRACK]purchaseSuccessCallBack:" + m_cur_transaction.productId + ",order_id:" + m_cur_transaction.orderId);
                };

                // The second argument joins the two ids with an underscore. For example,
                // instant_id 12 and project_id 34 give "12_34".
                IapUtil.Purchase(product_id, (instant_id.ToString() + "_" + project_id.ToString()));

                // Waits up to 600 real seconds. A timeout leaves apple_result at 0, which exits
                // below like a failure but with the error code still 10102.
                float apple_end_time = UnityEngine.Time.realtimeSinceStartup + 600;
                while (UnityEngine.Time.realtimeSinceStartup < apple_end_time && apple_result == 0)
                {
                    UnityEngine.Debug.LogError("[IAP_TRACK]apple_result =" + apple_result);
                    yield return null;
                }

                if (apple_result != 1)
                {
                    UnityEngine.Debug.LogError("[IAP_TRACK]apple_result =" + apple_result);
                    yield break;
                }
            }
        }

        UnityEngine.Debug.LogError("[IAP_TRACK]send to service");
        int server_result = 0;
        m_purchase_step = IAP_PURCHASE_STEP.SEND_SERVER_BEGIN;

        // Snapshot of the purchase that is both stored locally and sent. Transaction id, receipt
        // and purchase token all take the store's purchase token, which also becomes the record's
        // key.
        IapLocalBrief ilb;
        ilb = default(IapLocalBrief);

        ilb.user_id = uid;
        ilb.m_seq_no = gem_seq;
        ilb.m_promotion_id = instant_id;
        ilb.m_project_id = project_id;

        ilb.m_transaction_id = m_cur_transaction.purchaseToken;
        // A positive gem_num from the caller wins. The default -1, or 0, falls back to the
        // product's gem count; for example, gem_num -1 uses IapUtil.GetGemByProductId.
        ilb.m_gem_num = gem_num > 0 ? gem_num : IapUtil.GetGemByProductId(m_cur_transaction.productId);
        ilb.m_product_id = m_cur_transaction.productId;
        ilb.m_receipt = m_cur_transaction.purchaseToken;
        // 10105 goes into the record and remains the result if the server never replies.
        m_error_code = 10105;
        ilb.m_error_code = m_error_code;
        ilb.m_step = (int)m_purchase_step;
        ilb.m_is_retry = retry;

        ilb.m_purchase_token = m_cur_transaction.purchaseToken;
        ilb.m_package_name = m_cur_transaction.packageName;
        // An empty or missing order id marks the purchase as sandbox (1), and is stored as an
        // empty string.
        ilb.m_sand_box = string.IsNullOrEmpty(m_cur_transaction.orderId) ? 1 : 0;
        ilb.m_orderId = string.IsNullOrEmpty(m_cur_transaction.orderId)? string.Empty : m_cur_transaction.orderId;
        ilb.m_is_subscript = IapUtil.IsSubScriptProduct(ilb.m_product_id);
        // Recorded with step SEND_SERVER_BEGIN before the request is sent. If the reply never
        // arrives or the app stops, the record remains for DelayServerPuchase to resend.
        RecordLocalData(ilb);

        IsRegularSending = true;

        NetReq mdnp = ServerPurchase(ilb);

        NetSocketProtocol.AddRequest(mdnp);

        // Waits up to 120 real seconds. server_result only marks that a reply arrived, so it stays
        // 0 only on timeout and triggers the timeout log.
        float server_end_time = UnityEngine.Time.realtimeSinceStartup + 120;
        while (UnityEngine.Time.realtimeSinceStartup < server_end_time)
        {
            if (mdnp.isDone)
            {
                server_result = -1;
                if (mdnp.m_err_code == 0)
                {
                    ServerPurchaseSucCallBack(ilb);
                        
                }
                else
                {
                    // Codes 30001, 31009 and 31100 to 31199 discard the local record. Any other
                    // error code keeps it, so the delayed resend can try again.
                    if (mdnp.m_err_code == 30001 || mdnp.m_err_code == 31009 || 
                        (mdnp.m_err_code >= 31100 && mdnp.m_err_code <= 31199))
                    {
                        DeleteLocalData(ilb);
                    }
                    ServerPurchaseFailCallBack(ilb);
                }
                break;
            }
            yield return null;
        }

        IsRegularSending = false;

        if (server_result == 0)
        {
            LogUtil.OperateLog("[IAP_TRACK]purchase svr timeout");
        }
    }
    
    /// <summary>
    /// ilb is a struct copy, so the step change stays local; the record is found by transaction id
    /// alone. This is the only place a purchase resets m_error_code to 0.
    /// </summary>
    static void ServerPurchaseSucCallBack(IapLocalBrief ilb)
    {
        m_purchase_step = IAP_PURCHASE_STEP.SEND_SERVER_END;
        ilb.m_step = (int)m_purchase_step;
        DeleteLocalData(ilb);

        m_error_code = 0;
        LogManager.DebugLog("server purchase successfully");
        LogUtil.OperateLog("[IAP_TRACK]PURCHASE_SUCCESS:" + ilb.m_product_id);
        LogPurchaseEvent(ilb.m_gem_num);
    }

    static void ServerPurchaseFailCallBack(IapLocalBrief ilb)
    {
        LogManager.DebugLog("server purchase failed");
        LogUtil.OperateLog("[IAP_TRACK]PURCHASE_SERVER_ERROR:" + ilb.m_product_id);
    }

    /// <summary>
    /// Builds the delayed-resend request. Subscription products go to iap_subscription with their
    /// own fields; all others go to operate_gem_recharge with FillNetParam's fields.
    /// </summary>
    static NetReq PostPurchase(IapLocalBrief ilb)
    {
        if (!ilb.m_is_subscript)
        {
            NetReq mdnp = new NetReq(Const.s_iap_url, "operate_gem_recharge");

            FillNetParam(ref mdnp, ilb);

            return mdnp;
        }
        else
        {
            NetReq mdnp = new NetReq(Const.s_iap_url, "iap_subscription");

            mdnp.AddParam("key0", ilb.m_gem_num.ToString());
            mdnp.AddParam("key1", ilb.m_project_id.ToString());
            mdnp.AddParam("purchase_token", ilb.m_purchase_token);
            mdnp.AddParam("package_name", ilb.m_package_name);
            mdnp.AddParam("subscription_id", ilb.m_product_id);
            mdnp.AddParam("order_id", ilb.m_orderId);

            return mdnp;
        }
    }

    /// <summary>
    /// Handles only the first key of the stored object per call, so several pending records need
    /// several calls.
    /// </summary>
    static public IEnumerator DelayServerPuchase(IapGem iap_gem)
    {
        string file_path = GetLocalDataPath();
        if (File.Exists(file_path))
        {
            JSONObject iap_json = null;
            try
            {
                string en_user_info = CFileUtil.LoadFile(file_path);
                en_user_info = DecryptUserInfo(en_user_info);
                iap_json = new JSONObject(en_user_info);
            }
            catch (System.Exception e)
            {
                if (e != null && e.StackTrace != null)
                {
                    Debug.LogError(e.StackTrace);
                }
                else
                {
                    Debug.LogError("Unknow Exception!");
                }
            }

            // A file that doesn't parse to a JSON object is deleted and nothing is sent.
            if (!JSONObject.IsObject(iap_json))
            {
                CFileUtil.DeleteFile(file_path);
                iap_json = new JSONObject(JSONObject.Type.OBJECT);
                yield break;
            }
            else
            {
                LogManager.DebugLog("delay server purchase valid json. count = " + iap_json.keys_count);
                if (iap_json.keys_count > 0)
                {
                    string transaction = iap_json.keys[0];

                    IapLocalBrief ilb;
                    ilb = default(IapLocalBrief);

                    // A record that fails to parse, or whose step is not SEND_SERVER_BEGIN, stays
                    // in the file and nothing is sent.
                    if (!ParseIapLocal(iap_json[transaction], ref ilb))
                    {
                        yield break;
                    }

                    LogManager.DebugLog("purchase " + transaction + " ; json: " + iap_json[transaction].ToString());

                    if (ilb.m_step != (int)IAP_PURCHASE_STEP.SEND_SERVER_BEGIN)
                    {
                        yield break;
                    }

                    NetReq mdnp = PostPurchase(ilb);

                    //send到server验证购买结果
                    int server_result = 0;
                    NetSocketProtocol.AddRequest(mdnp);
                   
                    // Waits up to 15 real seconds here, against 120 in Purchase. A timeout leaves
                    // server_result 0, logs a failed recharge and keeps the record.
                    float server_end_time = UnityEngine.Time.realtimeSinceStartup + 15;
                    while (true)
                    {
                        if (UnityEngine.Time.realtimeSinceStartup > server_end_time)
                            break;

                        if (mdnp.isDone)
                        {
                            if (mdnp.m_err_code == 0)
                            {
                                server_result = 1;
                            }
                            else
                            {
                                server_result = -1;
                            }
                            break;
                        }
                        yield return null;
                    }
                    LogGemRechargeOperation(ilb.m_project_id, server_result == 1, mdnp.m_err_code);

                    if (server_result == -1)
                    {
                        LogManager.DebugLog("iap delay purchase failed:" + mdnp.m_err_code);
                        // A positive error code other than 10000 drops the record. 10000 or a
                        // negative code keeps it for another try.
                        if (mdnp.m_err_code > 0 && mdnp.m_err_code != 10000)
                        {
                            DeleteLocalData(ilb);
                        }
                        yield break;
                    }
                    else if (server_result == 1)
                    {
                        LogManager.DebugLog("iap delay purchase successfully");

                        LogUtil.OperateLog("[IAP_TRACK]iap delay purchaseSuccessCallBack:" + ilb.m_product_id + ",order_id:" + ilb.m_orderId);


                        // Hands the confirmed gem count back to the caller through its IapGem.
                        iap_gem.m_gem_num = ilb.m_gem_num;
                        DeleteLocalData(ilb);

                        LogPurchaseEvent(ilb.m_gem_num);
                        yield break;
                    }
                    else
                    {
                        yield break;
                    }
                }

            }
        }
    }

    /// <summary>
    /// Same request as PostPurchase, except that the non-subscription method is gem_recharge.
    /// </summary>
    static NetReq ServerPurchase(IapLocalBrief ilb)
    {
        UnityEngine.Debug.LogError("[IAP_TRACK]ServerPurchase");
        if (!ilb.m_is_subscript)
        {
            NetReq mdnp = new NetReq(Const.s_iap_url, "gem_recharge");

            FillNetParam(ref mdnp, ilb);

            return mdnp;
        }
        else
        {
            NetReq mdnp = new NetReq(Const.s_iap_url, "iap_subscription");

            mdnp.AddParam("key0", ilb.m_gem_num.ToString());
            mdnp.AddParam("key1", ilb.m_project_id.ToString());
            mdnp.AddParam("purchase_token", ilb.m_purchase_token);
            mdnp.AddParam("package_name", ilb.m_package_name);
            mdnp.AddParam("subscription_id", ilb.m_product_id);
            mdnp.AddParam("order_id", ilb.m_orderId);

            return mdnp;
        }
    }

    static public void AsyncPurchase(string product_id, long instant_id = 0, long project_id = 0, bool retry = false,
                                    int uid = 0, long gem_seq = 0, int gem_num = -1)
    {
        IOSPurchaseHelper ioshelper = Manager.GetManagerObj().GetComponent<IOSPurchaseHelper>();
        if (ioshelper == null)
        {
            ioshelper = Manager.GetManagerObj().AddComponent<IOSPurchaseHelper>();
        }
        ioshelper.Purchase(product_id, instant_id, project_id, retry, uid, gem_seq, gem_num);
    }

    static public bool GetLastPurchaseStatus()
    {
        return m_last_purchase_over;
    }

    /// <summary>
    /// The positional keys carry gem count, sequence number, transaction id, promotion id and
    /// project id; key2 is always "0". A null order id is sent as an empty string.
    /// </summary>
    static void FillNetParam(ref NetReq mdnp, IapLocalBrief ilb)
    {
        mdnp.AddParam("key0", ilb.m_gem_num.ToString());
        mdnp.AddParam("key1", ilb.m_seq_no.ToString());
        mdnp.AddParam("key2", 0.ToString());
        mdnp.AddParam("key3", ilb.m_transaction_id);
        mdnp.AddParam("key4", ilb.m_promotion_id.ToString());
        mdnp.AddParam("key5", ilb.m_project_id.ToString());
        mdnp.AddParam("purchase_token", ilb.m_purchase_token);
        mdnp.AddParam("item_id", ilb.m_product_id);
        mdnp.AddParam("user_id", ilb.user_id.ToString());
        mdnp.AddParam("package_name", ilb.m_package_name);
        mdnp.AddParam("is_sand_box", ilb.m_sand_box.ToString());
        string order_id = string.Empty;
        if (ilb.m_orderId != null)
            order_id = ilb.m_orderId;
        mdnp.AddParam("orderId", order_id);
    }

    static string EncryptUserInfo(string en_user_info)
    {
        return ExternalLib.EncryptString(en_user_info);
    }

    static string DecryptUserInfo(string de_user_info)
    {
        return ExternalLib.DecryptString(de_user_info);
    }

    /// <summary>
    /// Rewrites the file with every record except the one keyed by ilb.m_transaction_id. A missing
    /// file, or contents that are not a JSON object, end with an empty object being written. The
    /// file is saved again if it is still absent after the first save. Any exception is logged and
    /// stops the rewrite.
    /// </summary>
    static void DeleteLocalData(IapLocalBrief ilb)
    {
        try
        {
            string file_path = GetLocalDataPath();
            JSONObject de_json = new JSONObject(JSONObject.Type.OBJECT);

            if (File.Exists(file_path))
            {
                string en_user_info = string.Empty;
                en_user_info = CFileUtil.LoadFile(file_path);
                en_user_info = DecryptUserInfo(en_user_info);

                JSONObject json = new JSONObject(en_user_info);
                if (!JSONObject.IsObject(json))
                {
                    CFileUtil.DeleteFile(file_path);
                    json = new JSONObject(JSONObject.Type.OBJECT);
                }
                else
                {
                    for (int i = 0, imax = json.keys_count; i < imax; i++)
                    {
                        string j = json.keys[i];
                        if (ilb.m_transaction_id != j)
                        {
                            de_json.SetField(j, json[j]);
                        }
                    }
                }
            }

            string en_json = EncryptUserInfo(de_json.ToString());
            CFileUtil.SaveFile(file_path, en_json);
            if (!File.Exists(file_path))
            {
                CFileUtil.SaveFile(file_path, en_json);
            }
        }
        catch (System.Exception e)
        {
            if (e != null && e.StackTrace != null)
            {
                Debug.LogError(e.StackTrace);
            }
            else
            {
                Debug.LogError("Unknow Exception!");
            }
        }
    }

    /// <summary>
    /// Adds or replaces the record under ilb.m_transaction_id, so recording the same token twice
    /// keeps one entry. A missing file, or contents that are not a JSON object, start from an empty
    /// object. Errors are only logged.
    /// </summary>
    public static void RecordLocalData(IapLocalBrief ilb)
    {
        try
        {
            string file_path = GetLocalDataPath();
            string en_user_info = string.Empty;
            if (File.Exists(file_path))
            {
                en_user_info = CFileUtil.LoadFile(file_path);
                en_user_info = DecryptUserInfo(en_user_info);
            }

            JSONObject iap_json = new JSONObject(en_user_info);
            if (!JSONObject.IsObject(iap_json))
            {
                CFileUtil.DeleteFile(file_path);
                iap_json = new JSONObject(JSONObject.Type.OBJECT);
            }

            JSONObject json_iap = GetJsonFromIapLocal(ilb);
            iap_json.SetField(ilb.m_transaction_id, json_iap);

            string en_json = EncryptUserInfo(iap_json.ToString());
            CFileUtil.SaveFile(file_path, en_json);
            if (!File.Exists(file_path))
            {
                CFileUtil.SaveFile(file_path, en_json);
            }

            LogManager.DebugLog("record iap record : " + file_path);

            LogManager.DebugLog("record iap json : " + iap_json.ToString());
        }
        catch (System.Exception e)
        {
            if (e != null && e.StackTrace != null)
            {
                Debug.LogError(e.StackTrace);
            }
            else
            {
                Debug.LogError("Unknow Exception!");
            }
        }
    }

    /// <summary>
    /// Returns the record under the last key, encrypted again. It returns an empty string when
    /// there is no file, no record or an error.
    /// </summary>
    public static string GetRecentLocalIap()
    {
        string recent_iap = string.Empty;
        try
        {
            string file_path = GetLocalDataPath();

            if (File.Exists(file_path))
            {
                string en_user_info = string.Empty;
                en_user_info = CFileUtil.LoadFile(file_path);
                en_user_info = DecryptUserInfo(en_user_info);

                JSONObject json = new JSONObject(en_user_info);
                if (JSONObject.IsObject(json) && json.keys_count > 0)
                {
                    JSONObject recent_json = json[json.keys[json.keys_count - 1]];
                    recent_iap = EncryptUserInfo(recent_json.ToString());
                }
            }
        }
        catch (System.Exception e)
        {
            if (e != null && e.StackTrace != null)
            {
                Debug.LogError(e.StackTrace);
            }
            else
            {
                Debug.LogError("Unknow Exception!");
            }
        }

        return recent_iap;
    }

    /// <summary>
    /// Field names here are the ones ParseIapLocal reads back. game_time is the current game time,
    /// not a field of ilb.
    /// </summary>
    static JSONObject GetJsonFromIapLocal(IapLocalBrief ilb)
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.SetField("game_time", new JSONObject(TimerManager.GameTime()));
        json.SetField("user_id", new JSONObject(ilb.user_id));
        json.SetField("seq_no", new JSONObject(ilb.m_seq_no));
        json.SetField("gem_num", new JSONObject(ilb.m_gem_num));
        json.SetField("product_id", JSONObject.StringJson(ilb.m_product_id));
        json.SetField("transaction_id", JSONObject.StringJson(ilb.m_transaction_id));
        json.SetField("receipt", JSONObject.StringJson(ilb.m_receipt));
        json.SetField("promotion_id", new JSONObject(ilb.m_promotion_id));
        json.SetField("project_id", new JSONObject(ilb.m_project_id));
        json.SetField("error_code", new JSONObject(ilb.m_error_code));
        json.SetField("step", new JSONObject(ilb.m_step));
        json.SetField("retry", new JSONObject(ilb.m_is_retry));
        json.SetField("package_name", JSONObject.StringJson(ilb.m_package_name));
        json.SetField("purchase_token", JSONObject.StringJson(ilb.m_purchase_token));
        json.SetField("sand_box", new JSONObject(ilb.m_sand_box));
        json.SetField("is_subscript", new JSONObject(ilb.m_is_subscript));
        json.SetField("orderId", JSONObject.StringJson(ilb.m_orderId));
        return json;
    }

    /// <summary>
    /// Value type, so each call it is passed to receives its own copy and changes made there don't
    /// reach the caller.
    /// </summary>
    public struct IapLocalBrief
    {
        public long m_time;
        public int user_id;
        public long m_seq_no;
        public int m_gem_num;
        public string m_product_id;
        public string m_transaction_id;
        public string m_receipt;
        public long m_promotion_id;
        public long m_project_id;
        public bool m_is_retry;
        public int m_error_code;
        public int m_step;
        public string m_amount;
        public int m_sand_box;
        public string m_purchase_token;
        public string m_package_name;
        public bool m_is_subscript;
        public string m_orderId;
    }

    /// <summary>
    /// Any exception while reading the fields makes this return false. orderId, sand_box and
    /// is_subscript are read only when present, and is_subscript defaults to false.
    /// </summary>
    static bool ParseIapLocal(JSONObject json, ref IapLocalBrief ilb)
    {
        if (JSONObject.IsValid(json))
        {
            try
            {
                ilb.m_time = json["game_time"].l;
                ilb.user_id = (int)json["user_id"].l;
                ilb.m_seq_no = json["seq_no"].l;
                ilb.m_gem_num = (int)json["gem_num"].l;
                ilb.m_product_id = json["product_id"].str;
                ilb.m_transaction_id = json["transaction_id"].str;
                ilb.m_receipt = json["receipt"].str;
                ilb.m_promotion_id = json["promotion_id"].l;
                ilb.m_project_id = json["project_id"].l;
                ilb.m_error_code = (int)json["error_code"].l;
                ilb.m_step = (int)json["step"].l;
                ilb.m_is_retry = json["retry"].b;
                ilb.m_package_name = json["package_name"].str;
                ilb.m_purchase_token = json["purchase_token"].str;
                if (json["orderId"] != null && json["orderId"].type != JSONObject.Type.NULL)
                    ilb.m_orderId = json["orderId"].str;
                if (json.HasField("sand_box"))
                {
                    ilb.m_sand_box = json["sand_box"].n1;
                }
                ilb.m_is_subscript = false;
                if (json.HasField("is_subscript"))
                {
                    ilb.m_is_subscript = json["is_subscript"].b;
                }
                return true;
            }
            catch (System.Exception e)
            {
                Debuger.LogError("Parse Error!");
                LogManager.DebugLog("Parse Iap Local Exception: " + e.Message);

                return false;
            }
        }

        LogManager.DebugLog("Parse Iap Local Not Valid ");
        return false;
    }

    static string GetLocalDataPath()
    {
        // One file under the persistent data path holds every pending record as a single encrypted
        // JSON object.
        return Util.GetPersistentDataPath() + "iap_info.txt";
    }

    /// <summary>
    /// Maps known bundle sizes to tracking actions. A count of 100 and any unlisted count share
    /// action 19.
    /// </summary>
    public static void trackPurchase(int currentBuyGemsNum)
    {
        UnityEngine.Debug.LogError("[trackPurchase currentBuyGemsNum]" + currentBuyGemsNum);
        switch (currentBuyGemsNum)
        {
            case 100:
                LYUtil.TrackMATAction(19);
                break;
            case 500:
                LYUtil.TrackMATAction(13);
                break;
            case 1100:
                LYUtil.TrackMATAction(14);
                break;
            case 2500:
                LYUtil.TrackMATAction(15);
                break;
            case 3750:
                LYUtil.TrackMATAction(16);
                break;
            case 7500:
                LYUtil.TrackMATAction(17);
                break;
            case 18000:
                LYUtil.TrackMATAction(18);
                break;
            default:
                LYUtil.TrackMATAction(19);
                break;
        }
    }
}

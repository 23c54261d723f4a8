/*
 * Runs in-app purchases end to end on Android against a test store and a test game server. The
 * constructor points persistent data at a temporary directory, marks the store unpaid, sets the
 * server's confirm code to 10000, clears the server's request log and waits for IAP init. Tests
 * then change GoogleIAB.paid and GameServer.s_confirm_code before buying. Results are read from
 * the last error code, the requests the server received, and the encrypted local record of a
 * pending purchase.
 */
using System;
using System.IO;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

public class IapTests : IDisposable
{
    readonly string m_dir;

    public IapTests()
    {
        Engine.Reset();
        m_dir = Directory.CreateTempSubdirectory("iap_test").FullName;
        Application.persistentDataPath = m_dir;
        Application.platform = RuntimePlatform.Android;
        GoogleIAB.paid = false;
        GameServer.s_confirm_code = 10000;
        Prefabs.StartGameServer();
        GameServer.received.Clear();
        IapPurchase.AsyncInitIapUtil();
        // Purchases depend on init, so the constructor fails the test if init never finishes.
        Assert.True(Engine.RunUntil(IapPurchase.GetInitOver));
    }

    public void Dispose()
    {
        Directory.Delete(m_dir, true);
    }

    static void Buy(string product_id)
    {
        // As the asserted requests show, 1001 is sent as user_id and 42 as key1.
        IapPurchase.AsyncPurchase(product_id, 7, 3, false, 1001, 42);
        Assert.True(Engine.RunUntil(IapPurchase.GetLastPurchaseStatus));
    }

    static string[] Arrived(string path)
    {
        // Each log entry starts with its path and a space, so the space keeps a path from matching
        // a longer path with the same start.
        return GameServer.received.Where(r => r.StartsWith(path + " ")).ToArray();
    }

    static JSONObject PendingRecord()
    {
        string recent = IapPurchase.GetRecentLocalIap();
        // An empty string means no purchase is pending; otherwise the record is decrypted and
        // parsed as JSON.
        return recent == "" ? null : new JSONObject(ExternalLib.DecryptString(recent));
    }

    static IapPurchase.IapLocalBrief Brief(string token, int step)
    {
        // One token fills the transaction id, receipt and purchase token.
        IapPurchase.IapLocalBrief ilb = default(IapPurchase.IapLocalBrief);
        ilb.user_id = 1001;
        ilb.m_gem_num = 1100;
        ilb.m_product_id = "com.city.gem1100";
        ilb.m_transaction_id = token;
        ilb.m_receipt = token;
        ilb.m_purchase_token = token;
        ilb.m_package_name = "com.city.game";
        ilb.m_orderId = "GPA.7777-1";
        ilb.m_step = step;
        return ilb;
    }

    [Fact]
    public void Purchase_OnAndroid_ReachesStoreAndEndsUnpaid()
    {
        Assert.True(IapPurchase.CanPurchase());

        Buy("com.city.gem500");

        // With the store unpaid, the error is 10104, nothing reaches the server and no record is
        // left.
        Assert.Equal(10104, IapPurchase.GetLastErrorCode());
        Assert.Empty(Arrived("/iap/gem_recharge"));
        Assert.Null(PendingRecord());
    }

    [Fact]
    public void Purchase_Paid_ServerConfirms_AndRecordIsDropped()
    {
        GoogleIAB.paid = true;
        GameServer.s_confirm_code = 0;

        Buy("com.city.gem500");

        Assert.Equal(0, IapPurchase.GetLastErrorCode());
        string sent = Assert.Single(Arrived("/iap/gem_recharge"));
        // key0 carries 500, the number in the product id.
        Assert.Contains("key0=500&key1=42", sent);
        Assert.Contains("item_id=com.city.gem500&user_id=1001&package_name=com.city.game&is_sand_box=0&orderId=GPA.", sent);
        Assert.Null(PendingRecord());
    }

    [Fact]
    public void Purchase_Refused_KeepsRecord_ThatDelayedResendConfirms()
    {
        GoogleIAB.paid = true;

        Buy("com.city.gem2500");

        // Confirm code 10000 yields error 10105 and keeps the record at step SEND_SERVER_BEGIN.
        Assert.Equal(10105, IapPurchase.GetLastErrorCode());
        JSONObject record = PendingRecord();
        Assert.Equal("com.city.gem2500", record["product_id"].str);
        Assert.Equal((int)IapPurchase.IAP_PURCHASE_STEP.SEND_SERVER_BEGIN, record["step"].n1);

        // A purchase while that record is pending is refused before the store.
        Buy("com.city.gem100");
        Assert.Equal(12045, IapPurchase.GetLastErrorCode());
        // There is still only one recharge request, so the refused purchase never reached the
        // server.
        Assert.Single(Arrived("/iap/gem_recharge"));

        // The delayed resend: refused with 10000 keeps the record, accepted hands back the gems and drops it.
        IapGem gem = new IapGem(0);
        IapPurchase.AsyncDelayPurchase(gem);
        Assert.True(Engine.RunUntil(() => !IapPurchase.m_is_delay_purchasing));
        Assert.NotNull(PendingRecord());

        GameServer.s_confirm_code = 0;
        IapPurchase.AsyncDelayPurchase(gem);
        Assert.True(Engine.RunUntil(() => !IapPurchase.m_is_delay_purchasing));

        // The accepted resend credits the 2500 gems to the IapGem passed in.
        Assert.Equal(2500, gem.m_gem_num);
        Assert.Null(PendingRecord());
        string[] resent = Arrived("/iap/operate_gem_recharge");
        // There is one operate request per resend: the refused one and then the accepted one.
        Assert.Equal(2, resent.Length);
        Assert.Contains("package_name=com.city.game&is_sand_box=0&orderId=GPA.", resent[1]);
        Assert.Contains("purchase_token=" + record["purchase_token"].str + "&", resent[1]);
    }

    [Fact]
    public void PendingRecord_DroppedOnlyByItsCodes()
    {
        GoogleIAB.paid = true;
        // Each of these codes drops the record; 31200, just above 31199, keeps it.
        foreach (int code in new[] { 30001, 31009, 31100, 31199 })
        {
            GameServer.s_confirm_code = code;
            Buy("com.city.gem100");
            Assert.Null(PendingRecord());
        }

        GameServer.s_confirm_code = 31200;
        Buy("com.city.gem100");
        Assert.NotNull(PendingRecord());

        // The delayed resend drops a record on any positive code but 10000.
        IapPurchase.AsyncDelayPurchase(new IapGem(0));
        Assert.True(Engine.RunUntil(() => !IapPurchase.m_is_delay_purchasing));
        Assert.Null(PendingRecord());
    }

    [Fact]
    public void RecordLocalData_KeepsLatestLast_AndResendsOnlyServerBeginStep()
    {
        IapPurchase.RecordLocalData(Brief("tok-a", (int)IapPurchase.IAP_PURCHASE_STEP.SEND_SERVER_END));
        IapPurchase.RecordLocalData(Brief("tok-b", (int)IapPurchase.IAP_PURCHASE_STEP.SEND_SERVER_BEGIN));
        Assert.Equal("tok-b", PendingRecord()["transaction_id"].str);

        // The first record is at SEND_SERVER_END: the delayed resend leaves it and sends nothing.
        GameServer.s_confirm_code = 0;
        IapPurchase.AsyncDelayPurchase(new IapGem(0));
        Assert.True(Engine.RunUntil(() => !IapPurchase.m_is_delay_purchasing));

        Assert.Empty(Arrived("/iap/operate_gem_recharge"));
        Assert.Equal("tok-b", PendingRecord()["transaction_id"].str);
    }

    [Fact]
    public void OperateLog_ReachesServer()
    {
        LogUtil.OperateLog("built a harbour & a mill");

        // The text with spaces and an ampersand arrives unchanged in key0. RunUntil waits because
        // the log is not sent at once.
        Assert.True(Engine.RunUntil(() => Arrived("/game/operate_log").Any(r => r.Contains("key0=built a harbour & a mill&cmd=1201"))));
    }
}

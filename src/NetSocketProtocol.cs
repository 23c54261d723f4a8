using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using UnityEngine;

public enum NETGAME_CMDID
{
    CS_CMD_LOG_OPERATE = 1201,
}

/// <summary>
/// Sends requests to the game server: an HTTP POST of the parameters to url/name, answered with
/// {"error_code": n}. A request that fails or times out is done with SEND_FAILED.
/// </summary>
public class NetSocketProtocol
{
    public const int SEND_FAILED = -1;

    static HttpClient m_client = new HttpClient();

    public static void AddRequest(NetReq req)
    {
        Send(req);
    }

    static async void Send(NetReq req)
    {
        try
        {
            List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>(req.m_params);
            form.Add(new KeyValuePair<string, string>("cmd", req.m_cmd.ToString()));
            using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(req.m_time_out)))
            {
                HttpResponseMessage rsp = await m_client.PostAsync(req.m_url + "/" + req.m_name, new FormUrlEncodedContent(form), cts.Token);
                string text = await rsp.Content.ReadAsStringAsync(cts.Token);
                req.m_err_code = JsonDocument.Parse(text).RootElement.GetProperty("error_code").GetInt32();
            }
        }
        catch (Exception e)
        {
            Debug.LogError("[Net]" + req.m_name + " failed: " + e.Message);
            req.m_err_code = SEND_FAILED;
        }
        req.isDone = true;
    }
}

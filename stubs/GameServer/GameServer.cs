// Stand-in for the game's server: HTTP on 127.0.0.1:Const.s_server_port, started in-process. Prints each
// request that arrives and answers {"error_code": n}: 0, but purchase confirmations get s_confirm_code,
// a refusal unless the host sets it to 0.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;

public class GameServer
{
    // The answer to gem_recharge, operate_gem_recharge and iap_subscription (0 accepts them).
    public static int s_confirm_code = 10000;
    // Every request that arrived, as "path params".
    public static ConcurrentQueue<string> received = new ConcurrentQueue<string>();

    static HttpListener m_listener;

    public static void Start()
    {
        if (m_listener != null)
            return;
        m_listener = new HttpListener();
        m_listener.Prefixes.Add("http://127.0.0.1:" + Const.s_server_port + "/");
        m_listener.Start();
        Serve();
    }

    static async void Serve()
    {
        while (true)
        {
            HttpListenerContext ctx = await m_listener.GetContextAsync();
            string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
            string path = ctx.Request.Url.AbsolutePath;
            string line = path + " " + WebUtility.UrlDecode(body);
            Console.WriteLine("[GameServer] " + line);
            received.Enqueue(line);

            string name = path.Substring(path.LastIndexOf('/') + 1);
            int code = 0;
            if (name == "gem_recharge" || name == "operate_gem_recharge" || name == "iap_subscription")
                code = s_confirm_code;
            byte[] rsp = Encoding.UTF8.GetBytes("{\"error_code\":" + code + "}");
            ctx.Response.ContentType = "application/json";
            ctx.Response.OutputStream.Write(rsp, 0, rsp.Length);
            ctx.Response.Close();
        }
    }
}

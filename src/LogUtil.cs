/// <summary>
/// Queues a server request that stores the given text as an operation log, sending it as parameter
/// "key0" with a 15-second timeout.
/// </summary>
public class LogUtil
{
    /// <summary>
    /// 操作日志, 保存到服务器
    /// </summary>
    public static void OperateLog(string log_content)
    {
        NetReq req = new NetReq(Const.s_server_url, "operate_log", (int)NETGAME_CMDID.CS_CMD_LOG_OPERATE);
        req.m_time_out = 15;
        req.AddParam("key0", log_content);
        NetSocketProtocol.AddRequest(req);
    }
}

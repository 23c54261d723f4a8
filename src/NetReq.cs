using System.Collections.Generic;

/// <summary>
/// One request to the game server: its url, name, command id and parameters. NetSocketProtocol sends it
/// and marks it done with the server's error code.
/// </summary>
public class NetReq
{
    public string m_url;
    public string m_name;
    public int m_cmd;
    // Seconds to wait for the server's answer.
    public float m_time_out = 30;
    public List<KeyValuePair<string, string>> m_params = new List<KeyValuePair<string, string>>();

    public volatile bool isDone = false;
    public int m_err_code;

    public NetReq(string url, string name, int cmd = 0)
    {
        m_url = url;
        m_name = name;
        m_cmd = cmd;
    }

    public void AddParam(string key, string value)
    {
        m_params.Add(new KeyValuePair<string, string>(key, value));
    }
}

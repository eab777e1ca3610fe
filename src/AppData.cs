using UnityEngine;
using System.Text;

/// <summary>
/// Requests to the server.
/// </summary>
public class AppData {

    /// <summary>
    /// Posts the JSON text as a UTF-8 body; the request is already running when this returns.
    /// </summary>
    public static WWW POST(string url, JSONStr json)
    {
        return new WWW(url, Encoding.UTF8.GetBytes(json.ToString()));
    }
}

using UnityEngine;
using System;

/// <summary>
/// The signed-in user and the app's settings, shared by every scene.
/// </summary>
public class Global {

    /// <summary>
    /// The signed-in user's profile; the login scene fills it before the profile scene loads.
    /// </summary>
    public static UserInfo User = new UserInfo();

    /// <summary>
    /// The server's base address, ending in '/'. The default points at this machine.
    /// </summary>
    public static string Server = "http://localhost:8000/";

    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void Error(string message)
    {
        Debug.LogError(message);
    }

    /// <summary>
    /// Saves the user's study statistics on the server; the request is already running when this
    /// returns.
    /// </summary>
    public static WWW SaveUserTotalStatistic()
    {
        JSONStr jsonStr = new JSONStr();
        jsonStr.Add("act", "save");
        jsonStr.Add("id", User.UserId.ToString());
        jsonStr.Add("pwd", User.PassWord);
        return AppData.POST(Server + "userdata.php", jsonStr);
    }
}

/// <summary>
/// A user's profile as the profile screen shows it. Sex: 1 male, 2 female.
/// </summary>
public class UserInfo {

    public int UserId;
    public string PassWord;
    public string UserName;
    public string NickName;
    public int Level;
    public string Title;
    public int Grains;
    public int Sex;
    public DateTime Birthday;
    public string Company;
    public string Intro;
}

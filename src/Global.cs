/*
 * Holds the server endpoints and the PlayerPrefs key names shared by the scenes, plus the session
 * cookie helpers. saveSession reduces a response's SET-COOKIE header to its first part and stores
 * it under the "cookie" key. cookieHeader turns that stored value into a Cookie request header for
 * each request. cookieIsEmptyLogout clears it together with the avatar and loads the login scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Global
{
    /// <summary>
    /// Instance field, reached through the object that GetInstance creates on its first call.
    /// </summary>
    public string loadName;
    //单例模式
    private static Global instance;
    public static string version = "1.3.1";
    //上线环境
    public static string domain = "https://ar.arapp.example";
    public static string get_session_url = "https://dev.arapp.example:20011";
    public static string login_phone_url = domain+"/login";
    public static string login_wechat_url = domain+"/login/weixin";
    public static string login_qq_url = domain+"/login/qq";

    public static string library_get_sprite = domain+"/sprite/getsprite";
    public static string library_update_sprite = domain+"/sprite/sprite_upgrade";

    public static string scan_catch_sprite_url = domain+"/sprite/catchsprite";
    public static string scan_show_sprite_url = domain+"/sprite/showsprite";

    public static string box_show_url = domain + "/treasure-box/get";
    public static string box_open_url = domain+"/treasure-box/open";

    public static string update_info = domain+"/user/get_gold_and_ballCount";

    public static string shop_show_url = domain+"/store/ar_store";
    public static string shop_buy_url = domain+"/store/buy_commodity";

    public static string check_version_url = domain+"/check-version";

    //user
    public static string cookie = "cookie";
    public static string nickname = "nickname";
    public static string avatar = "avatar";

    //openBox
    public static string openBox_money = "openBox_money";
    public static string openBox_spriteBallCount = "openBox_spriteBallCount";
    public static string openBox_spriteBallIcon = "openBox_spriteBallIcon";
    public static string openBox_spriteIcon = "openBox_spriteIcon";
    public static string openBox_spriteName = "openBox_spriteName";
    public static string openBox_type = "openBox_type";
    //upSprite
    public static string update_sprite_name = "update_name";
    public static string update_sprite_spriteID = "update_spriteID";
    public static string update_sprite_url = "update_url";
    public static string update_sprite_currentCount = "update_currentCount";
    public static string update_sprite_needCount = "update_needCount";
    public static string update_sprite_level = "update_sprite_level";
    public static string update_sprite_updateImg = "update_sprite_updateImg";
    public static string catch_sprite_url = "catch_sprite_url";

    public static string gold = "gold";
    public static string treasure_num = "treasure_num";
    public static string masonry = "masonry";





    /// <summary>
    /// Creates the instance on the first call and returns that same object afterwards.
    /// </summary>
    public static Global GetInstance()
    {
        if (instance == null)
        {
            instance = new Global();
        }
        return instance;
    }
    //获取cookie
    public static IEnumerator getSession()
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        // An empty stored value sends no Cookie header.
        if (PlayerPrefs.GetString("cookie").Length != 0)
        {
            Debug.Log("have cookie");
            headers.Add("Cookie", PlayerPrefs.GetString("cookie"));
        }
        WWW www = new WWW(get_session_url, new byte[1], headers);
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error);
            // An error is only logged, and the coroutine still goes on to saveSession with this
            // response.
            yield return null;
        }
        else
        {
            Debug.Log("-1-----" + www.text);
        }
        saveSession(www);
    }

    public static void saveSession(WWW www)
    {
        // Only a header named exactly "SET-COOKIE" is used, and its value is masked in the log.
        // The value is cut at the first ';', so "a=b; Path=/" stores "a=b".
        if (www.responseHeaders.Count > 0)
        {
            foreach (var header in www.responseHeaders)
            {
                Debug.Log((header.Key == "SET-COOKIE" ? "****" : header.Value) + "    ====    " + header.Key);
                if (header.Key == "SET-COOKIE")
                {
                    var cookieString = header.Value;
                    var cookieSet = cookieString.Split(new char[] { ';' });
                    var cookie = cookieSet[0];
                    PlayerPrefs.SetString("cookie", cookie);
                    Debug.Log("-------saveSession------");
                }
            }
        }
    }

    public static Dictionary<string, string> cookieHeader()
    {
        Dictionary<string, string> header = new Dictionary<string, string>();
        // With no stored cookie the returned dictionary is empty, and requests go out without a
        // Cookie header.
        if (PlayerPrefs.GetString("cookie").Length != 0)
        {
            Debug.Log("have cookie");
            header.Add("Cookie", PlayerPrefs.GetString("cookie"));
        }
        else
        {
            Debug.Log("not cookie");
        }

        return header;
    }

    public static void cookieIsEmptyLogout()
    {
        PlayerPrefs.SetString(avatar, string.Empty);
        // The cookie field holds the same key text the other helpers read. This empties the
        // session used by cookieHeader before the login scene loads.
        PlayerPrefs.SetString(cookie, string.Empty);

        SceneManager.LoadScene("login");
    }
}

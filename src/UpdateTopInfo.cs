/*
 * Refreshes the player's gold, ball and ruby totals. Start posts to the info endpoint with the
 * session cookie. On code 200 the three values are cached as strings in PlayerPrefs, where other
 * screens read them, and updateUI copies them into the labels. The three getMore methods only show
 * their alert views.
 */
using System;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UpdateTopInfo : MonoBehaviour
{
    public GameObject gold;
    public GameObject ball;
    public GameObject ruby;
    public GameObject goldAlertView;
    public GameObject ballAlertView;
    public GameObject rubyAlertView;
    // Use this for initialization
    void Start()
    {
        StartCoroutine(updateInfo());
    }
    public IEnumerator updateInfo()
    {
        WWW www = new WWW(Global.update_info, new byte[1], Global.cookieHeader());
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error);
            yield break;
        }
        else
        {
            Debug.Log("-1-----" + www.text);
        }
        Debug.Log("text=" + www.text);
        JsonData jd = JsonMapper.ToObject(www.text);
        var code = jd["code"].ToString();
        // Code 210 logs out only when the stored cookie is not the text "free". With "free"
        // nothing happens and the labels keep their old text.
        if (code.Equals("200"))
        {
            PlayerPrefs.SetString(Global.gold, jd["data"]["gold"].ToString());
            PlayerPrefs.SetString(Global.treasure_num, jd["data"]["treasure_num"].ToString());
            PlayerPrefs.SetString(Global.masonry, jd["data"]["masonry"].ToString());
            updateUI();

        }
        else if (code.Equals("210") && (!PlayerPrefs.GetString(Global.cookie).Equals("free")))
        {
            //登录失效，跳转登录
            Global.cookieIsEmptyLogout();
        }
    }

    /// <summary>
    /// Reads from PlayerPrefs rather than the response, so it can also show the cached values
    /// without a request.
    /// </summary>
    public void updateUI()
    {
        gold.GetComponent<Text>().text = PlayerPrefs.GetString(Global.gold);
        ball.GetComponent<Text>().text = PlayerPrefs.GetString(Global.treasure_num);
        ruby.GetComponent<Text>().text = PlayerPrefs.GetString(Global.masonry);
    }

    public void getMoreGoldAlertView()
    {
        goldAlertView.SetActive(true);
    }
    public void getMoreBallAlertView()
    {
        ballAlertView.SetActive(true);
    }
    public void getMoreRubyAlertView()
    {
        rubyAlertView.SetActive(true);
    }
}

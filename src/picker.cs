/*
 * Runs the catch scene. Start requests the sprite on show, which gives the catch outcome,
 * remaining ball count, reward image, model image and name. It shows the ball count and puts the
 * image on the object tagged modelPlane. touchFunc alerts when no balls remain. Otherwise, unless
 * a result animation is playing, it sends a catch request and triggers the success or failure
 * animation. The result comes from the earlier show-sprite data. On success it saves the sprite
 * URLs and name in PlayerPrefs for the next scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class picker : MonoBehaviour
{

    private Animator myAnim;
    private GameObject modelPlane;

    /// <summary>
    /// Catch outcome as a string from the show-sprite response, where "1" selects the success
    /// branch.
    /// </summary>
    private string isCatch;
    private string spriteUrl;
    private string spriteCardUrl;
    private string spriteName;
    /// <summary>
    /// Remaining ball count as a string, compared against "0".
    /// </summary>
    private string treasure_num;

    public GameObject spriteNumberLabel;
    public GameObject ballCountEmptyAlert;
    public GameObject bagAlert;

    GameObject ModelContent;
    bool isAlert;

    // Use this for initialization
    void Start()
    {
        myAnim = GameObject.Find("catchModel").GetComponent<Animator>();


        ModelContent = GameObject.Find("ModelContent");
        ballCountEmptyAlert.SetActive(false);
        StartCoroutine(IPostDataShowSprite());//请求J精灵数据
    }

    // Update is called once per frame
    void Update()
    {
    }

    //点击精灵
    public void touchFunc()
    {
        // treasure_num stays null until the show-sprite response is parsed, so this check does not
        // stop throws made before then.
        if (treasure_num == "0")
        {
            Debug.Log("no treasure_num");
            ballCountEmptyAlert.SetActive(true);
            return;
        }

        if (!isAlert)
        {
            // Throws are ignored while layer 0 is in the defeated or successful state, so a result
            // animation cannot be retriggered.
            if (myAnim.GetCurrentAnimatorStateInfo(0).IsName("defeated") || myAnim.GetCurrentAnimatorStateInfo(0).IsName("successful"))
            {
                return;
            }

            // The coroutine returns at its first yield. The outcome below does not wait for it and
            // relies on isCatch from the earlier show-sprite response.
            StartCoroutine(IPostDataCatchSprite());//扔球
            if (isCatch == "1")
            {
                Debug.Log("捕捉成功");

                //设置保存
                myAnim.SetTrigger("success");
                // The Global.catch_sprite_url key holds the reward card image that pickerSuccess
                // loads in the next scene.
                PlayerPrefs.SetString("pickImageUrl", spriteUrl);
                PlayerPrefs.SetString(Global.catch_sprite_url, spriteCardUrl);
                PlayerPrefs.SetString("pickName", spriteName);
            }
            else
            {
                Debug.Log("捕捉失败");
                myAnim.SetTrigger("failure");
            }
        }
    }


    IEnumerator IPostDataCatchSprite()
    {
        // A one-byte body forces a POST. Of the response codes, only 210 causes an action, a
        // logout.
        WWW www = new WWW(Global.scan_catch_sprite_url, new byte[1], Global.cookieHeader());
        yield return www;
        if (www.error != null)
        {
            Debug.Log("error: " + www.error);
            yield break;
        }
        Debug.Log("text=" + www.text);
        JsonData jd = JsonMapper.ToObject(www.text);
        string code = jd["code"].ToString();

        if (code == "200")
        {
            Debug.Log("发送捕捉请求success");
        }
        else if (code == "210")
        {
            Global.cookieIsEmptyLogout();
        }

    }

    IEnumerator IPostDataShowSprite()
    {
        WWW www = new WWW(Global.scan_show_sprite_url, new byte[1], Global.cookieHeader());
        yield return www;
        if (www.error != null)
        {
            Debug.Log("error: " + www.error);
            yield break;
        }
        Debug.Log("text=" + www.text);
        JsonData jd = JsonMapper.ToObject(www.text);
        string code = jd["code"].ToString();

        if (code.Equals("200"))
        {
            isCatch = jd["data"]["isCatch"].ToString();
            treasure_num = jd["data"]["treasure_num"].ToString();
            spriteCardUrl = jd["data"]["reward_img"].ToString();
            spriteUrl = jd["data"]["spriteUrl"].ToString();
            spriteName = jd["data"]["name"].ToString();
            Debug.Log("获取精灵成功: 能否捕捉:" + isCatch + " 精灵球数量: " + treasure_num + " url= " + spriteUrl + "spriteName= " + spriteName);
            // The label repeats the ball count with an "x" prefix, the same format as the shop
            // badges.
            spriteNumberLabel.GetComponent<Text>().text = "x" + treasure_num;
            StartCoroutine(IGetTexture(spriteUrl));
        }
        else if (code == "210")
        {
            Global.cookieIsEmptyLogout();
        }
    }

    //获取图片
    IEnumerator IGetTexture(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.error == null && www.progress >= 1f)
        {
            Texture img = www.texture;

            // The plane is found by tag only when the image arrives, so an object tagged
            // modelPlane must exist by then.
            modelPlane = GameObject.FindGameObjectWithTag("modelPlane");
            modelPlane.GetComponent<Renderer>().material.mainTexture = img;
        }
    }

    public void back()
    {
        SceneManager.LoadScene("main");
    }

    public void bagDidClick()
    {
        bagAlert.SetActive(true);
    }
}

/*
 * Fills a purchase dialog and sends the purchase. The caller sets the public string fields and
 * then calls update(), which loads the icon, re-enables the buy button and writes the labels. A
 * click disables the button while Buy posts id, count and type with the session cookie, and any
 * finished request re-enables it. On code 200 the stored gold and ball counts are adjusted locally
 * and shown in topInfo. On code 201 buyError is shown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class BallBuyViewController : MonoBehaviour
{
    public GameObject icon;
    public GameObject nameLabel;
    public GameObject goldLabel;
    public GameObject msgLabel;
    public GameObject buyButton;
    public GameObject buyError;
    public GameObject topInfo;
    public string ballName;
    public string icon_url;
    public string gold;
    public string msg;
    public string type;
    public string id;
    public string count;

    // Use this for initialization
    public void update()
    {
        StartCoroutine(IGetTexture(icon, icon_url));
        buyButton.GetComponent<Button>().interactable = true;
        nameLabel.GetComponent<Text>().text = ballName;
        goldLabel.GetComponent<Text>().text = gold;
        msgLabel.GetComponent<Text>().text = msg;

    }

    public void BuyButtonDidClick()
    {
        buyButton.GetComponent<Button>().interactable = false;
        StartCoroutine(Buy());
    }

    public void close()
    {
        gameObject.SetActive(false);
    }

    IEnumerator IGetTexture(GameObject item, string url)
    {
        WWW www = new WWW(url);
        yield return www;
        // The sprite is replaced only when the download had no error and finished, and the image
        // is then made opaque white.
        if ((www.error == null) && (www.progress >= 1))
        {
            Texture2D texture = www.texture;
            Sprite img = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2());
            item.transform.GetComponent<Image>().sprite = img;
            item.transform.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1);
        }
    }
    IEnumerator Buy()
    {
        // The values are joined into the form body as they are, without URL encoding.
        var data = "id=" + id + "&number=" + count + "&type=" + type;
        byte[] bs = Encoding.UTF8.GetBytes(data);
        WWW www = new WWW(Global.shop_buy_url, bs, Global.cookieHeader());
        yield return www;
        buyButton.GetComponent<Button>().interactable = true;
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
            // Updates the cached totals without asking the server: stored gold "500", price "120"
            // and count "2" leave gold at "380" and add 2 to treasure_num. int.Parse throws on
            // empty or non-numeric strings.
            int left = int.Parse(PlayerPrefs.GetString(Global.gold)) - int.Parse(gold);
            PlayerPrefs.SetString(Global.gold, left.ToString());
            topInfo.transform.Find("金币").Find("Text").GetComponent<Text>().text = left.ToString();

            int ball = int.Parse(PlayerPrefs.GetString(Global.treasure_num)) + int.Parse(count);
            PlayerPrefs.SetString(Global.treasure_num, ball.ToString());
            topInfo.transform.Find("源码球").Find("Text").GetComponent<Text>().text = ball.ToString();
        }
        else if (code == "201")
        {
            buyError.SetActive(true);
        }

    }
}

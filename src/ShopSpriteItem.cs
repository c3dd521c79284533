/*
 * A selectable sprite card in the shop list with a progress bar of owned versus needed pieces. A
 * click toggles selection: the selected card scales up, swaps its background, and shows its buy
 * button instead of the gold panel, after resetting every tagged sibling. Buying posts one unit to
 * the server. On code 200 it advances the bar, subtracts the price from the gold stored in
 * PlayerPrefs, and refreshes the top gold label. On code 201 it shows the BuyError panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;

public class ShopSpriteItem : MonoBehaviour {

    public string type;
    public string id;//道具id
    public string icon;//道具icon
    public string currentCount;
    public string needCount;
    public string spriteName;
    public string gold;
    public GameObject selectedBg;
    public GameObject buyButton;
    public GameObject goldPlane;
    public GameObject sliderView;
    public GameObject sliderLabel;
    public Sprite selectedBgSprite;
    public Sprite normalBgSprite;
    public AudioClip clickAudio;
    public AudioClip buyAudio;

    GameObject buyError;
    GameObject topInfo;

    AudioSource audioSource;


    /// <summary>
    /// Working copy of the owned count. It is parsed from currentCount when buy is pressed and
    /// incremented on success.
    /// </summary>
    float current;
    // Use this for initialization
    void Start () {
        GameObject canvas = GameObject.Find("Canvas");
        //将商店界面的红宝石返回等信息的图层传给当前
        buyError = canvas.transform.Find("BuyError").gameObject;
        // Both panels are looked up by name under the object named Canvas, so renaming them breaks
        // Start.
        topInfo = canvas.transform.Find("顶部信息").gameObject;

        // ShopController sets gold right after Instantiate, before this Start runs, so the button
        // shows the listing's price.
        buyButton.transform.Find("gold").GetComponent<Text>().text = gold;

        audioSource = GetComponent<AudioSource>();
    }

    //item点击
    public void itemDidClick()
    {
        audioSource.Stop();
        audioSource.clip = clickAudio;
        audioSource.Play();
        // Buy button visibility doubles as the selection flag: visible means selected, so this
        // click deselects.
        if (buyButton.activeInHierarchy)
        {
            transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f).SetEase(Ease.InBack);

            selectedBg.GetComponent<Image>().sprite = normalBgSprite;

            buyButton.SetActive(false);
            goldPlane.SetActive(true);
        }
        else
        {
            // Clearing every sibling first keeps at most one card selected.
            deselectedAllItem();

            transform.DOScale(new Vector3(1.05f, 1.05f, 1.05f), 0.1f).SetEase(Ease.InBack);

            selectedBg.GetComponent<Image>().sprite = selectedBgSprite;

            buyButton.SetActive(true);
            goldPlane.SetActive(false);
        }
    }

    void deselectedAllItem()
    {
        Transform parent = transform.parent;
        // Iterates every child of the list parent, this card included. Siblings are reset through
        // children named selectedBg, Panel and buy, so those names must exist in the prefab.
        foreach (Transform child in parent)
        {
            if (child.CompareTag("shopSpriteItem"))
            {
                child.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f).SetEase(Ease.InBack);
                child.transform.Find("selectedBg").gameObject.GetComponent<Image>().sprite = normalBgSprite;
                child.transform.Find("Panel").gameObject.SetActive(true);
                child.transform.Find("buy").gameObject.SetActive(false);
            }
        }
    }
    //购买
    public void BuyButtonDidClick()
    {
        current = float.Parse(currentCount);
        // The button stays disabled until the response arrives, which blocks repeat purchases in
        // the meantime.
        buyButton.GetComponent<Button>().interactable = false;
        StartCoroutine(Buy());
    }

    IEnumerator Buy()
    {
        audioSource.Stop();
        audioSource.clip = buyAudio;
        audioSource.Play();

        // Form body that buys exactly one unit of this item.
        string data = "id="+id+"&number=1&type="+type;
        byte[] bs = System.Text.Encoding.UTF8.GetBytes(data);
        WWW www = new WWW(Global.shop_buy_url, bs, Global.cookieHeader());

        yield return www;
        // The button is re-enabled as soon as the request ends, whether it failed or not.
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
            sliderView.GetComponent<Slider>().maxValue = float.Parse(needCount);
            // Pre-increment: with 3/10 owned, the slider and label become 4/10. currentCount is
            // updated so the next purchase starts from 4.
            sliderView.GetComponent<Slider>().value = ++current;
            sliderLabel.GetComponent<Text>().text=current + "/" + needCount;
            currentCount = current.ToString();

            // The gold balance is kept in PlayerPrefs as a string. With 500 stored and a price of
            // 120, 380 is written back and shown in the top bar.
            int left = int.Parse(PlayerPrefs.GetString(Global.gold)) - int.Parse(gold);
            PlayerPrefs.SetString(Global.gold, left.ToString());

            topInfo.transform.Find("金币").Find("Text").GetComponent<Text>().text = left.ToString();
        } else if (code == "201") {
            // The shared BuyError panel appears and the counts stay unchanged.
            buyError.SetActive(true);
        }
    }

}

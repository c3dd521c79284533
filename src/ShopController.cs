/*
 * Loads the shop catalogue from the server and builds the scrollable list of sprite, ball and box
 * rows. Start shows the loading overlay, caches the size and position of each template row, and
 * starts a POST whose JSON response is split into three arrays. Each entry is cloned from its
 * template under content and stacked by the shared items list, and content grows as rows are
 * added. Icons download in separate coroutines. When a row is clicked, its item script calls
 * openBuyBoxView or openBuyBallView, which fill the matching purchase dialog and redraw it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class ShopController : MonoBehaviour {

    /// <summary>
    /// Scroll content parent that every cloned row is attached to. Its RectTransform height is
    /// enlarged as rows accumulate.
    /// </summary>
    public GameObject content;
    /// <summary>
    /// Original sizeDelta of content, cached in Start. It serves as the resize threshold and as the
    /// fixed width when the height changes.
    /// </summary>
    Vector2 contentSize;

    /// <summary>
    /// Each template's height and local position are cached in Start, and every clone is offset
    /// downward from that position.
    /// </summary>
    float spriteItemHeight;
    Vector3 spriteItemLocalPos;
    public GameObject spriteItem;

    float ballItemHeight;
    Vector3 ballItemLocalPos;
    public GameObject ballItem;

    float boxItemHeight;
    Vector3 boxItemLocalPos;
    public GameObject boxItem;

    public GameObject buyBoxView;
    public GameObject buyBallView;
    public GameObject loadingView;

    /// <summary>
    /// Every cloned row of all three kinds, in creation order. Its Count is the next row's vertical
    /// index, so ball rows continue below sprite rows and box rows below ball rows.
    /// </summary>
    List<GameObject> items = new List<GameObject>();

    // Use this for initialization
    void Start () {
        // The overlay is hidden only when a 200 response is handled. On a network error or any
        // other code it stays visible.
        loadingView.SetActive(true);
        // StartCoroutine runs only up to the request's first yield, so the template measurements
        // below are cached before any response is parsed.
        StartCoroutine(IPostDataForShop());//获取商店全部列表信息
        contentSize = content.GetComponent<RectTransform>().sizeDelta;

        spriteItemHeight = spriteItem.GetComponent<RectTransform>().rect.height;
        spriteItemLocalPos = spriteItem.transform.localPosition;

        ballItemHeight = ballItem.GetComponent<RectTransform>().rect.height;
        ballItemLocalPos = ballItem.transform.localPosition;

        boxItemHeight = boxItem.GetComponent<RectTransform>().rect.height;
        boxItemLocalPos = boxItem.transform.localPosition;
    }

    public void openBuyBoxView(string name,
                               string type,
                               string id,
                               string icon,
                               string ruby,
                               string gold,
                               string ball,
                               string msg)
    {
        // The dialog is activated first, then its fields are written, and update() then redraws it
        // from those fields.
        buyBoxView.SetActive(true);
        buyBoxView.GetComponent<boxBuyViewController>().boxName = name;
        buyBoxView.GetComponent<boxBuyViewController>().type = type;
        buyBoxView.GetComponent<boxBuyViewController>().id = id;
        buyBoxView.GetComponent<boxBuyViewController>().icon_url = icon;
        buyBoxView.GetComponent<boxBuyViewController>().ruby = ruby;
        buyBoxView.GetComponent<boxBuyViewController>().gold = gold;
        buyBoxView.GetComponent<boxBuyViewController>().ball = ball;
        buyBoxView.GetComponent<boxBuyViewController>().msg = msg;
        buyBoxView.GetComponent<boxBuyViewController>().update();
    }

    public void openBuyBallView(string name,
                                string type,
                                string id,
                                string icon,
                                string gold,
                                string msg,
                                string count)
    {
        // Same sequence as the box dialog: activate, copy the listing's strings, then call
        // update() so the view reflects them.
        buyBallView.SetActive(true);
        buyBallView.GetComponent<BallBuyViewController>().ballName = name;
        buyBallView.GetComponent<BallBuyViewController>().type = type;
        buyBallView.GetComponent<BallBuyViewController>().id = id;
        buyBallView.GetComponent<BallBuyViewController>().icon_url = icon;
        buyBallView.GetComponent<BallBuyViewController>().gold = gold;
        buyBallView.GetComponent<BallBuyViewController>().msg = msg;
        buyBallView.GetComponent<BallBuyViewController>().count = count;
        buyBallView.GetComponent<BallBuyViewController>().update();
    }

    IEnumerator IPostDataForShop() {
        // Passing a one-byte body makes WWW send a POST. The cookie header from Global carries the
        // session.
        WWW www = new WWW(Global.shop_show_url, new byte[1], Global.cookieHeader());
        yield return www;
        if (www.error != null)
        {
            Debug.Log("error: " + www.error);
            yield break;
        }
        Debug.Log("text=" + www.text);
        JsonData jd = JsonMapper.ToObject(www.text);
        // Code 200 builds the list and 210 logs out through Global. Any other code does nothing.
        string code = jd["code"].ToString();

        if (code == "200")
        {
            loadingView.SetActive(false);
            // The sprite, spriteBall and treasureBox arrays are processed in that order, which
            // fixes the order rows appear in.
            JsonData spriteArray = jd["data"]["sprite"];
            for (int i = 0; i < spriteArray.Count; i++)
            {
                string id = spriteArray[i]["id"].ToString();
                string type = spriteArray[i]["type"].ToString();
                string preview = spriteArray[i]["preview"].ToString();
                string name = spriteArray[i]["name"].ToString();
                string need_gold = spriteArray[i]["need_gold"].ToString();
                string need_sprite_num = spriteArray[i]["need_sprite_num"].ToString();
                string own_sprite_num = spriteArray[i]["own_sprite_num"].ToString();

                // Arguments are passed in the parameter order of AddItemForSprite, where
                // own_sprite_num comes before need_sprite_num.
                AddItemForSprite(name,
                                 preview,
                                 id,
                                 type,
                                 need_gold,
                                 own_sprite_num,
                             need_sprite_num);
            }

            JsonData ballArray = jd["data"]["spriteBall"];
            for (int i = 0; i < ballArray.Count; i++)
            {
                string id = ballArray[i]["id"].ToString();
                string type = ballArray[i]["type"].ToString();
                string img_url = ballArray[i]["img_url"].ToString();
                string name = ballArray[i]["name"].ToString();
                string gold = ballArray[i]["gold"].ToString();
                string num = ballArray[i]["num"].ToString();
                string description = ballArray[i]["description"].ToString();

                AddItemForBall(name,
                               img_url,
                               id,
                               type,
                               gold,
                               num,
                               description);
            }

            JsonData boxArray = jd["data"]["treasureBox"];
            for (int i = 0; i < boxArray.Count; i++)
            {
                string id = boxArray[i]["id"].ToString();
                string type = boxArray[i]["type"].ToString();
                string box_image_url = boxArray[i]["box_image_url"].ToString();
                string name = boxArray[i]["name"].ToString();
                string able_gold = boxArray[i]["able_gold"].ToString();
                string sprite_ball_num = boxArray[i]["sprite_ball_num"].ToString();
                string description = boxArray[i]["description"].ToString();
                string need_masonry = boxArray[i]["need_masonry"].ToString();
                AddItemForBox(name,
                              box_image_url,
                              id,
                              type,
                              need_masonry,
                              able_gold,
                              sprite_ball_num,
                              description);
            }


        }
        else if (code == "210")
        {
            Debug.Log("123");
            Global.cookieIsEmptyLogout();
        }
    }

    void AddItemForSprite(string name,
                          string preview,
                          string id,
                          string type,
                          string need_gold,
                          string own_sprite_num,
                          string need_sprite_num)
    {
        GameObject item = Instantiate(spriteItem);
        // Assigning transform.parent keeps the clone's world transform, so scale and local
        // position are reset explicitly afterwards.
        item.transform.parent = content.transform;
        item.transform.localScale = new Vector3(1, 1, 1);
        // Rows stack downward by index. With two rows present and a height of 200, the third lands
        // at template y minus 400.
        item.transform.localPosition = new Vector3(spriteItemLocalPos.x, spriteItemLocalPos.y - items.Count * spriteItemHeight, 0);

        item.GetComponent<ShopSpriteItem>().type = type;
        item.GetComponent<ShopSpriteItem>().id = id;
        item.GetComponent<ShopSpriteItem>().currentCount = own_sprite_num;
        item.GetComponent<ShopSpriteItem>().needCount = need_sprite_num;
        item.GetComponent<ShopSpriteItem>().spriteName = name;
        item.GetComponent<ShopSpriteItem>().gold = need_gold;
        item.GetComponent<ShopSpriteItem>().icon = preview;

        item.transform.Find("bg").Find("icon").Find("bar").Find("title").GetComponent<Text>().text = name;//设置名字
        // The icon starts fully transparent. IGetTexture makes it opaque once the image arrives,
        // so no empty image shows in the meantime.
        item.transform.Find("bg").Find("icon").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        item.transform.Find("Panel").Find("gold").GetComponent<Text>().text = need_gold;

        StartCoroutine(IGetTexture(item.transform.Find("bg").Find("icon").gameObject, preview));

        Slider slider = item.transform.Find("bg").Find("Slider").GetComponent<Slider>();
        // float.Parse throws on a non-numeric count, which ends this coroutine and skips all
        // remaining entries.
        slider.maxValue = float.Parse(need_sprite_num);
        slider.value = float.Parse(own_sprite_num);
        item.transform.Find("bg").Find("Slider").Find("Text").GetComponent<Text>().text = own_sprite_num + "/" + need_sprite_num;

        items.Add(item); 
        // rows is items.Count / 3 rounded up: 7 items give 2 full rows plus 1, so 3 rows.
        int fullRows = (items.Count / 3);
        int remainder = (items.Count % 3 != 0) ? 1 : 0;
        int rows = fullRows + remainder;

        // The test uses items.Count times the row height, not rows. With a content height of 600
        // and rows of 200 it first fires on the third item, setting the height to 1 * (200 + 50) =
        // 250.
        if (contentSize.y <= items.Count * spriteItemHeight)
        {
            content.GetComponent<RectTransform>().sizeDelta = new Vector2(contentSize.x, rows * (spriteItemHeight + 50));
        }
    }

    void AddItemForBall(string name,
                        string img_url,
                        string id,
                        string type,
                        string gold,
                        string num,
                        string description)
    {
        GameObject item = Instantiate(ballItem); 
        item.transform.parent = content.transform;
        item.transform.localScale = new Vector3(1, 1, 1);
        item.transform.localPosition = new Vector3(ballItemLocalPos.x, ballItemLocalPos.y - items.Count * ballItemHeight, 0);

        item.GetComponent<ShopBallItem>().type = type;
        item.GetComponent<ShopBallItem>().id = id;
        item.GetComponent<ShopBallItem>().ballName=name;
        item.GetComponent<ShopBallItem>().gold=gold;
        item.GetComponent<ShopBallItem>().icon=img_url;
        item.GetComponent<ShopBallItem>().msg=description;
        item.GetComponent<ShopBallItem>().count=num;

        // The badge shows "x" plus the server count, while the count field keeps the bare number
        // for the buy dialog.
        item.transform.Find("bg").Find("count").Find("Text").GetComponent<Text>().text = "x"+num;
        item.transform.Find("bg").Find("bar").Find("title").GetComponent<Text>().text = name;//设置名字
        item.transform.Find("bg").Find("icon").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        item.transform.Find("Panel").Find("gold").GetComponent<Text>().text = gold;

        StartCoroutine(IGetTexture(item.transform.Find("bg").Find("icon").gameObject, img_url));
        items.Add(item);
        int fullRows = (items.Count / 3);
        int remainder = (items.Count % 3 != 0) ? 1 : 0;
        int rows = fullRows + remainder;

        if (contentSize.y <= items.Count * ballItemHeight)
        {
            content.GetComponent<RectTransform>().sizeDelta = new Vector2(contentSize.x, rows * (ballItemHeight + 50));
        }
    }


    void AddItemForBox(string name,
                       string box_image_url,
                       string id,
                       string type,
                       string need_masonry,
                       string able_gold,
                       string sprite_ball_num,
                       string description)
    {
        GameObject item = Instantiate(boxItem);
        item.transform.parent = content.transform;
        item.transform.localScale = new Vector3(1, 1, 1);
        item.transform.localPosition = new Vector3(boxItemLocalPos.x, boxItemLocalPos.y - items.Count * boxItemHeight, 0);


        item.GetComponent<ShopBoxItem>().boxName = name;
        item.GetComponent<ShopBoxItem>().type = type;
        item.GetComponent<ShopBoxItem>().id = id;
        item.GetComponent<ShopBoxItem>().icon = box_image_url;
        item.GetComponent<ShopBoxItem>().ruby = need_masonry;
        // gold and ball are stored with an "x " prefix, so the buy dialog receives display text
        // rather than bare numbers.
        item.GetComponent<ShopBoxItem>().gold = "x "+able_gold;
        item.GetComponent<ShopBoxItem>().ball = "x "+sprite_ball_num;
        item.GetComponent<ShopBoxItem>().msg = description;

        item.transform.Find("bg").Find("bar").Find("title").GetComponent<Text>().text = name;//设置名字
        item.transform.Find("bg").Find("icon").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        // The price label on box rows shows need_masonry, the ruby cost, rather than gold.
        item.transform.Find("Panel").Find("gold").GetComponent<Text>().text = need_masonry;

        StartCoroutine(IGetTexture(item.transform.Find("bg").Find("icon").gameObject, box_image_url));
        items.Add(item);
        int fullRows = (items.Count / 3);
        int remainder = (items.Count % 3 != 0) ? 1 : 0;
        int rows = fullRows + remainder;

        if (contentSize.y <= items.Count * boxItemHeight)
        {
            content.GetComponent<RectTransform>().sizeDelta = new Vector2(contentSize.x, rows * (boxItemHeight + 50));
        }
    }

    IEnumerator IGetTexture(GameObject item, string url)
    {
        // Plain GET of the image URL. On error the icon simply stays transparent.
        WWW www = new WWW(url);
        yield return www;
        if (www.error == null && www.progress >= 1f)
        {
            Texture2D texture = www.texture;
            // The sprite covers the whole texture, with its pivot at the bottom-left corner.
            Sprite img = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
            item.transform.GetComponent<Image>().sprite = img;
            item.transform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        }
    }
}

/*
 * Lists the player's unopened boxes. Start posts to the box endpoint with the session cookie and,
 * while the response is pending, measures the content area and the template item. Each returned
 * box then becomes a clone of the template under content, carrying its id and type in BoxDetail,
 * its name, and an image fetched in the background. An empty list shows alertView, a non-empty one
 * shows the count in bottomInfo, and code 210 logs out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class BoxList : MonoBehaviour
{

    public GameObject content;
    private Vector2 contentSize;
    private float itemHeight;
    private Vector3 itemLocalPos;
    public GameObject item;

    List<GameObject> items = new List<GameObject>();
    public GameObject alertView;
    public GameObject bottomInfo;
    // Use this for initialization
    void Start()
    {

        // The coroutine runs here only up to its first yield, so the measurements below are taken
        // before any response reaches AddItem, which needs them.
        StartCoroutine(IPostDataForBox());
        contentSize = content.GetComponent<RectTransform>().sizeDelta;
        itemHeight = item.GetComponent<RectTransform>().rect.height;
        Debug.Log("itemHeight="+itemHeight);
        itemLocalPos = item.transform.localPosition;
        alertView.SetActive(false);
    }
    void AddItem(string name, string image,string id,string type)
    {
      GameObject  item1 = GameObject.Instantiate(item);
        item1.transform.parent = content.transform;
        // items.Count is read before the new item is added, so the first clone sits at the
        // template's position and each later one sits itemHeight lower.
        item1.transform.localPosition = new Vector3(itemLocalPos.x, itemLocalPos.y - items.Count * itemHeight, 0);
        item1.GetComponent<BoxDetail>().boxType = type;
        item1.GetComponent<BoxDetail>().boxID = id;
        item1.transform.Find("Text").GetComponent<Text>().text = name;
        item1.transform.localScale = new Vector3(1, 1, 1);
        // The box image stays transparent until IGetTexture sets its sprite.
        item1.transform.Find("box").GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0);
        StartCoroutine(IGetTexture(item1, image));
        items.Add(item1);
        // Rows of three, rounded up: 4 items give 1 + 1 = 2 rows, and 3 items give 1.
        int rows = items.Count / 3 + (items.Count % 3 != 0 ? 1 : 0);
        if (contentSize.y <= items.Count * itemHeight)
        {
            content.GetComponent<RectTransform>().sizeDelta = new Vector2(contentSize.x, rows * (itemHeight + 50));
        }
    }
    IEnumerator IGetTexture(GameObject item, string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if ((www.error == null) && (www.progress >= 1))
        {
            Texture2D texture = www.texture;
            Sprite img = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2());
            item.transform.Find("box").GetComponent<Image>().sprite = img;
            item.transform.Find("box").GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1);       }
    }
    IEnumerator IPostDataForBox()
    {
        // The one-byte body makes this a POST that carries the cookie header.
        WWW www = new WWW(Global.box_show_url, new byte[1], Global.cookieHeader());
        yield return www;
        if (www.error != null)
        {
            Debug.Log("error: " + www.error);
            yield break;
        }
        Debug.Log("text=" + www.text);
        JsonData jd = JsonMapper.ToObject(www.text);
        var code = jd["code"].ToString();
        if (code == "200")
        {
            var array = jd["content"]["treasureBox"];
            if (array.Count == 0)
            {
                alertView.SetActive(true);
            }
            else
            {
                bottomInfo.GetComponent<Text>().text = "已获得源码蛋: " + array.Count;
                for (int i = 0; i < array.Count; i++)
                {
                    var id = array[i]["id"].ToString();
                    var type = array[i]["treasure_box_id"].ToString();
                    var image = array[i]["box_image_url"].ToString();
                    var name = array[i]["box_name"].ToString();

                    AddItem(name, image,id,type);
                }
            }
        }
        else if (code == "210")
        {
            Global.cookieIsEmptyLogout();
        }

    }
}

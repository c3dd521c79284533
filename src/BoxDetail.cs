/*
 * Opens one owned box when its item is clicked. The click disables the item's button and posts
 * boxID with the session cookie. On code 200 the reward fields from the response's data and this
 * box's type are written to the openBox_* PlayerPrefs keys, and then the openBox scene loads; its
 * controller reads those keys back. Code 210 clears the session and returns to login, and any
 * other code leaves the button disabled.
 */
using System.Collections;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BoxDetail : MonoBehaviour
{
    /// <summary>
    /// Set by BoxList from the box's treasure_box_id. It is copied to openBox_type, which the open
    /// scene parses as a 1-based index.
    /// </summary>
    public string boxType;
    public string boxID;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void boxDidClick()
    {
        Debug.Log(boxType);
		// Re-enabled only when the request fails; the scene load replaces this object.
		transform.Find ("Button").GetComponent<Button> ().interactable = false;
        StartCoroutine(IPostDataOpenBox());
    }

    IEnumerator IPostDataOpenBox()
    {
        var data = "user_box_id=" + boxID;
        Debug.Log("data: " + data);
        byte[] bs = Encoding.UTF8.GetBytes(data);
        WWW www = new WWW(Global.box_open_url, bs, Global.cookieHeader());
        yield return www;
        if (www.error != null)
        {
            Debug.Log("error: " + www.error);
            transform.Find ("Button").GetComponent<Button> ().interactable = true;
            yield break;
        }
        Debug.Log("text=" + www.text);
        JsonData jd = JsonMapper.ToObject(www.text);

        string code = jd["code"].ToString();
        if (code == "200")
        {
            Debug.Log("12312");
            var array = jd["data"];

            for (int i = 0; i < array.Count; i++)
            {
                var money = array["money"].ToString();
                var spriteBallCount = array["spriteBallCount"].ToString();
                var spriteBallIcon = array["spriteBallIcon"].ToString();
                var spriteIcon = array["spriteIcon"].ToString();
                var spriteName = array["spriteName"].ToString();

                PlayerPrefs.SetString(Global.openBox_money, money);
                PlayerPrefs.SetString(Global.openBox_spriteBallCount, spriteBallCount);
                PlayerPrefs.SetString(Global.openBox_spriteBallIcon, spriteBallIcon);
                PlayerPrefs.SetString(Global.openBox_spriteIcon, spriteIcon);
                PlayerPrefs.SetString(Global.openBox_spriteName, spriteName);
                PlayerPrefs.SetString(Global.openBox_type, boxType);
            }
            // The scene changes only after the keys are written, because OpenBoxController reads
            // them in its Start.
            SceneManager.LoadScene("openBox");
        }
        else if (code == "210")
        {
            Global.cookieIsEmptyLogout();
        }
    }
}

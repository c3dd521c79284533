/*
 * Stores the strings for one ball listing in the shop. ShopController fills them in when it builds
 * the row. A click plays this object's sound and passes the strings to
 * ShopController.openBuyBallView.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopBallItem : MonoBehaviour {

    public string type;//道具类型
    public string id;
    public string icon;//道具icon
    public string ballName;
    public string gold;
    public string msg;
    public string count;

    ShopController shopController;
    AudioSource audioSource;
    // Use this for initialization
    void Start () {
        audioSource = GetComponent<AudioSource>();
        // The controller is looked up on the object named Canvas, so that object must carry a
        // ShopController for clicks to work.
        shopController = GameObject.Find("Canvas").GetComponent<ShopController>();
    }
	
	public void itemDidClick()
    {
        audioSource.Play();
        shopController.openBuyBallView(ballName, type, id, icon, gold, msg, count);
    }
}

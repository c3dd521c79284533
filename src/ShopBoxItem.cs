/*
 * Stores the strings for one treasure-box listing. ShopController writes them right after cloning
 * the row. A click plays this object's sound and forwards them to ShopController.openBuyBoxView.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopBoxItem : MonoBehaviour {

    public string type;//道具类型
    public string id;
    public string icon;//道具icon
    public string boxName;
    public string ruby;//需要的红宝石
    public string gold;
    public string ball;
    public string msg;

    ShopController shopController;
    AudioSource audioSource;
    // Use this for initialization
    void Start () {
        // The controller is found on the object named Canvas, so that object must hold a
        // ShopController or itemDidClick fails.
        shopController = GameObject.Find("Canvas").GetComponent<ShopController>();
        audioSource = GetComponent<AudioSource>();
    }
	
	public void itemDidClick()
    {
        audioSource.Play();
        shopController.openBuyBoxView(boxName, type, id, icon, ruby, gold, ball, msg);
    }
}

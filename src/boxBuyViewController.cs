/*
 * Shows one box offer and buys one box from the server, paid from the gem balance stored under
 * Global.masonry. The caller fills the public string fields and then calls update, which starts
 * the icon download, makes the buy button clickable and fills the labels. BuyButtonDidClick
 * disables the button while the post runs, so it cannot be clicked again until a reply or an error
 * re-enables it. A "200" reply takes the ruby price off the stored balance and shows it in the top
 * bar; a "201" reply shows the error panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.Text;
using System.IO;
using UnityEngine.Networking;
using UnityEngine.UI;

public class boxBuyViewController : MonoBehaviour {

	public GameObject icon;
	public GameObject nameLabel;
	public GameObject rubyLabel;
	public GameObject goldLabel;
	public GameObject ballLabel;
	public GameObject msgLabel;
	public GameObject buyButton;

	public GameObject buyError;
	public GameObject topInfo;

	public string boxName;
	public string icon_url;
	public string ruby;
	public string gold;
	public string ball;
	public string msg;


	public string type;
	public string id;

	public void update () {
		StartCoroutine(IGetTexture(icon,icon_url));
	
		// Reset here because deactivating the panel mid-purchase stops the coroutine, which would
		// otherwise leave the button disabled.
		buyButton.GetComponent<Button>().interactable = true;
		nameLabel.GetComponent<Text>().text = boxName;
		rubyLabel.GetComponent<Text>().text = ruby;
		goldLabel.GetComponent<Text>().text = gold;
		ballLabel.GetComponent<Text>().text = ball;
		msgLabel.GetComponent<Text>().text = msg;

	}

	public void BuyButtonDidClick(){
		buyButton.GetComponent<Button>().interactable = false;
		StartCoroutine(Buy());
	}

	public void close(){
		this.gameObject.SetActive(false);
	}

	IEnumerator IGetTexture(GameObject item,string url){
		WWW www = new WWW(url);
		yield return www;
		// Only a completed, error-free download replaces the sprite; a failed one leaves the icon
		// as it was.
		if(www.error==null && www.progress >= 1f)
		{
			Texture2D texture = www.texture;
			Sprite img = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0f, 0f));
			item.transform.GetComponent<Image>().sprite = img;
			item.transform.GetComponent<Image>().color = new Color(1,1,1,1);
		}
	}

	IEnumerator Buy(){

		// Same request shape as the sprite purchase: one unit of this id and type.
		string data = "id="+id+"&number=1&type="+type;

		byte[] bs = System.Text.Encoding.UTF8.GetBytes(data);
		WWW www = new WWW(Global.shop_buy_url,bs,Global.cookieHeader());
		yield return www;
		if(www.error!=null)
		{
			Debug.Log("error: "+www.error);
			buyButton.GetComponent<Button>().interactable = true;
			yield break;
		}
		Debug.Log("text="+www.text);




		JsonData jd = JsonMapper.ToObject(www.text);

		buyButton.GetComponent<Button>().interactable = true;
		string code = jd["code"].ToString();

		if(code=="200"){
			
			// Only ruby is charged; gold and ball are just displayed. For example, stored "50"
			// minus ruby "20" saves "30", and both strings must parse as integers.
			int left = int.Parse(PlayerPrefs.GetString(Global.masonry)) - int.Parse(ruby);
			PlayerPrefs.SetString(Global.masonry,left.ToString());

			topInfo.transform.Find("宝石").Find("Text").GetComponent<Text>().text = left.ToString();

		}else if(code=="201"){

			buyError.SetActive(true);

		}

	}

}

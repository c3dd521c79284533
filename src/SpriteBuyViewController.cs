/*
 * Shows one sprite offer in a shop panel and buys a single unit of it from the server. The caller
 * fills the public string fields and then calls update, which starts the icon download and fills
 * the name, progress slider and price labels. BuyButtonDidClick shows the loading overlay and
 * posts the purchase. A "200" reply raises the shared current count by one and takes the price off
 * the stored gold balance; a "201" reply shows the error panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.Text;
using System.IO;
using UnityEngine.Networking;
using UnityEngine.UI;

public class SpriteBuyViewController : MonoBehaviour {

	public GameObject icon;
	public GameObject nameLabel;
	public GameObject sliderView;
	public GameObject sliderLabel;
	public GameObject goldLabel;

	public GameObject buyLoading;
	public GameObject buyError;
	public GameObject topInfo;

	public string spriteName;
	public string icon_url;
	public string maxValue;
	public string currentValue;
	public string gold;

	public string type;
	public string id;

	float current;
	// Use this for initialization
	void Start () {
		
	}
	
	/// <summary>
	/// currentValue and maxValue must be numeric strings, because float.Parse throws otherwise and
	/// the remaining labels stay unset; the icon loads in parallel as a coroutine.
	/// </summary>
	public void update () {
		StartCoroutine(IGetTexture(icon,icon_url));

		current = float.Parse(currentValue);
		nameLabel.GetComponent<Text>().text = spriteName;
		sliderView.GetComponent<Slider>().maxValue = float.Parse(maxValue);
		sliderView.GetComponent<Slider>().value = current;
		sliderLabel.GetComponent<Text>().text = current+"/"+maxValue;
		goldLabel.GetComponent<Text>().text = gold;

	}

	public void BuyButtonDidClick(){
		buyLoading.SetActive(true);
		StartCoroutine(Buy());

	}

	public void close(){
		this.gameObject.SetActive(false);
	}

	IEnumerator IGetTexture(GameObject item,string url){
		WWW www = new WWW(url);
		yield return www;
		// On success the sprite covers the whole texture with its pivot at the bottom-left, and
		// the opaque white tint shows the image unchanged.
		if(www.error==null && www.progress >= 1f)
		{
			Texture2D texture = www.texture;
			Sprite img = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0f, 0f));
			item.transform.GetComponent<Image>().sprite = img;
			item.transform.GetComponent<Image>().color = new Color(1,1,1,1);
		}
	}

	IEnumerator Buy(){

		// Form-style body with a fixed quantity of one; id and type are inserted as they are.
		string data = "id="+id+"&number=1&type="+type;

		byte[] bs = System.Text.Encoding.UTF8.GetBytes(data);
		WWW www = new WWW(Global.shop_buy_url,bs,Global.cookieHeader());
		yield return www;
		if(www.error!=null)
		{
			Debug.Log("error: "+www.error);
			buyLoading.SetActive(false);
			yield break;
		}
		Debug.Log("text="+www.text);




		JsonData jd = JsonMapper.ToObject(www.text);

		// The overlay is hidden on both exit paths, before the reply code is checked.
		buyLoading.SetActive(false);
		string code = jd["code"].ToString();

		if(code=="200"){
			sliderView.GetComponent<Slider>().maxValue = float.Parse(maxValue);
			// Example: current 3 with maxValue "10" becomes 4, and the label reads "4/10".
			sliderView.GetComponent<Slider>().value = current+=1;
			sliderLabel.GetComponent<Text>().text = current+"/"+maxValue;

			// The balance is stored as a string, so stored "500" minus gold "120" saves "380";
			// int.Parse throws if either value is not an integer.
			int left = int.Parse(PlayerPrefs.GetString(Global.gold)) - int.Parse(gold);
			PlayerPrefs.SetString(Global.gold,left.ToString());

			topInfo.transform.Find("金币").Find("Text").GetComponent<Text>().text = left.ToString();

		}else if(code=="201"){

			buyError.SetActive(true);

		}
	}

}

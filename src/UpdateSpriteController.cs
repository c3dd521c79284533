/*
 * Plays the upgrade scene from the PlayerPrefs that ItemDetail.updateSprite saved: it shows the
 * sprite's name, level and a full progress bar, then downloads the icon. When the icon has loaded,
 * the sprite scales in, after which a tween drains sliderValue from the required count to zero and
 * Update copies it into the slider each frame. At zero the level label shows the next level, the
 * sprite pulses, the ruby view scales in, and the background button, which returns to Library,
 * becomes interactable.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using DG.Tweening;


public class UpdateSpriteController : MonoBehaviour {

	public GameObject icon;
	public GameObject nameLabel;

	public GameObject bgLigth;
	public GameObject sliderGameObject;
	public GameObject sliderTextLabel;
	public GameObject sprite;
	public GameObject levelLabel;
	public GameObject bgButton;
	public GameObject rubyView;

	private string needCount;
	private string level;
	// Use this for initialization
	void Start () {
		SetInfo();
		StartAnim();
	}

	/// <summary>
	/// animEnd is set when the scale-in finishes and cleared when the bar empties, so the finishing
	/// steps in Update run once.
	/// </summary>
	bool animEnd;
	float sliderValue;

	void SetInfo()
	{
		string name = PlayerPrefs.GetString(Global.update_sprite_name);
		string url = PlayerPrefs.GetString(Global.update_sprite_url);
		level = PlayerPrefs.GetString(Global.update_sprite_level);
		needCount = PlayerPrefs.GetString(Global.update_sprite_needCount);
		string updateImg = PlayerPrefs.GetString(Global.update_sprite_updateImg);
		nameLabel.GetComponent<Text>().text = name;
		levelLabel.GetComponent<Text>().text = level + "级";
		StartCoroutine(IGetTexture(icon,url));

		Slider slider = sliderGameObject.GetComponent<Slider>(); 
		slider.maxValue = float.Parse(needCount);
		// The bar starts full, e.g. 5/5 for a requirement of 5.
		slider.value = float.Parse(needCount);
		sliderTextLabel.GetComponent<Text>().text = needCount + "/" + needCount;

		if(updateImg.Length == 0)
		{
			Debug.Log("不能升级");
		}
		else
		{
			Debug.Log("升级");
		}
	}

	void StartAnim()
	{
		// Spins the light 10000 degrees over 500 seconds; FastBeyond360 keeps every full turn
		// instead of taking the shortest angle.
		bgLigth.transform.DOLocalRotate(new Vector3(0f, 0f, 10000), 500, RotateMode.FastBeyond360).SetEase(Ease.Unset);
	}

	IEnumerator IGetTexture(GameObject item, string url)
	{
		WWW www = new WWW(url);

		yield return www;

		if (www.error == null && www.progress >= 1) 
		{ 
			Texture2D texture = www.texture;
			Sprite img = Sprite.Create(texture ,new Rect(0f, 0f, texture.width, texture.height), new Vector2(0f, 0f));
			item.transform.GetComponent<Image>().sprite = img;
			item.transform.GetComponent<Image>().color = new Color(1,1,1,1);
			sprite.transform.DOScale(new Vector3(1,1,1), 1).SetEase(Ease.InCirc).onComplete = delegate()
			{
				animEnd = true;
				sliderValue = float.Parse(needCount);
				// Drains sliderValue to 0 over one second; Update, not the tween, writes it to the
				// UI.
				DOTween.To(()=> sliderValue, x=> sliderValue = x, 0, 1);
			};
		}
	}



	// Update is called once per frame
	void Update () {
		
		if(animEnd)
		{
			Slider slider = sliderGameObject.GetComponent<Slider>(); 

			slider.value = sliderValue;

			// The cast truncates, so 4.7 shows as 4.
			sliderTextLabel.GetComponent<Text>().text = ((int)sliderValue).ToString() + "/" + needCount;

			if(sliderValue <= 0)
			{
				// int.Parse throws if the saved level is not a number.
				levelLabel.GetComponent<Text>().text = (int.Parse(level) + 1).ToString() + "级";
				sprite.transform.DOScale(new Vector3(1.1f,1.1f,1.1f), 1.5f).SetEase(Ease.InBack).onComplete = delegate()
				{
					rubyView.transform.DOScale(new Vector3(1f,1f,1f), 1).SetEase(Ease.InCirc);
				};
				bgButton.GetComponent<Button>().interactable = true;
				animEnd = false;
			}
		}
	}

	public void bgClick()
	{
		SceneManager.LoadScene("Library");
	}
}

/*
 * Backs one sprite card in the library grid: LibraryList fills its public fields when it creates
 * the card, and the card's buttons call back into it. Tapping a card toggles its selection, first
 * shrinking every sibling so only one card is enlarged. The info button asks LibraryList to show
 * its shared detail view. The upgrade button copies the card's fields into PlayerPrefs, posts the
 * sprite id and, on a 200 reply, opens the UpdateSprite scene, which reads those same keys.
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

public class ItemDetail : MonoBehaviour
{
	public string detailUrl;
	public string detailBackUrl;
	public string iconUrl;

	public string currentCardCount;
	public string needCardCount;
	public string spriteID;
	public string level;

	public GameObject selectedBg;
	public GameObject updateButton;
	public GameObject infoButton;
	public GameObject slider;

	private LibraryList libraryList;

	private AudioSource audioSource;
	// Use this for initialization
	void Start ()
	{
		// Expects an object named Canvas with a LibraryList on it, which owns the detail view that
		// showInfo opens.
		libraryList = GameObject.Find("Canvas").GetComponent<LibraryList>();
		audioSource = gameObject.GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	public void showInfo()
	{
		audioSource.Play();
		libraryList.openDetailView(detailUrl, detailBackUrl);
	}

	public void	updateSprite()
	{
		audioSource.Play();
		// this.name is the GameObject name, which LibraryList sets to the sprite's name when it
		// builds the card.
		PlayerPrefs.SetString(Global.update_sprite_name, this.name);
		PlayerPrefs.SetString(Global.update_sprite_spriteID, spriteID);
		PlayerPrefs.SetString(Global.update_sprite_url, this.iconUrl);
		PlayerPrefs.SetString(Global.update_sprite_currentCount, currentCardCount);
		PlayerPrefs.SetString(Global.update_sprite_needCount, needCardCount);
		PlayerPrefs.SetString(Global.update_sprite_level, level);
		StartCoroutine(PostUpdateSprite());
	}

	IEnumerator PostUpdateSprite()
	{

		// Sent as a form body, e.g. sprite_id=12.
		string data = "sprite_id=" + spriteID;

		byte[] bs = Encoding.UTF8.GetBytes(data);
		WWW www = new WWW(Global.library_update_sprite, bs, Global.cookieHeader());
		yield return www;
		if( www.error != null )
		{
			Debug.Log("error: " + www.error);
			yield break;
		}

		Debug.Log("text=" + www.text);
		JsonData jd = JsonMapper.ToObject(www.text);

		string code = jd["code"].ToString();
		// Only a 200 code stores the returned evolution image and changes scene; other codes and
		// network errors only log and leave the library as it is.
		if( code == "200" )
		{
			string evolution_img = jd["data"]["evolution_img"].ToString();
			PlayerPrefs.SetString(Global.update_sprite_updateImg, evolution_img);
			SceneManager.LoadScene("UpdateSprite");
		}
	}

	public void itemDidClick()
	{
		Debug.Log("-----12321123");
		audioSource.Play();
		if(selectedBg.activeInHierarchy)
		{
			transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f).SetEase(Ease.InBack);
			selectedBg.SetActive(false);

			if(slider != null || updateButton != null || infoButton != null)
			{
				infoButton.SetActive(false);
				slider.SetActive(true);
				updateButton.SetActive(false);
			}
			
		}
		else
		{
			deselectedAllItem();
			
			transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.1f).SetEase(Ease.InBack);
			selectedBg.SetActive(true);

			// Counts arrive as strings, so they are parsed here; the upgrade button shows only
			// when held cards reach the requirement, e.g. 5/5 shows it and 4/5 does not. int.Parse
			// throws on non-numeric text.
			if(int.Parse(currentCardCount) >= int.Parse(needCardCount))
			{
				if(slider != null || updateButton != null)
				{
					updateButton.SetActive(true);
				}
			}
			else
			{
					
			}
			
			if(slider != null || updateButton != null || infoButton != null)
			{
				slider.SetActive(false);
				infoButton.SetActive(true);
			}
		}
		
	}

	/// <summary>
	/// Resets every child of this card's parent, this card included, to normal scale, with
	/// selection, info and update hidden and the progress slider shown; the children are looked up
	/// by their names in the prefab.
	/// </summary>
	private void deselectedAllItem()
	{
		Transform parent = transform.parent;
		foreach(Transform trans in parent)
		{
			
			trans.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f).SetEase(Ease.InBack);
			trans.Find("selectedBg").gameObject.SetActive(false);
			
			if(slider != null || updateButton != null || infoButton != null)
			{
				trans.Find("infoButton").gameObject.SetActive(false);
				trans.Find("updateButton").gameObject.SetActive(false);
				trans.Find("Slider").gameObject.SetActive(true);
			}
		}
	}
}

/*
 * Builds the sprite library screen from one server request: owned sprites become cards under
 * owner, unowned ones become greyed cards under no_owner, both cloned from template items whose
 * size and position Start records. Each card's icon downloads in its own coroutine, and each
 * section grows in rows of three as cards are added. One second after the response, the scroll
 * content is resized to hold both sections. Cards call openDetailView, and the detail view keeps
 * front and back images that rotateDetailView flips between.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using DG.Tweening;



public class LibraryList : MonoBehaviour
{

	public GameObject content;
	private Vector2 contentSize;

	public GameObject owner;
	private Vector2 ownerSize;

	public GameObject no_owner;
	private Vector2 no_ownerSize;


	public GameObject spriteItem;
	private float spriteItemHeight;
	private Vector3 spriteItemLocalPos;

	public GameObject noSpriteItem;
	private float noSpriteItemHeight;
	private Vector3 noSpriteItemLocalPos;

	Vector3 itemLocalPos;

	public GameObject bottomInfo;
	public GameObject alertView;
	public GameObject detailView;

	/// <summary>
	/// Cards of both sections in creation order; its count sets the vertical offset of each new
	/// card.
	/// </summary>
	private List<GameObject> items = new List<GameObject>();

	private Sprite positiveCard;
	private Sprite backCard;

	/// <summary>
	/// True while the detail view shows the front image, meaning the next flip swaps in the back.
	/// </summary>
	private bool isBack = true;

	// Use this for initialization
	void Start ()
	{
		
		// The coroutine first yields at the download, so the sizes and positions read below are
		// recorded before any card is added.
		StartCoroutine(IPostDataForLibrary());
		contentSize = content.GetComponent<RectTransform>().sizeDelta;

		ownerSize = owner.GetComponent<RectTransform>().sizeDelta; 
		no_ownerSize = no_owner.GetComponent<RectTransform>().sizeDelta; 
		
		spriteItemHeight = spriteItem.GetComponent<RectTransform>().rect.height;
		noSpriteItemHeight = noSpriteItem.GetComponent<RectTransform>().rect.height;

		Debug.Log("spriteItemHeight=" + spriteItemHeight + " noSpriteItemHeight" + noSpriteItemHeight);

		spriteItemLocalPos = spriteItem.transform.localPosition;
		noSpriteItemLocalPos = noSpriteItem.transform.localPosition;

		// The alert view stays visible until a 200 response hides it.
		alertView.SetActive(true);
		detailView.SetActive(false);
	}

	public void AddItemToOwner(string name, string image, string detailImage, string detailBackImage, string id, string num, string needNum, string level)
	{

		GameObject item = Instantiate(spriteItem);
		item.transform.parent = owner.transform;

		

		// Each card is placed one card height lower per card already listed, e.g. with height 200
		// and three cards listed, 600 below the template's position.
		item.transform.localPosition = new Vector3(spriteItemLocalPos.x, spriteItemLocalPos.y - items.Count * spriteItemHeight, 0);
		item.transform.localScale = new Vector3(1f,1f,1f);

		

		Text titleLabel = item.transform.Find("bg").Find("bar").Find("title").GetComponent<Text>();
		titleLabel.text = level + "级";

		Text sliderText= item.transform.Find("Slider").Find("Text").GetComponent<Text>();
		sliderText.text = num + "/" + needNum;
		
		item.GetComponent<ItemDetail>().detailUrl = detailImage;
		item.GetComponent<ItemDetail>().detailBackUrl = detailBackImage;

		item.GetComponent<ItemDetail>().currentCardCount = num;
		item.GetComponent<ItemDetail>().needCardCount = needNum;
		item.GetComponent<ItemDetail>().spriteID = id;
		// Setting a component's name renames its GameObject; ItemDetail later saves that name for
		// the upgrade scene.
		item.GetComponent<ItemDetail>().name = name;
		item.GetComponent<ItemDetail>().level = level;
		item.GetComponent<ItemDetail>().iconUrl = image;

		Slider slider = item.transform.Find("Slider").GetComponent<Slider>();
		// The bar spans 0 to the required count and is filled to the held count, e.g. 3 of 5.
		slider.maxValue = float.Parse(needNum);
		slider.value = float.Parse(num);
		

		StartCoroutine(IGetTexture(item, image));
		

		items.Add(item);

		// Rows are the card count divided by three, rounded up: 7 cards give 2 full rows plus 1,
		// so 3.
		int fullRows = items.Count / 3;
		int remainder = items.Count % 3 != 0 ? 1:0;
		int row = fullRows + remainder;

		//算ownner ui
		if(ownerSize.y <= row * spriteItemHeight)
		{
			// The section grows only once its rows would reach its starting height; each row then
			// takes the card height plus 63, e.g. 3 rows of 200 give 789.
			owner.GetComponent<RectTransform>().sizeDelta = new Vector2(ownerSize.x, row * (spriteItemHeight + 63f)); 
		}
		

	}

	public void AddItemToNOOwner(string name, string image, string detailImage, string id)
	{

		GameObject item = Instantiate(noSpriteItem);
		item.transform.parent = no_owner.transform;

		

		item.transform.localPosition = new Vector3(noSpriteItemLocalPos.x, noSpriteItemLocalPos.y - items.Count * noSpriteItemHeight, 0);
		item.transform.localScale = new Vector3(1f,1f,1f);

		

		Text titleLabel = item.transform.Find("bg").Find("bar").Find("title").GetComponent<Text>();
		titleLabel.text = name;

		StartCoroutine(IGetTextureForNoSpriteItem(item, image));

		items.Add(item);

		// Only cards parented to no_owner count toward this section's rows.
		int noOwnerCount = items.FindAll(i => i.transform.parent == no_owner.transform).Count;
		int fullRows = noOwnerCount / 3;
		int remainder = noOwnerCount % 3 != 0 ? 1:0;
		int row = fullRows + remainder;


		//算ownner ui
		if(no_ownerSize.y <= row * noSpriteItemHeight)
		{
			// Same sizing as the owned section but with 76 added per row.
			no_owner.GetComponent<RectTransform>().sizeDelta = new Vector2(no_ownerSize.x, row * (noSpriteItemHeight + 76f)); 
		}
	}

	IEnumerator IGetTexture(GameObject item, string url)
	{
		WWW www = new WWW(url);

		yield return www;

		if (www.error == null && www.progress >= 1) 
		{ 
			Texture2D texture = www.texture;
			// A pivot of (0,0) puts the sprite origin at the bottom-left; full opacity reveals the
			// icon once its image arrives, and a failed download leaves the icon as the prefab had
			// it.
			Sprite img = Sprite.Create(texture ,new Rect(0f, 0f, texture.width, texture.height), new Vector2(0f, 0f));
			item.transform.Find("bg").Find("icon").GetComponent<Image>().sprite = img;
			item.transform.Find("bg").Find("icon").GetComponent<Image>().color = new Color(1,1,1,1);
			
		}
	}

	IEnumerator IGetTextureForNoSpriteItem(GameObject item, string url)
	{
		WWW www = new WWW(url);

		yield return www;

		if (www.error == null && www.progress >= 1) 
		{ 
			Texture2D texture = www.texture;
			Sprite img = Sprite.Create(texture ,new Rect(0f, 0f, texture.width, texture.height), new Vector2(0f, 0f));
			item.transform.Find("bg").Find("icon").GetComponent<Image>().sprite = img;
			// Half-brightness grey marks sprites the player does not own.
			item.transform.Find("bg").Find("icon").GetComponent<Image>().color = new Color(0.5f,0.5f,0.5f,1);
		}
	}

	IEnumerator IPostDataForLibrary()
	{

		// A non-empty body makes WWW send a POST, and the cookie header carries the session.
		byte[] bs = new byte[1];

		WWW www = new WWW(Global.library_get_sprite, bs, Global.cookieHeader());
		yield return www;
		if( www.error != null )
		{
			Debug.Log("error: " + www.error);
			yield break;
		}

		Debug.Log("text=" + www.text);
		JsonData jd = JsonMapper.ToObject(www.text);

		string code = jd["code"].ToString();
		if( code == "200" )
		{
			// The session is saved from this response before the lists are built.
			Global.saveSession(www); 
			alertView.SetActive(false);
			JsonData mySpriteArray = jd["data"]["mySprite"];
			bottomInfo.GetComponent<Text>().text = "已获得精灵: " + mySpriteArray.Count.ToString();

			for(int i=0; i< mySpriteArray.Count; i++)
			{
				string name = mySpriteArray[i]["name"].ToString();
				string reward_img = mySpriteArray[i]["reward_img"].ToString();
				string preview = mySpriteArray[i]["preview"].ToString();
				string id = mySpriteArray[i]["id"].ToString();
				string num = mySpriteArray[i]["num"].ToString();
				string level = mySpriteArray[i]["spriteLevel"].ToString();
				string needCount = mySpriteArray[i]["upgradeCount"].ToString();
				string detail_image = mySpriteArray[i]["detail_image"].ToString();
				// Argument order maps preview to the card icon, reward_img to the detail front and
				// detail_image to the detail back.
				AddItemToOwner(name, preview, reward_img, detail_image, id, num, needCount, level);
			}

			JsonData notMySpriteArray = jd["data"]["notMySprite"];
			
			for(int i=0; i<notMySpriteArray.Count; i++)
			{
				string name = notMySpriteArray[i]["name"].ToString();
				string reward_img = notMySpriteArray[i]["reward_img"].ToString();
				string preview = notMySpriteArray[i]["preview"].ToString();
				string id = notMySpriteArray[i]["id"].ToString();
				AddItemToNOOwner(name, preview, reward_img, id);
			}
		}
		else if( code == "210" )
		{
			// Code 210 is passed to Global.cookieIsEmptyLogout; any code other than 200 adds no
			// cards.
			Global.cookieIsEmptyLogout();
		}
		// Reached after any parsed response, but not after a network error, which returns above;
		// updateContentHeight runs one second later.
		Invoke("updateContentHeight", 1);
	}

	private void updateContentHeight()
	{
		// Content height is the two sections' heights plus 350, e.g. 789 and 552 give 1691.
		content.GetComponent<RectTransform>().sizeDelta = new Vector2(contentSize.x, owner.GetComponent<RectTransform>().rect.height + no_owner.GetComponent<RectTransform>().rect.height + 350);
		Debug.Log("owner.GetComponent<RectTransform>().rect.height = " + (owner.GetComponent<RectTransform>().rect.height + no_owner.GetComponent<RectTransform>().rect.height));
	}


	public void openDetailView(string url, string backUrl)
	{
		// Zero alpha hides the previously shown image until the new front image loads.
		detailView.transform.Find("bg").Find("icon").GetComponent<Image>().color = new Color(1,1,1,0);
		detailView.SetActive(true);
		StartCoroutine(IGetTextureForDetailView(detailView, url, backUrl));
	}

	public void closeDetailView()
	{
		// Resetting isBack makes the next opened view flip to the back first.
		isBack = true;
		detailView.SetActive(false);
	}

	public void rotateDetailView()
	{

		// The first half-turn brings the icon edge-on at 90 degrees on Y; only then is the sprite
		// swapped and the icon turned back to 0, so the change is not seen mid-turn. backCard
		// stays null until a back image has loaded.
		detailView.transform.Find("bg").Find("icon").transform.DOLocalRotate(new Vector3(0f, 90f, 0f), 0.5f, true).SetEase(Ease.InQuart).onComplete = delegate()
		{
			detailView.transform.Find("bg").Find("icon").transform.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.5f, true).SetEase(Ease.InQuart);
			if(isBack)
			{
				isBack = false;
				detailView.transform.Find("bg").Find("icon").GetComponent<Image>().sprite = backCard;
			}
			else
			{
				isBack = true;
				detailView.transform.Find("bg").Find("icon").GetComponent<Image>().sprite = positiveCard;
			}
		};;
	}

	IEnumerator IGetTextureForDetailView(GameObject item, string url, string backUrl)
	{
		// Front and back download one after the other; the front is shown as soon as it arrives,
		// while the back is only stored for rotateDetailView.
		WWW www = new WWW(url);

		yield return www;

		if (www.error == null && www.progress >= 1) 
		{ 
			Texture2D texture = www.texture;
			Sprite img = Sprite.Create(texture ,new Rect(0f, 0f, texture.width, texture.height), new Vector2(0f, 0f));
			item.transform.Find("bg").Find("icon").GetComponent<Image>().sprite = img;
			item.transform.Find("bg").Find("icon").GetComponent<Image>().color = new Color(1,1,1,1);
			positiveCard = img;
		}


		WWW www1 = new WWW(backUrl);

		yield return www1;

		if (www1.error == null && www1.progress >= 1) 
		{ 
			Texture2D texture = www1.texture;
			Sprite img_back = Sprite.Create(texture ,new Rect(0f, 0f, texture.width, texture.height), new Vector2(0f, 0f));
			backCard = img_back;
		}
	}
}

using UnityEngine;
using UnityEngine.SceneManagement;

public class getSuccessAlert : MonoBehaviour {
	public void showSprite()
	{
		SceneManager.LoadScene ("Library");
	}

	/// <summary>
	/// This only hides the alert, while showSprite loads Library.
	/// </summary>
	public void go()
	{
		this.gameObject.SetActive (false);
	}
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

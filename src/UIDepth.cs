/*
 * Sets the sorting order at start: for UI, through its own Canvas (added if missing) with override
 * sorting; otherwise on every child Renderer.
 */
using UnityEngine;

public class UIDepth : MonoBehaviour {

	public int order;
	public bool isUI = true;
	// Use this for initialization
	void Start () {
		if (isUI) {
			Canvas canvas = this.GetComponent<Canvas> ();
			if (canvas == null) {
				canvas = this.gameObject.AddComponent<Canvas> ();
			}
			canvas.overrideSorting = true;
			canvas.sortingOrder = order;
		} else {

			Renderer[] renders = this.GetComponentsInChildren<Renderer> ();

			foreach (Renderer render in renders) {
				
				render.sortingOrder = order;
			}
		}

	}
}

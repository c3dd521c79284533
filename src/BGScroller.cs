using UnityEngine;

public class BGScroller : MonoBehaviour {

    
    // 捲動速度
    public float scrollSpeed;
    // 方塊前後距離
    public float tileSizeZ;

    // 方塊初始位置
    private Vector3 startPosition;

    // Use this for initialization
    void Start () {
        startPosition = transform.position;
    }
    
    // Update is called once per frame
    void Update () {
        // Repeat 
        float newPosition = Mathf.Repeat(Time.time * scrollSpeed, tileSizeZ);
        // Moves diagonally up-left, wrapping every tileSizeZ units so the tiled background loops;
        // e.g. speed 2, size 10 wraps every 5 seconds.
        transform.position = startPosition + (new Vector3(-1, 1, 0) * newPosition);
    }
}

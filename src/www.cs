/*
 * Debug panel drawn with OnGUI: two buttons request the same endpoint, one as a GET and one as a
 * POST with a one-byte body. The coroutine puts the error or the raw response text in the label,
 * then parses the JSON and logs its msg and description fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;
public class www : MonoBehaviour {

    string m_info = "Nothing";

    private void OnGUI()
    {
        // The group is 500 by 200, with its top-left corner 100 pixels up and left of screen
        // center. The label and buttons are placed inside it.
        GUI.BeginGroup(new Rect((Screen.width * 0.5f - 100), (Screen.height * 0.5f-100) , 500, 200), string.Empty);
        GUI.Label(new Rect(10, 10, 400, 30), m_info);

        if (GUI.Button(new Rect(10,50,150,30),"Get Data"))
        {
            StartCoroutine(IGetData());
        }
        if (GUI.Button(new Rect(10, 100, 150, 30), "Post Data"))
        {
            StartCoroutine(IGetData(new byte[1]));
        }

        GUI.EndGroup();

    }
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    IEnumerator IGetData(byte[] postData = null)
    {
        // A null postData makes WWW send a GET and a byte array makes it POST. The header
        // dictionary is empty, so no cookie is sent.
        WWW www = new WWW("https://api.sample-host.example:4005/program/cdn/upload/token", postData, new Dictionary<string, string>());
        yield return www;
        if (www.error != null)
        {
            m_info = www.error;
            yield break;
        }
        m_info = www.text;
        // The raw text is already in the label before parsing, so it stays visible even if parsing
        // the fields fails.
        JsonData jd = JsonMapper.ToObject(www.text);

        //取出data中的遍历数据
        string msg = jd["msg"].ToString();
        string description = jd["description"].ToString();

        Debug.Log("msg:"+ msg +",description:"+ description);
    }
}

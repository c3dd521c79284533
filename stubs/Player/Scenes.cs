// Part of the host (stand-in for the Unity player): builds each scene's objects, just those that the
// scripts of that scene look up, hold in fields, Find or GetComponent, with the names they use.
// Inspector values (sprites, tips, movie names, clip lengths) are blank placeholders; item templates
// are prefabs, outside the scene.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public static void Build(string name)
    {
        switch (name)
        {
            case "login": Login(); break;
            case "main": Main(); break;
            default: throw new ArgumentException("no scene " + name);
        }
    }

    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        go.SetActive(active);
        return go;
    }

    static GameObject Label(string name, GameObject parent, string text = "", bool active = true)
    {
        GameObject go = Obj(name, parent, active);
        go.AddComponent<Text>().text = text;
        return go;
    }

    static GameObject Picture(string name, GameObject parent, bool active = true)
    {
        GameObject go = Obj(name, parent, active);
        go.AddComponent<Image>();
        return go;
    }

    static GameObject Tap(string name, GameObject parent, bool interactable = true)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<Button>().interactable = interactable;
        return go;
    }

    /// <summary>A button that loads a scene, with its click sound.</summary>
    static GameObject SceneButton(string name, GameObject parent, bool sound = true, bool interactable = true)
    {
        GameObject go = Tap(name, parent, interactable);
        go.AddComponent<LoadNewScene>().music = sound ? Sound(go) : null;
        return go;
    }

    static GameObject Alert(string name, GameObject parent, bool active = false)
    {
        GameObject go = Obj(name, parent, active);
        var alert = go.AddComponent<AlertViewController>();
        alert.title = name;
        alert.msg = name + " message";
        alert.titleLabel = Label("titleLabel", go);
        alert.msgLabel = Label("msgLabel", go);
        alert.okButton = Tap("okButton", go);
        return go;
    }

    static AudioSource Sound(GameObject go, float length = 0.3f)
    {
        var source = go.AddComponent<AudioSource>();
        source.clip = new AudioClip(go.name + " sound", length);
        return source;
    }

    static Sprite Blank(int width, int height)
    {
        return Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2());
    }

    static GameObject TopInfo(GameObject canvas)
    {
        GameObject top = Obj("顶部信息", canvas);
        var info = top.AddComponent<UpdateTopInfo>();
        info.gold = Label("Text", Obj("金币", top));
        info.ball = Label("Text", Obj("源码球", top));
        info.ruby = Label("Text", Obj("宝石", top));
        info.goldAlertView = Alert("goldAlertView", canvas);
        info.ballAlertView = Alert("ballAlertView", canvas);
        info.rubyAlertView = Alert("rubyAlertView", canvas);
        return top;
    }

    static void Login()
    {
        GameObject canvas = Obj("Canvas");
        canvas.AddComponent<cn.sharesdk.unity3d.ShareSDK>();
        Sound(canvas);
        var login = canvas.AddComponent<LoginScript>();
        login.username = Obj("username", canvas).AddComponent<InputField>();
        login.password = Obj("password", canvas).AddComponent<InputField>();
        // LoginScript hides these itself when it starts.
        login.loginFailure = Alert("loginFailure", canvas, true);
        login.loginFailureWechat = Alert("loginFailureWechat", canvas, true);
        login.loginFailureQQ = Alert("loginFailureQQ", canvas, true);
        login.loginThirdError = Alert("loginThirdError", canvas, true);
        login.loginError = Alert("loginError", canvas, true);
        login.checkAlertView = Alert("checkAlertView", canvas, true);
        login.loadingView = Obj("loadingView", canvas);
        foreach (string name in new[] { "loginBtn", "wechatBtn", "qqBtn", "freeBtn" })
        {
            GameObject button = Tap(name, canvas);
            Sound(button);
            button.AddComponent<ButtonAudio>();
        }
    }

    static void Main()
    {
        var scroller = Picture("Background", null).AddComponent<BGScroller>();
        scroller.scrollSpeed = 20;
        scroller.tileSizeZ = 100;
        GameObject canvas = Obj("Canvas");
        var main = canvas.AddComponent<MainScript>();
        main.icon = Picture("icon", canvas);
        main.nameLabel = Label("nameLabel", canvas);
        main.titleLabel = Label("titleLabel", canvas);
        main.freeText = Label("freeText", canvas, "guest");
        main.scanButton = SceneButton("scanButton", canvas);
        main.libraryButton = SceneButton("libraryButton", canvas);
        main.boxButton = SceneButton("boxButton", canvas);
        main.shopButton = SceneButton("shopButton", canvas);
        SceneButton("aboutButton", canvas);
        main.errorAlert = Alert("errorAlert", canvas);
        main.settingAlert = Alert("settingAlert", canvas);
        main.checkAlertView = Alert("checkAlertView", canvas);
        TopInfo(canvas);
    }
}

// Part of the host (stand-in for the Unity player): builds each scene's objects, just those that the
// scripts of that scene look up, hold in fields, Find or GetComponent, with the names they use.
// Inspector values (sprites, tips, movie names, clip lengths) are blank placeholders; item templates
// are prefabs, outside the scene.
using System;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

public static class Scenes
{
    public static void Build(string name)
    {
        // An unknown scene name throws here, whereas Unity's SceneManager.LoadScene only logs an
        // error for a scene that is not in the build and carries on.
        switch (name)
        {
            case "login": Login(); break;
            case "main": Main(); break;
            case "about": About(); break;
            case "LoadingScene": Loading(); break;
            case "debug": Obj("www").AddComponent<www>(); break;
            case "Library": Library(); break;
            case "UpdateSprite": UpdateSprite(); break;
            case "box": Boxes(); break;
            case "openBox": OpenBox(); break;
            case "shop": Shop(); break;
            case "scan": Scan(); break;
            case "scan_success": ScanSuccess(); break;
            case "scan_failure": Obj("alert", Obj("Canvas")).AddComponent<getFailureAlert>(); break;
            default: throw new ArgumentException("no scene " + name);
        }
    }

    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            // Built in the parent's space, as a scene file places its objects.
            go.transform.parent = parent.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = new Vector3(1, 1, 1);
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

    static GameObject Tap(string name, GameObject parent, bool interactable = true, bool active = true)
    {
        GameObject go = Obj(name, parent, active);
        go.AddComponent<Button>().interactable = interactable;
        return go;
    }

    static GameObject Sized(GameObject go, float width, float height, float x = 0, float y = 0)
    {
        // Unity gives an object made with new GameObject a plain Transform, not a RectTransform,
        // so there this lookup finds nothing for objects built by Obj; here each sized object is
        // treated as having one.
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    /// <summary>Takes an item template out of the scene.</summary>
    static GameObject Prefab(GameObject go)
    {
        Engine.Prefab(go);
        return go;
    }

    static void Back(GameObject canvas)
    {
        Tap("backButton", canvas).AddComponent<BackToMain>();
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
        // Unity's AudioClip has no public constructor, since clips come from assets or from
        // AudioClip.Create; here a clip is made from just a name and a length.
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

    static void About()
    {
        GameObject canvas = Obj("Canvas");
        var about = canvas.AddComponent<AboutController>();
        about.content = Picture("content", canvas);
        about.imgs = new[] { Blank(640, 1136), Blank(641, 1136), Blank(642, 1136) };
    }

    static void Loading()
    {
        GameObject canvas = Obj("Canvas");
        var loading = canvas.AddComponent<Loading>();
        loading.titleLabel = Label("titleLabel", canvas);
        loading.msg = new[] { "tip 1", "tip 2", "tip 3" };
    }

    static void Library()
    {
        GameObject canvas = Obj("Canvas");
        var list = canvas.AddComponent<LibraryList>();
        list.content = Sized(Obj("content", canvas), 720, 1600);
        list.owner = Sized(Obj("owner", list.content), 720, 400);
        list.no_owner = Sized(Obj("no_owner", list.content), 720, 400, 0, -600);
        list.spriteItem = Prefab(LibraryCard("spriteItem", true));
        list.noSpriteItem = Prefab(LibraryCard("noSpriteItem", false));
        list.bottomInfo = Label("bottomInfo", canvas);
        list.alertView = Obj("alertView", canvas);
        list.detailView = Obj("detailView", canvas);
        Picture("icon", Obj("bg", list.detailView));
        Back(canvas);
    }

    static GameObject LibraryCard(string name, bool owned)
    {
        GameObject card = Sized(Obj(name), 200, 260, -240, -130);
        GameObject bg = Obj("bg", card);
        Label("title", Obj("bar", bg));
        Picture("icon", bg);
        if (owned)
        {
            card.AddComponent<Button>();
            Sound(card);
            var detail = card.AddComponent<ItemDetail>();
            detail.slider = Obj("Slider", card);
            detail.slider.AddComponent<Slider>();
            Label("Text", detail.slider);
            detail.selectedBg = Picture("selectedBg", card, false);
            detail.infoButton = Tap("infoButton", card, active: false);
            detail.updateButton = Tap("updateButton", card, active: false);
        }
        return card;
    }

    static void UpdateSprite()
    {
        GameObject canvas = Obj("Canvas");
        // The whole background is the button back to the library.
        GameObject bgButton = Tap("bgButton", canvas, false);
        var update = bgButton.AddComponent<UpdateSpriteController>();
        update.bgButton = bgButton;
        update.bgLigth = Picture("bgLigth", canvas);
        update.sprite = Obj("sprite", canvas);
        update.sprite.transform.localScale = Vector3.zero;
        update.icon = Picture("icon", update.sprite);
        update.nameLabel = Label("nameLabel", canvas);
        update.levelLabel = Label("levelLabel", canvas);
        update.sliderGameObject = Obj("Slider", canvas);
        update.sliderGameObject.AddComponent<Slider>();
        update.sliderTextLabel = Label("Text", update.sliderGameObject);
        update.rubyView = Obj("rubyView", canvas);
        update.rubyView.transform.localScale = Vector3.zero;
    }

    static void Boxes()
    {
        GameObject canvas = Obj("Canvas");
        var list = canvas.AddComponent<BoxList>();
        list.content = Sized(Obj("content", canvas), 720, 600);
        list.item = Prefab(Sized(Obj("boxItem"), 200, 240, -240, -120));
        list.item.AddComponent<BoxDetail>();
        Label("Text", list.item);
        Picture("box", list.item);
        Tap("Button", list.item);
        list.alertView = Obj("alertView", canvas);
        list.bottomInfo = Label("bottomInfo", canvas);
        Back(canvas);
    }

    static void OpenBox()
    {
        GameObject canvas = Obj("Canvas");
        var open = canvas.AddComponent<OpenBoxController>();
        open.bg = Picture("bg", canvas);
        // The cards start below the screen and move in.
        open.spriteCard = Sized(Obj("spriteCard", canvas), 200, 260, 0, -1200);
        open.ballCard = Sized(Obj("ballCard", canvas), 200, 260, -140, -1200);
        open.moneyCard = Sized(Obj("moneyCard", canvas), 200, 260, 150, -1200);
        open.spriteIcon = Picture("spriteIcon", open.spriteCard);
        open.ballIcon = Picture("ballIcon", open.ballCard);
        open.ballLabel = Label("ballLabel", open.ballCard);
        open.moneyLabel = Label("moneyLabel", open.moneyCard);
        open.audioSource = Sound(canvas, 1);
        open.backButton = SceneButton("backButton", canvas, false, false);
        open.bgs = new[] { Blank(720, 1280), Blank(721, 1280), Blank(722, 1280) };
        open.movies = new[] { "box1", "box2", "box3" };
    }

    static void Shop()
    {
        GameObject canvas = Obj("Canvas");
        var shop = canvas.AddComponent<ShopController>();
        shop.content = Sized(Obj("content", canvas), 720, 1200);
        GameObject top = TopInfo(canvas);
        GameObject error = Alert("BuyError", canvas);
        shop.spriteItem = Prefab(ShopCard("spriteItem", true));
        var creature = shop.spriteItem.AddComponent<ShopSpriteItem>();
        shop.spriteItem.tag = "shopSpriteItem";
        creature.goldPlane = shop.spriteItem.transform.Find("Panel").gameObject;
        creature.sliderView = shop.spriteItem.transform.Find("bg/Slider").gameObject;
        creature.sliderLabel = shop.spriteItem.transform.Find("bg/Slider/Text").gameObject;
        creature.selectedBg = Picture("selectedBg", shop.spriteItem);
        creature.buyButton = Tap("buy", shop.spriteItem, active: false);
        Label("gold", creature.buyButton);
        creature.selectedBgSprite = Blank(210, 270);
        creature.normalBgSprite = Blank(200, 260);
        creature.clickAudio = new AudioClip("click", 0.2f);
        creature.buyAudio = new AudioClip("buy", 0.5f);
        shop.ballItem = Prefab(ShopCard("ballItem", false));
        shop.ballItem.AddComponent<ShopBallItem>();
        Label("Text", Obj("count", shop.ballItem.transform.Find("bg").gameObject));
        shop.boxItem = Prefab(ShopCard("boxItem", false));
        shop.boxItem.AddComponent<ShopBoxItem>();

        shop.buyBallView = Obj("buyBallView", canvas, false);
        var ball = shop.buyBallView.AddComponent<BallBuyViewController>();
        ball.icon = Picture("icon", shop.buyBallView);
        ball.nameLabel = Label("nameLabel", shop.buyBallView);
        ball.goldLabel = Label("goldLabel", shop.buyBallView);
        ball.msgLabel = Label("msgLabel", shop.buyBallView);
        ball.buyButton = Tap("buyButton", shop.buyBallView);
        ball.buyError = error;
        ball.topInfo = top;

        shop.buyBoxView = Obj("buyBoxView", canvas, false);
        var box = shop.buyBoxView.AddComponent<boxBuyViewController>();
        box.icon = Picture("icon", shop.buyBoxView);
        box.nameLabel = Label("nameLabel", shop.buyBoxView);
        box.rubyLabel = Label("rubyLabel", shop.buyBoxView);
        box.goldLabel = Label("goldLabel", shop.buyBoxView);
        box.ballLabel = Label("ballLabel", shop.buyBoxView);
        box.msgLabel = Label("msgLabel", shop.buyBoxView);
        box.buyButton = Tap("buyButton", shop.buyBoxView);
        box.buyError = error;
        box.topInfo = top;

        // No script opens this dialog, so it is shown from the start; its inspector values name the
        // shop's first creature.
        GameObject dialog = Obj("buySpriteView", canvas);
        var sprite = dialog.AddComponent<SpriteBuyViewController>();
        sprite.icon = Picture("icon", dialog);
        sprite.nameLabel = Label("nameLabel", dialog);
        sprite.sliderView = Obj("Slider", dialog);
        sprite.sliderView.AddComponent<Slider>();
        sprite.sliderLabel = Label("Text", sprite.sliderView);
        sprite.goldLabel = Label("goldLabel", dialog);
        sprite.buyLoading = Obj("buyLoading", dialog, false);
        sprite.buyError = error;
        sprite.topInfo = top;
        sprite.spriteName = "Leafling";
        sprite.icon_url = Global.domain + "/img/leafling-80x80.png";
        sprite.maxValue = "5";
        sprite.currentValue = "6";
        sprite.gold = "120";
        sprite.type = "1";
        sprite.id = "1";

        shop.loadingView = Obj("loadingView", canvas);
        Back(canvas);
    }

    /// <summary>A shop card: bg with its icon and title bar, and the Panel with the price; a creature's has a slider.</summary>
    static GameObject ShopCard(string name, bool creature)
    {
        GameObject card = Sized(Obj(name), 200, 280, -240, -140);
        Sound(card);
        GameObject bg = Obj("bg", card);
        GameObject icon = Picture("icon", bg);
        Label("title", Obj("bar", creature ? icon : bg));
        if (creature)
        {
            GameObject bgSlider = Obj("Slider", bg);
            bgSlider.AddComponent<Slider>();
            Label("Text", bgSlider);
        }
        Label("gold", Obj("Panel", card));
        return card;
    }

    static void Scan()
    {
        GameObject camera = Obj("Camera");
        var gyro = camera.AddComponent<GyroController>();
        gyro.music = Sound(camera, 1);
        GameObject model = Obj("ModelContent");
        var depth = model.AddComponent<UIDepth>();
        depth.isUI = false;
        depth.order = 5;
        GameObject catchModel = Obj("catchModel", model);
        // Unity's Animator takes its states from an AnimatorController asset and has no states
        // array; here each state is listed in place with a trigger name, a length and its
        // StateMachineBehaviour instances.
        catchModel.AddComponent<Animator>().states = new[]
        {
            new AnimatorState { name = "successful", trigger = "success", length = 1, behaviours = new StateMachineBehaviour[] { new successAnimEnd() } },
            new AnimatorState { name = "defeated", trigger = "failure", length = 1, behaviours = new StateMachineBehaviour[] { new failureAnimEnd() } },
        };
        GameObject plane = Obj("plane", catchModel);
        plane.tag = "modelPlane";
        // Unity cannot add the base Renderer type with AddComponent and needs a concrete renderer
        // such as MeshRenderer; this stub adds the base type directly.
        plane.AddComponent<Renderer>();

        GameObject canvas = Obj("Canvas");
        canvas.AddComponent<UIDepth>().order = 10;
        var picker = canvas.AddComponent<picker>();
        gyro.pickerCS = picker;
        picker.spriteNumberLabel = Label("spriteNumberLabel", canvas);
        picker.ballCountEmptyAlert = Alert("ballCountEmptyAlert", canvas, true);
        picker.bagAlert = Alert("bagAlert", canvas);
        foreach (string hint in new[] { "up", "down", "left", "right", "瞄准提示" })
        {
            Label(hint, canvas, hint);
        }
        gyro.countDown = Label("countDown", canvas, "3");
        gyro.target = Picture("target", canvas);
        gyro.errorAlert = Alert("errorAlert", canvas, true);
        var photo = Tap("photoButton", canvas).AddComponent<Takephoto>();
        photo.alertView = Alert("photoAlert", canvas, true);

        GameObject target = Obj("ImageTarget");
        target.AddComponent<TrackableBehaviour>().TrackableName = "card";
        target.AddComponent<WireframeTrackableEventHandler>();
        GameObject mesh = Obj("mesh", target);
        // As with the plane, Unity would not add the base Renderer or Collider types themselves;
        // this stub adds them to the mesh directly.
        mesh.AddComponent<Renderer>();
        mesh.AddComponent<Collider>();
        mesh.AddComponent<WireframeBehaviour>();
        Obj("Word").AddComponent<WordBehaviour>();
    }

    static void ScanSuccess()
    {
        GameObject canvas = Obj("Canvas");
        var success = canvas.AddComponent<pickerSuccess>();
        success.bgLigth = Picture("bgLigth", canvas);
        success.iconView = Picture("iconView", canvas);
        Obj("alert", canvas).AddComponent<getSuccessAlert>();
    }
}

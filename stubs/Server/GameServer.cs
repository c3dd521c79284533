// Stand-in for the game's HTTP server: a plain server on a loopback port whose data (players, creature
// cards, boxes, the shop, the wild creatures) comes from data.json and is held in memory while it runs.
// Replies take the shapes that the game's scripts read.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

public class GameData
{
    /// <summary>The lowest client version that needs no update.</summary>
    public string minimum_version;
    public List<PlayerData> players;
    public List<SpriteData> sprites;
    public List<WildSprite> wild;
    public List<BoxType> box_types;
    public StoreData store;
}

public class PlayerData
{
    public string username, password, union_id, open_id, nickname, avatar;
    public int gold, balls, gems;
    public List<Card> cards;
    public List<Box> boxes;
    internal int nextWild;
    internal WildSprite lastShown;
}

public class Card { public int sprite, level, num; }
public class Box { public int id, type; }
public class SpriteData
{
    public int id, upgradeCount;
    public string name, preview, reward_img, detail_image, evolution_img;
}
public class WildSprite { public int sprite; public bool catchable; }
public class BoxType
{
    public int id, money, balls, sprite;
    public string box_name, box_image_url, ball_icon;
}
public class StoreData
{
    public List<StoreSprite> sprite;
    public List<StoreBall> spriteBall;
    public List<StoreBox> treasureBox;
}
public class StoreSprite { public int id, sprite, need_gold; }
public class StoreBall
{
    public int id, gold, num;
    public string name, img_url, description;
}
public class StoreBox
{
    public int id, box_type, need_masonry;
    public string description;
}

public class GameServer : IDisposable
{
    const int SpriteGoods = 1, BallGoods = 2, BoxGoods = 3;
    static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    public readonly GameData data;
    readonly Dictionary<string, PlayerData> sessions = new Dictionary<string, PlayerData>();
    readonly HttpListener listener = new HttpListener();

    public string url { get; }

    /// <summary>Starts on the given loopback port, or on a free one.</summary>
    public GameServer(int port = 0)
    {
        // Each start reads the same embedded data.json. All later changes, including purchases,
        // catches, upgrades, opened boxes and sessions, live only in this instance's memory.
        using (Stream stream = typeof(GameServer).Assembly.GetManifestResourceStream("data.json"))
        {
            data = JsonSerializer.Deserialize<GameData>(stream, json);
        }
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        url = "http://127.0.0.1:" + port;
        listener.Prefixes.Add(url + "/");
        listener.Start();
        Task.Run(Serve);
    }

    public void Dispose()
    {
        listener.Close();
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                lock (data)
                {
                    Handle(context);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("server: " + e.Message);
                context.Response.StatusCode = 500;
            }
            context.Response.Close();
        }
    }

    void Handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string path = request.Url.AbsolutePath;
        // Every image path gets a transparent PNG, with no real artwork served. Its size comes
        // from a trailing WxH in the name, so leafling-80x80.png gives 80 by 80; any other name
        // gives 64 by 64.
        if (path.StartsWith("/img/"))
        {
            Match size = Regex.Match(path, @"(\d+)x(\d+)\.png$");
            Write(context, "image/png", size.Success ? Png(int.Parse(size.Groups[1].Value), int.Parse(size.Groups[2].Value)) : Png(64, 64));
            return;
        }
        Dictionary<string, string> form = Form(request);
        PlayerData player = SessionOf(request, out string sid);
        object reply;
        switch (path)
        {
            case "/login":
                player = data.players.Find(p => p.username == Field(form, "username") && p.password == Field(form, "password"));
                reply = player == null
                    ? new { code = 201, data = new { content = "wrong username or password" } }
                    : (object)new { code = 200, data = new { userInfo = new { player.avatar, player.nickname, player.gold, treasure_num = player.balls, masonry = player.gems } } };
                break;
            case "/login/weixin":
            case "/login/qq":
                player = path == "/login/qq"
                    ? data.players.Find(p => p.open_id == Field(form, "open_id"))
                    : data.players.Find(p => p.union_id == Field(form, "union_id"));
                reply = player == null
                    ? new { msg = "fail", data = "unknown account" }
                    : (object)new { msg = "ok", data = new { userInfo = new { player.avatar, player.nickname, player.gold, treasure_num = player.balls } } };
                break;
            case "/check-version":
                reply = new { code = 200, data = new { must_update = Older(request.QueryString["local_version"] ?? "", data.minimum_version) } };
                break;
            // The token is made up locally from the request method and a random GUID. No CDN is
            // contacted and nothing checks the token later.
            case "/program/cdn/upload/token":
                reply = new { msg = "ok", description = request.HttpMethod + " upload token " + Guid.NewGuid().ToString("N") };
                break;
            default:
                // Everything else needs a session.
                reply = player == null ? new { code = 210 } : Play(path, player, form);
                break;
        }
        if (reply == null)
        {
            context.Response.StatusCode = 404;
            Write(context, "text/plain", Encoding.UTF8.GetBytes("not found: " + path));
            return;
        }
        if (path.StartsWith("/login") && player != null)
        {
            sid = Guid.NewGuid().ToString("N");
            sessions[sid] = player;
        }
        if (sid != null && player != null)
        {
            context.Response.Headers["Set-Cookie"] = "sid=" + sid + "; Path=/; HttpOnly";
        }
        Write(context, "application/json", JsonSerializer.SerializeToUtf8Bytes(reply, json));
    }

    /// <summary>The replies for a player with a session; null for an unknown path.</summary>
    object Play(string path, PlayerData player, Dictionary<string, string> form)
    {
        SpriteData sprite;
        switch (path)
        {
            case "/":
                return new { code = 200 };
            case "/user/get_gold_and_ballCount":
                return new { code = 200, data = new { player.gold, treasure_num = player.balls, masonry = player.gems } };
            case "/sprite/getsprite":
                return new
                {
                    code = 200,
                    data = new
                    {
                        mySprite = player.cards.Select(card =>
                        {
                            SpriteData s = SpriteOf(card.sprite);
                            return new { s.id, s.name, s.preview, s.reward_img, s.detail_image, card.num, spriteLevel = card.level, s.upgradeCount };
                        }),
                        notMySprite = data.sprites.Where(s => CardOf(player, s.id) == null).Select(s => new { s.id, s.name, s.preview, s.reward_img }),
                    },
                };
            case "/sprite/sprite_upgrade":
                // A level takes upgradeCount of the card's copies.
                Card upgraded = CardOf(player, Number(form, "sprite_id"));
                sprite = upgraded == null ? null : SpriteOf(upgraded.sprite);
                if (sprite == null || upgraded.num < sprite.upgradeCount)
                {
                    return new { code = 201 };
                }
                upgraded.num -= sprite.upgradeCount;
                upgraded.level++;
                return new { code = 200, data = new { sprite.evolution_img } };
            case "/sprite/showsprite":
                // The wild creatures in turn.
                player.lastShown = data.wild[player.nextWild++ % data.wild.Count];
                sprite = SpriteOf(player.lastShown.sprite);
                return new { code = 200, data = new { isCatch = player.lastShown.catchable ? "1" : "0", treasure_num = player.balls, sprite.reward_img, spriteUrl = sprite.preview, sprite.name } };
            case "/sprite/catchsprite":
                if (player.balls == 0)
                {
                    return new { code = 201 };
                }
                player.balls--;
                if (player.lastShown != null && player.lastShown.catchable)
                {
                    AddCards(player, player.lastShown.sprite, 1);
                }
                return new { code = 200 };
            case "/treasure-box/get":
                return new
                {
                    code = 200,
                    content = new
                    {
                        treasureBox = player.boxes.Select(box =>
                        {
                            BoxType type = BoxTypeOf(box.type);
                            return new { box.id, treasure_box_id = box.type, type.box_image_url, type.box_name };
                        }),
                    },
                };
            case "/treasure-box/open":
                Box opened = player.boxes.Find(box => box.id == Number(form, "user_box_id"));
                if (opened == null)
                {
                    return new { code = 201 };
                }
                player.boxes.Remove(opened);
                BoxType rewards = BoxTypeOf(opened.type);
                player.gold += rewards.money;
                player.balls += rewards.balls;
                AddCards(player, rewards.sprite, 1);
                sprite = SpriteOf(rewards.sprite);
                return new { code = 200, data = new { rewards.money, spriteBallCount = rewards.balls, spriteBallIcon = rewards.ball_icon, spriteIcon = sprite.preview, spriteName = sprite.name } };
            case "/store/ar_store":
                return new
                {
                    code = 200,
                    data = new
                    {
                        sprite = data.store.sprite.Select(item =>
                        {
                            SpriteData s = SpriteOf(item.sprite);
                            return new { item.id, type = SpriteGoods, s.preview, s.name, item.need_gold, need_sprite_num = s.upgradeCount, own_sprite_num = CardOf(player, s.id)?.num ?? 0 };
                        }),
                        spriteBall = data.store.spriteBall.Select(item => new { item.id, type = BallGoods, item.img_url, item.name, item.gold, item.num, item.description }),
                        treasureBox = data.store.treasureBox.Select(item =>
                        {
                            BoxType type = BoxTypeOf(item.box_type);
                            return new { item.id, type = BoxGoods, type.box_image_url, name = type.box_name, able_gold = type.money, sprite_ball_num = type.balls, item.description, item.need_masonry };
                        }),
                    },
                };
            case "/store/buy_commodity":
                return Buy(player, Number(form, "id"), Number(form, "number"), Number(form, "type"));
            default:
                return null;
        }
    }

    /// <summary>Creatures and balls cost gold, boxes cost gems; a short balance answers code 201.</summary>
    object Buy(PlayerData player, int id, int number, int type)
    {
        StoreSprite creature = type == SpriteGoods ? data.store.sprite.Find(item => item.id == id) : null;
        StoreBall pack = type == BallGoods ? data.store.spriteBall.Find(item => item.id == id) : null;
        StoreBox boxes = type == BoxGoods ? data.store.treasureBox.Find(item => item.id == id) : null;
        if (creature == null && pack == null && boxes == null)
        {
            return new { code = 404 };
        }
        // A pack's price is for its num balls; number is the balls bought.
        int cost = creature != null ? creature.need_gold * number : pack != null ? pack.gold * number / pack.num : boxes.need_masonry * number;
        ref int balance = ref boxes != null ? ref player.gems : ref player.gold;
        if (balance < cost)
        {
            return new { code = 201 };
        }
        balance -= cost;
        if (creature != null)
        {
            AddCards(player, creature.sprite, number);
        }
        else if (pack != null)
        {
            player.balls += number;
        }
        else
        {
            for (int i = 0; i < number; i++)
            {
                player.boxes.Add(new Box { id = data.players.SelectMany(p => p.boxes).Select(b => b.id).DefaultIfEmpty().Max() + 1, type = boxes.box_type });
            }
        }
        return new { code = 200 };
    }

    SpriteData SpriteOf(int id) { return data.sprites.Find(s => s.id == id); }
    BoxType BoxTypeOf(int id) { return data.box_types.Find(t => t.id == id); }
    static Card CardOf(PlayerData player, int sprite) { return player.cards.Find(c => c.sprite == sprite); }

    static void AddCards(PlayerData player, int sprite, int number)
    {
        Card card = CardOf(player, sprite);
        if (card == null)
        {
            player.cards.Add(new Card { sprite = sprite, level = 1, num = number });
        }
        else
        {
            card.num += number;
        }
    }

    static int Number(Dictionary<string, string> form, string name)
    {
        return int.TryParse(Field(form, name), out int n) ? n : 0;
    }

    static void Write(HttpListenerContext context, string type, byte[] body)
    {
        context.Response.ContentType = type;
        context.Response.OutputStream.Write(body, 0, body.Length);
    }

    PlayerData SessionOf(HttpListenerRequest request, out string sid)
    {
        sid = null;
        foreach (string part in (request.Headers["Cookie"] ?? "").Split(';'))
        {
            string pair = part.Trim();
            if (pair.StartsWith("sid=") && sessions.TryGetValue(pair.Substring(4), out PlayerData player))
            {
                sid = pair.Substring(4);
                return player;
            }
        }
        return null;
    }

    static Dictionary<string, string> Form(HttpListenerRequest request)
    {
        var form = new Dictionary<string, string>();
        string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
        foreach (string pair in body.Split('&'))
        {
            int equals = pair.IndexOf('=');
            if (equals > 0)
            {
                form[WebUtility.UrlDecode(pair.Substring(0, equals))] = WebUtility.UrlDecode(pair.Substring(equals + 1));
            }
        }
        return form;
    }

    static string Field(Dictionary<string, string> form, string name)
    {
        return form.TryGetValue(name, out string value) ? value : null;
    }

    static bool Older(string version, string minimum)
    {
        int[] a = Numbers(version), b = Numbers(minimum);
        for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
        {
            int x = i < a.Length ? a[i] : 0, y = i < b.Length ? b[i] : 0;
            if (x != y)
            {
                return x < y;
            }
        }
        return false;
    }

    static int[] Numbers(string version)
    {
        return version.Split('.').Select(part => int.TryParse(part, out int n) ? n : 0).ToArray();
    }

    /// <summary>A blank (transparent) PNG of the given size.</summary>
    static byte[] Png(int width, int height)
    {
        var pixels = new MemoryStream();
        using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
        {
            zlib.Write(new byte[(width * 4 + 1) * height]);
        }
        var png = new MemoryStream();
        png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
        var header = new byte[13];
        BigEndian(header, 0, width);
        BigEndian(header, 4, height);
        header[8] = 8;
        header[9] = 6;
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", pixels.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void Chunk(Stream png, string type, byte[] content)
    {
        var length = new byte[4];
        BigEndian(length, 0, content.Length);
        png.Write(length);
        byte[] typed = Encoding.ASCII.GetBytes(type).Concat(content).ToArray();
        png.Write(typed);
        uint crc = 0xFFFFFFFF;
        foreach (byte b in typed)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
            {
                crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
        }
        var sum = new byte[4];
        BigEndian(sum, 0, (int)~crc);
        png.Write(sum);
    }

    static void BigEndian(byte[] buffer, int offset, int value)
    {
        buffer[offset] = (byte)(value >> 24);
        buffer[offset + 1] = (byte)(value >> 16);
        buffer[offset + 2] = (byte)(value >> 8);
        buffer[offset + 3] = (byte)value;
    }
}

// Stand-in for the ShareSDK sign-in plug-in (cn.sharesdk.unity3d): the WeChat and QQ accounts signed
// in on the device are host data (the Player's `account` command); no sign-in service is reached.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType { WeChat, QQ }

    public enum ResponseState { Success, Fail, Cancel }

    public class ShareSDK : MonoBehaviour
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

        /// <summary>The account id signed in on the device for each platform.</summary>
        public static readonly Dictionary<PlatformType, string> accounts = new Dictionary<PlatformType, string>();

        public EventHandler authHandler;
        public EventHandler showUserHandler;
        readonly HashSet<PlatformType> authorized = new HashSet<PlatformType>();
        int requests;

        public bool IsClientValid(PlatformType type)
        {
            return accounts.ContainsKey(type);
        }

        /// <summary>Success when the platform has an account on the device, else Cancel.</summary>
        public int Authorize(PlatformType type)
        {
            bool signedIn = accounts.ContainsKey(type);
            if (signedIn)
            {
                authorized.Add(type);
            }
            authHandler(++requests, signedIn ? ResponseState.Success : ResponseState.Cancel, type, new Hashtable());
            return requests;
        }

        public Hashtable GetAuthInfo(PlatformType type)
        {
            var info = new Hashtable();
            if (authorized.Contains(type))
            {
                info["userID"] = accounts[type];
            }
            return info;
        }

        public void CancelAuthorize(PlatformType type)
        {
            authorized.Remove(type);
        }

        /// <summary>Authorizes, then hands the account's "unionid" to showUserHandler; Cancel without an account.</summary>
        public int GetUserInfo(PlatformType type)
        {
            var user = new Hashtable();
            bool signedIn = accounts.TryGetValue(type, out string id);
            if (signedIn)
            {
                authorized.Add(type);
                user["unionid"] = id;
            }
            showUserHandler(++requests, signedIn ? ResponseState.Success : ResponseState.Cancel, type, user);
            return requests;
        }
    }

    public static class MiniJSON
    {
        public static string jsonEncode(object json)
        {
            return LitJson.JsonMapper.ToJson(json);
        }
    }
}

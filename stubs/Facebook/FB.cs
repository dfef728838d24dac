// Stand-in for the Facebook SDK for Unity (Facebook.Unity: FB, FB.Mobile, AccessToken, result interfaces):
// every call succeeds. Init and login complete on the next frame; shares, requests, invites and Graph calls
// answer on the next frame with Error null and a generated PostId / RequestID (UnityEngine.EngineLoop.Later).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Facebook.Unity {
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod {
        POST
    }

    public interface IResult {
        /// <summary>Null on success.</summary>
        string Error { get; }
    }

    public interface ILoginResult : IResult {
    }

    public interface IShareResult : IResult {
        string PostId { get; }
    }

    public interface IAppRequestResult : IResult {
        string RequestID { get; }
    }

    public interface IAppInviteResult : IResult {
    }

    public interface IGraphResult : IResult {
    }

    /// <summary>The login of the current session: null when logged out.</summary>
    public class AccessToken {
        private readonly string[] permissions;

        internal AccessToken(IEnumerable<string> permissions) {
            this.permissions = new List<string>(permissions).ToArray();
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        /// <summary>Every permission granted by the logins since the last LogOut.</summary>
        public IEnumerable<string> Permissions {
            get { return (string[])permissions.Clone(); }
        }
    }

    public static class FB {
        private class Result : ILoginResult, IShareResult, IAppRequestResult, IAppInviteResult, IGraphResult {
            public string Error { get { return null; } }
            public string PostId { get; set; }
            public string RequestID { get; set; }
        }

        private static int nextId;

        /// <summary>True from the frame after the first Init.</summary>
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>Next frame: initialized, then onInitComplete. onHideUnity is never called (no dialogs are shown).</summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null) {
            UnityEngine.EngineLoop.Later(() => {
                IsInitialized = true;
                if (onInitComplete != null)
                    onInitComplete();
            });
        }

        public static void ActivateApp() {
        }

        /// <summary>Next frame: logged in with the permissions added to those already granted, then the callback.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) {
            LogIn(permissions, callback);
        }

        /// <summary>Next frame: logged in with the permissions added to those already granted, then the callback.</summary>
        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) {
            LogIn(permissions, callback);
        }

        /// <summary>Logs out at once: IsLoggedIn false, CurrentAccessToken null, permissions forgotten.</summary>
        public static void LogOut() {
            AccessToken.CurrentAccessToken = null;
        }

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null) {
            Answer(callback, new Result { PostId = NewId("post") });
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null) {
            Answer(callback, new Result { RequestID = NewId("request") });
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null) {
            Answer(callback, new Result());
        }

        public static class Mobile {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null) {
                Answer(callback, new Result());
            }
        }

        /// <summary>Test hook: not initialized, logged out, generated ids start again.</summary>
        public static void ResetForTests() {
            IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
            nextId = 0;
        }

        private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) {
            List<string> asked = permissions == null ? new List<string>() : new List<string>(permissions);
            UnityEngine.EngineLoop.Later(() => {
                List<string> granted = new List<string>();
                if (AccessToken.CurrentAccessToken != null)
                    granted.AddRange(AccessToken.CurrentAccessToken.Permissions);
                foreach (string p in asked) {
                    if (p != null && !granted.Contains(p))
                        granted.Add(p);
                }
                AccessToken.CurrentAccessToken = new AccessToken(granted);
                if (callback != null)
                    callback(new Result());
            });
        }

        private static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult {
            UnityEngine.EngineLoop.Later(() => {
                if (callback != null)
                    callback(result);
            });
        }

        private static string NewId(string kind) {
            nextId++;
            return kind + "-" + nextId.ToString(CultureInfo.InvariantCulture);
        }
    }
}

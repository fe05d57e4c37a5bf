// Stand-in for the Facebook SDK for Unity (Facebook.Unity): signs in one stand-in user, whose id and
// name come from FACEBOOK_USER_ID / FACEBOOK_USER_NAME (and email from FACEBOOK_USER_EMAIL), and
// answers Graph requests for "/me" from that user's fields. Callbacks are invoked at once.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    internal class StandInResult : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public bool Cancelled { get; }
    }

    public static class FB
    {
        private const string DefaultUserId = "100000000000001";
        private const string DefaultUserName = "Test User";
        private const string DefaultUserEmail = "test.user@example.com";

        public static bool IsLoggedIn { get; private set; }

        public static void Init(string appId, bool cookie, bool logging, bool status, bool xfbml,
            bool frictionlessRequests, string authResponse, HideUnityDelegate onHideUnity, InitDelegate onInitComplete)
        {
            if (onInitComplete != null)
                onInitComplete();
        }

        /// <summary>
        /// Signs in at once, without any dialog, and ignores the requested permissions; the result
        /// holds only user_id and can never be cancelled, whereas the Facebook SDK lets the user
        /// log in or cancel.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            IsLoggedIn = true;
            var result = new StandInResult
            {
                ResultDictionary = new Dictionary<string, object> { { "user_id", UserField("id") } }
            };
            if (callback != null)
                callback(result);
        }

        /// <summary>Answers GET "/me" (optionally "?fields=a,b"); id and name when no fields are asked.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback,
            IDictionary<string, string> formData = null)
        {
            var result = new StandInResult();
            var parts = (query ?? string.Empty).Split(new[] { '?' }, 2);
            var fields = new[] { "id", "name" };
            if (parts.Length > 1)
            {
                foreach (var pair in parts[1].Split('&'))
                {
                    var keyValue = pair.Split(new[] { '=' }, 2);
                    if (keyValue[0] == "fields" && keyValue.Length > 1)
                        fields = new[] { "id" }.Concat(Uri.UnescapeDataString(keyValue[1]).Split(',')
                            .Select(f => f.Trim()).Where(f => f.Length > 0)).Distinct().ToArray();
                }
            }

            // Only GET /me is answered, locally from environment values, and formData is ignored;
            // the Facebook SDK sends such requests to the Graph API over the network.
            if (!IsLoggedIn)
                result.Error = "An active access token must be used to query information about the current user.";
            else if (method != HttpMethod.GET || parts[0].TrimEnd('/') != "/me")
                result.Error = "Unsupported request: " + method + " " + parts[0];
            else
            {
                var unknown = fields.FirstOrDefault(f => UserField(f) == null);
                if (unknown != null)
                    result.Error = "(#100) Tried accessing nonexisting field (" + unknown + ")";
                else
                    result.ResultDictionary = fields.ToDictionary(f => f, f => (object)UserField(f));
            }
            if (callback != null)
                callback(result);
        }

        private static string UserField(string field)
        {
            switch (field)
            {
                case "id":
                    return Env("FACEBOOK_USER_ID", DefaultUserId);
                case "name":
                    return Env("FACEBOOK_USER_NAME", DefaultUserName);
                case "email":
                    return Env("FACEBOOK_USER_EMAIL", DefaultUserEmail);
                default:
                    return null;
            }
        }

        private static string Env(string name, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}

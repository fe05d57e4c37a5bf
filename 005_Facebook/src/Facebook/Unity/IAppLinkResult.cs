/*
 * Result contract exposing an app link's Url, TargetUrl, Ref and a dictionary of extras.
 */
using System.Collections;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IAppLinkResult : IResult
    {
        string Url { get; }

        string TargetUrl { get; }

        string Ref { get; }

        IDictionary<string, object> Extras { get; }
    }
}

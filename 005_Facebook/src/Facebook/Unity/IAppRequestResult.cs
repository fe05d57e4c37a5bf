/*
 * Result contract carrying a request ID and the To strings as a sequence.
 */
namespace Facebook.Unity
{
    using System.Collections.Generic;

    public interface IAppRequestResult: IResult {
        string RequestID { get; }
        IEnumerable<string> To { get; }
    }
}

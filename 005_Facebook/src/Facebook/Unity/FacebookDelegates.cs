/*
 * Callback types: one is told whether Unity is shown, the other receives a typed IResult.
 */
namespace Facebook.Unity
{
    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}

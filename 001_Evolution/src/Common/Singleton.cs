/// <summary>
/// A lazily created process-wide instance. ServiceLocator&lt;T&gt; derives from it, so
/// Singleton&lt;ServiceContainer&gt;.Instance and ServiceContainer.Instance are the same object.
/// </summary>
public class Singleton<T> where T : class, new()
{
    private static T _instance;

    public static T Instance
    {
        get { return _instance ?? (_instance = new T()); }
    }
}

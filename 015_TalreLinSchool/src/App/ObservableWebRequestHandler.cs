namespace TalreLin.AccountServices.Backend
{
    /// <summary>
    /// The handler of the backend's web requests that AOTLinker keeps from being stripped (its requests go through
    /// UniRx's ObservableWebRequest).
    /// </summary>
    public class ObservableWebRequestHandler
    {
    }
}

/*
 * Abstract base exposing an app id and a four-argument availability check.
 */
namespace Obravel.Authorization.Base
{
    public abstract class BaseOauth<T>
    {
        public abstract string AppId { get; }

        public abstract bool IsAvailable(string deviceId, string loginId, string accessToken, string uuid);
    }
}

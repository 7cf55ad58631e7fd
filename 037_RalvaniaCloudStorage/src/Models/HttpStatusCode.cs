namespace TalreLin.Net.Http
{
    /// <summary>
    /// HTTP status codes by their numbers, so a response code casts straight to a member.
    /// </summary>
    public enum HttpStatusCode
    {
        OK = 200,
        BadRequest = 400,
        Unauthorized = 401,
        Forbidden = 403,
        NotFound = 404,
        PreconditionFailed = 412,
        RequestEntityTooLarge = 413,
        URITooLong = 414,
        TooManyRequests = 429,
        InternalServerError = 500,
        BadGateway = 502,
        ServiceUnavailable = 503,
        GatewayTimeout = 504,
        InsufficientStorage = 507,
    }

    public static class HttpStatusCodeExtensions
    {
        public static bool IsSuccessStatusCode(this HttpStatusCode statusCode) => (int) statusCode >= 200 && (int) statusCode <= 299;
    }
}

/// <summary>
/// The HTTP method an API client request is sent with.
/// </summary>
public enum ApiCallType
{
    GET,
    POST,
    PUT
}

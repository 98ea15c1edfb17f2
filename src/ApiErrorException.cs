/*
 * Represents an authentication failure from an API call, carrying the HTTP status, an ApiErrorEnum
 * code and the response text next to the message and optional inner exception. The two richer
 * constructors fill all three through the public setters, so the values can also be set or
 * replaced after construction. The two plain constructors leave them at their defaults: status 0,
 * the enum's zero value and a null detail.
 */
using Snippets.Sync;
using System;
using System.Net;

[Serializable]
sealed class ApiErrorException : AuthenticationException
{
    private HttpStatusCode statusCode;
    private ApiErrorEnum apiErrorCode;
    private string detail;

    public ApiErrorException(string message)
        : base(message) { }

    public ApiErrorException(string message, Exception inner)
        : base(message, inner) { }

    public ApiErrorException(
        string message,
        HttpStatusCode statusCode,
        ApiErrorEnum apiErrorCode,
        string response)
        : base(message)
    {
        SetStatusCode(statusCode);
        SetApiErrorCode(apiErrorCode);
        // The response argument is stored as the detail that GetDetail returns.
        SetDetail(response);
    }

    public ApiErrorException(
        string message,
        Exception inner,
        HttpStatusCode statusCode,
        ApiErrorEnum apiErrorCode,
        string response)
        : base(message, inner)
    {
        SetStatusCode(statusCode);
        SetApiErrorCode(apiErrorCode);
        SetDetail(response);
    }

    public HttpStatusCode GetStatusCode()
    {
        return statusCode;
    }

    public void SetStatusCode(HttpStatusCode value)
    {
        statusCode = value;
    }

    public ApiErrorEnum GetApiErrorCode()
    {
        return apiErrorCode;
    }

    public void SetApiErrorCode(ApiErrorEnum value)
    {
        apiErrorCode = value;
    }

    public string GetDetail()
    {
        return detail;
    }

    public void SetDetail(string value)
    {
        detail = value;
    }
}

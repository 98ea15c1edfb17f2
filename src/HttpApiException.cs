/*
 * Represents an authentication failure that may record the HTTP status of a response. The status
 * is nullable, and it stays null when one of the two constructors without a status is used.
 */
using System;

[Serializable]
sealed class HttpApiException : AuthenticationException
{
    private System.Net.HttpStatusCode? httpStatus;

    public HttpApiException(string message)
        : base(message) { }

    public HttpApiException(string message, Exception inner)
        : base(message, inner) { }

    /// <summary>
    /// The parameter named inner holds the status, not an inner exception.
    /// </summary>
    public HttpApiException(string message, System.Net.HttpStatusCode? inner) : base(message)
    {
        this.SetHttpStatus(inner);
    }

    public HttpApiException(string message, Exception inner, System.Net.HttpStatusCode? statusCode) : base(message, inner)
    {
        this.SetHttpStatus(statusCode);
    }

    public System.Net.HttpStatusCode? GetHttpStatus()
    {
        return httpStatus;
    }

    public void SetHttpStatus(System.Net.HttpStatusCode? value)
    {
        httpStatus = value;
    }
}

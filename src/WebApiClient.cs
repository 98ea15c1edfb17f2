/*
 * Sends HTTP requests for sync and turns their outcomes into HttpReply objects or typed
 * exceptions. Send applies the proxy chosen in settings, a versioned user agent, an optional raw
 * Authorization header and a form-encoded body, then reads the body text and an optional cache
 * lifetime. Error statuses are decoded with ResponseParser into plain, API or generic HTTP
 * exceptions, and a NotAuthenticated API error also clears the stored access token when settings
 * were supplied. OpenStream reuses the proxy logic but only logs failures and returns null.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Snippets.Core.Utils;
using Snippets.Storage;
using Snippets.Sync;
using System.Xml.XPath;

/// <summary>
/// Библиотека методов для упрощения работы с Http запросами
/// </summary>
internal sealed class WebApiClient
{
    /// <summary>
    /// Used only to clear the stored access token on NotAuthenticated errors; it is null when the
    /// parameterless constructor is used, and the token is then left untouched.
    /// </summary>
    private readonly ISettingsAccessor mSettings;

    public WebApiClient()
    {
    }

    public WebApiClient(ISettingsAccessor settings)
    {
        mSettings = settings;
    }

    /// <summary>
    /// Выполняет Http запрос
    /// </summary>
    /// <param name="uri">Адрес ресурса</param>
    /// <param name="method">Тип запроса</param>
    /// <param name="postData">Данные для отправки методом POST</param>
    /// <returns>Объект ответа</returns>
    public HttpReply Send(Uri uri, HttpMethod method, string postData)
    {
        // An empty value means no Authorization header is added.
        return Send(uri, method, postData, string.Empty);
    }

    /// <summary>
    /// Выполняет Http запрос
    /// </summary>
    /// <param name="uri">Адрес ресурса</param>
    /// <param name="method">Тип запроса</param>
    /// <param name="postData">Данные для отправки методом POST</param>
    /// <param name="authorization">Токен соединения</param>
    /// <returns>Объект ответа</returns>
    public HttpReply Send(Uri uri, HttpMethod method, string postData, string authorization)
    {
        try
        {
            // WebRequest.Create returns a non-HTTP request type for schemes such as file:, and the
            // as-cast turns that into null.
            var request = WebRequest.Create(uri) as HttpWebRequest;
            if (request == null)
            {
                throw new HttpApiException(Resources.Http_ExecuteWebRequest__WebRequest_create_failed, inner: null, statusCode: null);
            }
            // The proxy comes from the global application settings, not from mSettings, so it
            // applies even to clients built without settings.
            SetProxy(request);

            request.Method = method.ToString();
            request.UserAgent = string.Format(Constants.Api.HttpUserAgent, VersionInfo.GetVersion());

            // Добавляем куки для авторизации
            if (!string.IsNullOrEmpty(authorization))
            {
                // The value goes in raw as the Authorization header, with no encoding applied here.
                request.Headers.Add(Constants.Api.HttpAuthorizationHeader, authorization);
            }

            // Тело
            if (!string.IsNullOrEmpty(postData))
            {
                // Encoding.ASCII turns every non-ASCII character into '?', so postData must
                // already be URL-encoded form text.
                var data = Encoding.ASCII.GetBytes(postData);

                request.ContentType = "application/x-www-form-urlencoded";
                // ContentLength is set before GetRequestStream, because the length can no longer
                // change once the body stream is open.
                request.ContentLength = data.Length;

                using (var requestStream = request.GetRequestStream())
                {
                    requestStream.Write(data, 0, data.Length);
                    requestStream.Close();
                }
            }

            // HttpWebRequest throws WebException for error statuses and also for 304, and these
            // land in the ProtocolError branch below.
            var webResponse = (HttpWebResponse)request.GetResponse();

            var httpData = new HttpReply();
            httpData.SetBody(ReadHttpResponse(webResponse));
            // A positive integer cache header below one day becomes the reply's idle timeout:
            // "300" gives five minutes, while "86400", "0" or "abc" leave it unset.
            var cachedHeaderValue = webResponse.Headers[Constants.Api.HttpCacheHeader];
            if (!string.IsNullOrEmpty(cachedHeaderValue))
            {
                int cacheSeconds;
                if (int.TryParse(cachedHeaderValue, out cacheSeconds) && cacheSeconds > 0)
                {
                    if (cacheSeconds < TimeSpan.FromDays(1).TotalSeconds)
                    {
                        httpData.SetIdleTimeout(TimeSpan.FromSeconds(cacheSeconds));
                    }
                }
            }

            return httpData;
        }
        catch (WebException ex)
        {
            // ProtocolError means the server answered with a status; other outcomes, such as
            // timeouts or failed name resolution, fall through to the SyncException at the end.
            if (ex.Status == WebExceptionStatus.ProtocolError)
            {
                var errorWebResponse = ex.Response as HttpWebResponse;
                if (errorWebResponse == null)
                {
                    throw new HttpApiException(string.Format(Resources.Http_ExecuteWebRequest__ProtocolError, ex.Message), ex, default(HttpStatusCode?));
                }

                var responseText = ReadHttpResponse(errorWebResponse);

                // A 304 body is read but not parsed; it becomes its own HttpApiException that
                // carries the status.
                if (errorWebResponse.StatusCode == HttpStatusCode.NotModified)
                {
                    throw new HttpApiException(Resources.Http_ExecuteWebRequest__ResponseNotModified, ex, errorWebResponse.StatusCode);
                }

                // Пробуем проанализировать код ошибки
                var httpResponse = ResponseParser.Parse<string>(responseText);

                // Если ответ не в формате JSON, просто выдаем сообщение
                var plainError = httpResponse as PlainErrorResponse;
                // ResponseParser returns PlainErrorResponse for any non-JSON body, and the raw
                // text becomes the exception message.
                if (plainError != null)
                {
                    throw new HttpApiException(plainError.GetMessage(), ex, errorWebResponse.StatusCode);
                }

                var error = httpResponse as ApiErrorResponse;
                if (error != null)
                {
                    // If these are the settings TokenProvider reads, its next GetCredential finds
                    // no token and goes through the login gate.
                    if (error.ErrorCode() == ApiErrorEnum.NotAuthenticated && mSettings != null)
                    {
                        mSettings.Sync_AccessToken = null;
                    }

                    throw new ApiErrorException(string.Format(Resources.Http_HandleApiError__ApiError, error.ErrorMessage()), ex, errorWebResponse.StatusCode, error.ErrorCode(), error.ErrorMessage());
                }

                // Reached when parsing returns null, or returns a JSON success body such as
                // ItemsResponse, on an error status.
                throw new HttpApiException(string.Format(Resources.Http_ExecuteWebRequest__ProtocolErrorUnknown, ex.Message), ex, errorWebResponse.StatusCode);
            }

            throw new SyncException(string.Format(Resources.Http_ExecuteWebRequest__WebException, ex.Message));
        }
        catch (ProtocolViolationException ex)
        {
            throw new SyncException(string.Format(Resources.Http_ExecuteWebRequest__WebException, ex.Message));
        }
        catch (InvalidOperationException ex)
        {
            throw new SyncException(string.Format(Resources.Http_ExecuteWebRequest__WebException, ex.Message));
        }
        catch (NotSupportedException ex)
        {
            throw new SyncException(string.Format(Resources.Http_ExecuteWebRequest__WebException, ex));
        }
    }


    /// <summary>
    /// The proxy chosen in the preferences: none, the system's, or the manual address and port.
    /// </summary>
    private static void SetProxy(HttpWebRequest request)
    {
        ISettingsAccessor settings = AppServices.GetStorage().Settings;
        // Any other choice leaves the request's default proxy in place.
        if (settings.Sync_ProxyUsing == ProxyUsingEnum.NoProxy)
            request.Proxy = null;
        else if (settings.Sync_ProxyUsing == ProxyUsingEnum.ManualProxySettings)
            request.Proxy = new WebProxy(settings.Sync_ManualProxyAddress, settings.Sync_ManualProxyPort);
    }

    /// <summary>
    /// Выполняет Http запрос
    /// </summary>
    /// <param name="uri">Адрес ресурса</param>
    /// <returns>Объект ответа</returns>
    public static Stream OpenStream(Uri uri)
    {
        try
        {
            var request = WebRequest.Create(uri) as HttpWebRequest;
            if (request == null)
            {
                throw new HttpApiException(Resources.Http_ExecuteWebRequest__WebRequest_create_failed, inner: null, statusCode: null);
            }
            SetProxy(request);

            // The caller owns the returned stream and must dispose it; any caught failure is
            // logged, and null is returned instead of an exception.
            return request.GetResponse().GetResponseStream();
        }
        catch (WebException ex)
        {
            Logger.Log(Resources.Http_HttpRequestAsStream_HttpResourceReceiveFailed, ex.Message);
        }
        catch (ProtocolViolationException ex)
        {
            Logger.Log(Resources.Http_HttpRequestAsStream_HttpResourceReceiveFailed, ex.Message);
        }
        catch (InvalidOperationException ex)
        {
            Logger.Log(Resources.Http_HttpRequestAsStream_HttpResourceReceiveFailed, ex.Message);
        }
        catch (NotSupportedException ex)
        {
            Logger.Log(Resources.Http_HttpRequestAsStream_HttpResourceReceiveFailed, ex.Message);
        }

        return null;
    }


    private static string ReadHttpResponse(HttpWebResponse response)
    {
        if (response == null)
        {
            return string.Empty;
        }

        // Without a charset in the response headers, the body is decoded as code page 1251;
        // otherwise the declared charset name is used.
        var encoding = string.IsNullOrEmpty(response.CharacterSet) ?
                                      Encoding.GetEncoding(1251) :
                                      Encoding.GetEncoding(response.CharacterSet);

        // Returns an empty string when there is no response or no body stream, so callers never
        // get null.
        using (var stream = response.GetResponseStream())
        {
            if (stream != null)
            {
                return new StreamReader(stream, encoding).ReadToEnd();
            }
        }

        return string.Empty;
    }
}

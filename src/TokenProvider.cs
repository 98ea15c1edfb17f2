/*
 * Returns the sync access credential: a stored token is parsed, otherwise an interactive login
 * runs through LoginGate and ISyncClient and its token is saved into settings. One lock covers the
 * whole flow, user prompts included, so concurrent callers wait and then see the saved token if
 * that login succeeded. A failed attempt can be retried through LoginGate; declining closes the
 * gate, disables sync and rethrows. RequestCredential fetches a request token, gets a verifier
 * from the authorize page, then exchanges both for the access token.
 */
using System;

/// <summary>
/// Получение токена доступа к серверу
/// </summary>
internal sealed class TokenProvider : ICredentialProvider
{
    private readonly IEntityStorage mStorage;
    private readonly ISyncClient mSyncClient;
    private readonly LoginGate mLoginGate;
    private readonly object mLock;

    public TokenProvider(IEntityStorage storage, ISyncClient syncClient, LoginGate loginGate)
    {
        mStorage = storage;
        mSyncClient = syncClient;
        mLoginGate = loginGate;
        mLock = new object();
    }

    /// <summary>
    /// Возвращает токен доступа, при необходимости запрашивая авторизацию
    /// </summary>
    public Credential GetCredential()
    {
        lock (mLock)
        {
            if (!string.IsNullOrEmpty(mStorage.Settings.Sync_AccessToken))
            {
                return Credential.Parse(mStorage.Settings.Sync_AccessToken);
            }

            // When the setting key exists but the token is empty, the gate is asked first; a
            // refusal closes it, disables sync and throws without attempting a login.
            if (mStorage.Settings.ContainsKey(SettingKey.Sync_AccessToken) && !mLoginGate.Proceed())
            {
                mLoginGate.Close();
                mStorage.Settings.Sync_IsEnabled = false;
                throw new AuthenticationException(StringResources.GetString(-1183892954));
            }

            // Loops until a credential is obtained or the user declines a retry; each pass
            // restarts the whole login from a new request token.
            while (true)
            {
                try
                {
                    var credential = RequestCredential();
                    if (credential != null)
                    {
                        mStorage.Settings.Sync_AccessToken = credential.ToString();
                        mLoginGate.Proceed();
                        return credential;
                    }
                }
                catch (AuthenticationException ex)
                {
                    Logger.Log(StringResources.GetString(-1183892496), ex.Message);
                    if (!mLoginGate.AskRetry(ex.Message))
                    {
                        mLoginGate.Close();
                        mStorage.Settings.Sync_IsEnabled = false;
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(StringResources.GetString(-1183892590), ex);
                    // Any other failure, such as a network error, is logged with the full
                    // exception, and the user sees a generic retry prompt instead of its message.
                    if (!mLoginGate.AskRetry(StringResources.GetString(-1183892554)))
                    {
                        mLoginGate.Close();
                        mStorage.Settings.Sync_IsEnabled = false;
                        throw;
                    }
                }
            }
        }
    }

    private Credential RequestCredential()
    {
        Trace(StringResources.GetString(-1183892646));
        var requestToken = mSyncClient.GetRequestToken(new Uri(StringResources.GetString(-1183892621)));
        // Secrets pass through MaskSecret before logging, so only their presence shows, never the
        // value.
        Trace(StringResources.GetString(-1183892724), MaskSecret(requestToken));
        if (requestToken == null)
        {
            Trace(StringResources.GetString(-1183892702));
            throw new AuthenticationException(StringResources.GetString(-1183892702));
        }

        var authorizeUrl = RequestSigner.BuildAuthorizeUrl(StringResources.GetString(-1183893306), requestToken);
        var verifier = mLoginGate.Authorize(authorizeUrl);
        if (string.IsNullOrEmpty(verifier))
        {
            Trace(StringResources.GetString(-1183893357));
            throw new AuthenticationException(StringResources.GetString(-1183893357));
        }

        Trace(StringResources.GetString(-1183893316), MaskSecret(verifier));
        var accessToken = mSyncClient.FetchAccessToken(new Uri(StringResources.GetString(-1183893421)), requestToken, verifier);
        Trace(StringResources.GetString(-1183893395), MaskSecret(accessToken));
        if (accessToken == null || !accessToken.IsValid())
        {
            Trace(StringResources.GetString(-1183893492));
            throw new AuthenticationException(StringResources.GetString(-1183893492));
        }

        return accessToken;
    }

    private static string MaskSecret(object value)
    {
        // Null becomes an empty string and anything else becomes a fixed mask, so log lines tell
        // absent values from present ones without showing them.
        return value == null ? string.Empty : "***";
    }

    private static void Trace(string format, params object[] args)
    {
        // Formats the message first, then passes it as the single argument to a fixed log format
        // resource.
        Logger.Log(StringResources.GetString(-1183893026), string.Format(format, args));
    }
}

/*
 * Implements ISyncClient over a remote service that authenticates with OAuth 1.0. GetRequestToken
 * and FetchAccessToken run the token exchange, while the private Get, Post and Delete helpers sign
 * every other call with the credential from the provider given to SetCredentialProvider, which
 * must be called before any of them runs. The getters parse an ItemsResponse and build entities
 * from it; Create, Update and Delete methods only send. Every request makes a fresh nonce,
 * timestamp and WebApiClient, and the two static methods post without any signature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Snippets.Storage;

/// <summary>
/// Talks to the remote storage service through OAuth-signed HTTP requests.
/// </summary>
internal sealed class StorageRepository : ISyncClient
{
    /// <summary>
    /// Set once at construction and used for every signature base, signature and header this
    /// instance makes.
    /// </summary>
    private readonly SignatureMethod signatureMethod;
    /// <summary>
    /// Passed to each WebApiClient made for token and signed requests; the static methods build
    /// clients without it.
    /// </summary>
    private readonly ISettingsAccessor settings;
    /// <summary>
    /// Null until SetCredentialProvider runs, so Get, Post and Delete throw NullReferenceException
    /// if called before that.
    /// </summary>
    private ICredentialProvider credentialProvider;

    public StorageRepository(SignatureMethod signatureMethod, ISettingsAccessor settings)
    {
        this.signatureMethod = signatureMethod;
        this.settings = settings;
    }

    public void SetCredentialProvider(ICredentialProvider credentialProvider)
    {
        this.credentialProvider = credentialProvider;
    }

    /// <summary>
    /// Requests a temporary token from the service.
    /// </summary>
    public Credential GetRequestToken(Uri requestTokenUri)
    {
        // The nonce and timestamp go into both the signature base and the posted body, so they are
        // generated once and reused.
        string nonce = IdGenerator.GenerateNonce();
        string timestamp = IdGenerator.GetTimestamp();
        string query;
        string signatureBase = RequestSigner.BuildRequestTokenSignatureBase(requestTokenUri, this.signatureMethod, timestamp, nonce, out query);
        // No token exists yet, so the signature uses an empty token secret.
        string signature = SignatureGenerator.Sign(signatureBase, this.signatureMethod, string.Empty);
        string body = RequestSigner.AppendSignature(query, signature);
        WebApiClient client = new WebApiClient(this.settings);
        // The posted body is the sorted query followed by the signature.
        string response = client.Send(requestTokenUri, HttpMethod.POST, body).GetBody();
        // A JSON body yields null instead of a credential; any other body is read as name/value
        // pairs, and a missing key leaves an empty string in the credential.
        if (!ResponseParser.IsJsonResponse(response))
        {
            Credential credential = new Credential();
            credential.SetToken(QueryStringParser.GetOAuthToken(response));
            credential.SetTokenSecret(QueryStringParser.GetOAuthTokenSecret(response));
            return credential;
        }
        return null;
    }

    /// <summary>
    /// Exchanges a temporary token and its verifier for an access token.
    /// </summary>
    public Credential FetchAccessToken(Uri accessTokenUri, Credential requestToken, string verifier)
    {
        string nonce = IdGenerator.GenerateNonce();
        string timestamp = IdGenerator.GetTimestamp();
        string query;
        // The request token and verifier enter both the signature base and, through query, the
        // posted body.
        string signatureBase = RequestSigner.BuildAccessTokenSignatureBase(accessTokenUri, this.signatureMethod, timestamp, nonce, requestToken, verifier, out query);
        // The request token's secret signs this step, so the token must come from GetRequestToken
        // for the same exchange.
        string signature = SignatureGenerator.Sign(signatureBase, this.signatureMethod, requestToken.GetTokenSecret());
        string body = RequestSigner.AppendSignature(query, signature);
        WebApiClient client = new WebApiClient(this.settings);
        string response = client.Send(accessTokenUri, HttpMethod.POST, body).GetBody();
        // Handled like GetRequestToken: JSON gives null, otherwise the new token and secret are
        // read from the pairs.
        if (!ResponseParser.IsJsonResponse(response))
        {
            Credential credential = new Credential();
            credential.SetToken(QueryStringParser.GetOAuthToken(response));
            credential.SetTokenSecret(QueryStringParser.GetOAuthTokenSecret(response));
            return credential;
        }
        return null;
    }

    /// <summary>
    /// Moves the id parameter into the url when the url holds a placeholder for it.
    /// </summary>
    private static void ReplaceIdPlaceholder(ref string url, List<RequestParameter> parameters)
    {
        // List.Find returns the first parameter with the looked-up id name, or null, in which case
        // the url and list are left as they are.
        RequestParameter idParameter = parameters.Find(p => p.Name == StringResources.GetString(-1183893804));
        if (idParameter == null)
        {
            return;
        }
        // string.Replace fills every occurrence of the placeholder, and the id parameter is then
        // removed from the caller's list so it is neither signed nor sent; with no placeholder the
        // id stays in the list as an ordinary parameter.
        if (url.IndexOf(StringResources.GetString(-1183893000)) > -1)
        {
            // The value goes in as stored; Get and Post call this before EncodeParameters, so the
            // id enters the url unencoded.
            url = url.Replace(StringResources.GetString(-1183893000), idParameter.GetValue());
            parameters.Remove(idParameter);
        }
    }

    /// <summary>
    /// Replaces each name and value with its encoded form in place, so running it twice on one list
    /// would encode twice. Get, Post and the static senders call it once, after
    /// ReplaceIdPlaceholder and before joining, because BuildQueryString joins values as given.
    /// </summary>
    private static void EncodeParameters(IEnumerable<RequestParameter> parameters)
    {
        foreach (RequestParameter parameter in parameters)
        {
            parameter.Name = UrlEncoder.Encode(parameter.Name);
            parameter.SetValue(UrlEncoder.Encode(parameter.GetValue()));
        }
    }

    private HttpReply Get(string url)
    {
        return this.Get(url, new List<RequestParameter>());
    }

    private HttpReply Get(string url, List<RequestParameter> parameters)
    {
        ReplaceIdPlaceholder(ref url, parameters);
        EncodeParameters(parameters);
        // The credential is fetched per request rather than kept by this class.
        Credential credential = this.credentialProvider.GetCredential();
        string nonce = IdGenerator.GenerateNonce();
        string timestamp = IdGenerator.GetTimestamp();
        // The url has no query yet; the parameters are signed from the list, and GetNormalizedUrl
        // would drop a query anyway.
        string signatureBase = RequestSigner.BuildSignatureBase(url, HttpMethod.GET, this.signatureMethod, timestamp, nonce, credential, parameters);
        string signature = SignatureGenerator.Sign(signatureBase, this.signatureMethod, credential.GetTokenSecret());
        string authorization = RequestSigner.BuildAuthorizationHeader(nonce, timestamp, this.signatureMethod, credential, signature);
        WebApiClient client = new WebApiClient(this.settings);
        // After signing, the same encoded parameters are joined onto the url with a looked-up
        // template, so the sent query matches what was signed.
        if (parameters.Count > 0)
        {
            url = string.Format(StringResources.GetString(-1183893004), url, RequestSigner.BuildQueryString(parameters));
        }
        try
        {
            return client.Send(new Uri(url), HttpMethod.GET, null, authorization);
        }
        catch (ApiErrorException ex)
        {
            // A missing object becomes a new HttpReply instead of an exception; the single-item
            // getters return null when its body is null or empty.
            if (ex.GetApiErrorCode() == Snippets.Sync.ApiErrorEnum.ObjectNotFound)
            {
                return new HttpReply();
            }
            // For an authentication failure whose detail holds a looked-up text, the signature
            // base is logged so it can be compared; the exception is still rethrown, and throw;
            // keeps its original stack trace.
            if (ex.GetApiErrorCode() == Snippets.Sync.ApiErrorEnum.NotAuthenticated && ex.GetDetail().Contains(StringResources.GetString(-1183893018)))
            {
                LogError(StringResources.GetString(-1183893070), signatureBase);
            }
            throw;
        }
    }

    private string Delete(string url, List<RequestParameter> parameters)
    {
        // Delete fills the url placeholder but does not encode the parameters and passes null
        // extras, so only the base parameters and token are signed and no body is sent.
        ReplaceIdPlaceholder(ref url, parameters);
        Credential credential = this.credentialProvider.GetCredential();
        string nonce = IdGenerator.GenerateNonce();
        string timestamp = IdGenerator.GetTimestamp();
        string signatureBase = RequestSigner.BuildSignatureBase(url, HttpMethod.DELETE, this.signatureMethod, timestamp, nonce, credential, null);
        string signature = SignatureGenerator.Sign(signatureBase, this.signatureMethod, credential.GetTokenSecret());
        string authorization = RequestSigner.BuildAuthorizationHeader(nonce, timestamp, this.signatureMethod, credential, signature);
        WebApiClient client = new WebApiClient(this.settings);
        try
        {
            return client.Send(new Uri(url), HttpMethod.DELETE, null, authorization).GetBody();
        }
        catch (ApiErrorException ex)
        {
            // Same authentication logging as Get, but a missing object is not turned into an empty
            // reply here; every ApiErrorException is rethrown.
            if (ex.GetApiErrorCode() == Snippets.Sync.ApiErrorEnum.NotAuthenticated && ex.GetDetail().Contains(StringResources.GetString(-1183893018)))
            {
                LogError(StringResources.GetString(-1183893070), signatureBase);
            }
            throw;
        }
    }

    private string Post(string url, List<RequestParameter> parameters)
    {
        ReplaceIdPlaceholder(ref url, parameters);
        EncodeParameters(parameters);
        Credential credential = this.credentialProvider.GetCredential();
        string nonce = IdGenerator.GenerateNonce();
        string timestamp = IdGenerator.GetTimestamp();
        string signatureBase = RequestSigner.BuildSignatureBase(url, HttpMethod.POST, this.signatureMethod, timestamp, nonce, credential, parameters);
        string signature = SignatureGenerator.Sign(signatureBase, this.signatureMethod, credential.GetTokenSecret());
        string authorization = RequestSigner.BuildAuthorizationHeader(nonce, timestamp, this.signatureMethod, credential, signature);
        WebApiClient client = new WebApiClient(this.settings);
        try
        {
            // The parameters travel in the body as the same joined string that was signed, not in
            // the url.
            return client.Send(new Uri(url), HttpMethod.POST, RequestSigner.BuildQueryString(parameters), authorization).GetBody();
        }
        catch (ApiErrorException ex)
        {
            if (ex.GetApiErrorCode() == Snippets.Sync.ApiErrorEnum.NotAuthenticated && ex.GetDetail().Contains(StringResources.GetString(-1183893018)))
            {
                LogError(StringResources.GetString(-1183893070), signatureBase);
            }
            throw;
        }
    }

    public List<Label> GetLabels()
    {
        // The list url is requested with no parameters.
        string response = this.Get(StringResources.GetString(-1183893160)).GetBody();
        // as yields null when Parse returns anything but an ItemsResponse of this contract type;
        // that case is logged and gives an empty list rather than an exception.
        ItemsResponse<LabelContract> items = ResponseParser.Parse<LabelContract>(response) as ItemsResponse<LabelContract>;
        if (items == null)
        {
            LogError(StringResources.GetString(-1183893132));
            return new List<Label>();
        }
        // Each contract becomes an entity, in response order.
        return items.GetItems().Select(contract => contract.ConstructEntity()).ToList();
    }

    public Label GetLabel(string id)
    {
        string url = StringResources.GetString(-1183893242);
        List<RequestParameter> parameters = new List<RequestParameter>();
        // The id goes under the looked-up id name so ReplaceIdPlaceholder can move it into the
        // item url.
        parameters.Add(new RequestParameter(StringResources.GetString(-1183893804), id));
        string response = this.Get(url, parameters).GetBody();
        // An empty body, as from the not-found path in Get, means no such item.
        if (string.IsNullOrEmpty(response))
        {
            return null;
        }
        ItemsResponse<LabelContract> items = ResponseParser.Parse<LabelContract>(response) as ItemsResponse<LabelContract>;
        if (items == null)
        {
            LogError(StringResources.GetString(-1183893822));
            return null;
        }
        // SingleOrDefault gives null for no items and throws InvalidOperationException if the
        // response holds more than one.
        LabelContract contract = items.GetItems().SingleOrDefault();
        if (contract == null)
        {
            return null;
        }
        return contract.ConstructEntity();
    }

    public void CreateLabel(LabelContract label, DateTime timestamp)
    {
        // ParameterFactory builds the fields; Post encodes, signs and sends them.
        List<RequestParameter> parameters = ParameterFactory.Create(label, timestamp);
        this.Post(StringResources.GetString(-1183893160), parameters);
    }

    public void UpdateLabel(string id, FieldEditActionContainer edits, DateTime timestamp)
    {
        // Posts to the item url, whose placeholder is filled only if the factory's list holds a
        // parameter under the looked-up id name.
        List<RequestParameter> parameters = ParameterFactory.Create(typeof(LabelContract), id, edits, timestamp);
        this.Post(StringResources.GetString(-1183893242), parameters);
    }

    public void DeleteLabel(string id, DateTime timestamp)
    {
        List<RequestParameter> parameters = ParameterFactory.Create(id, timestamp);
        // Sent as DELETE to the item url, with the placeholder filled from the factory's
        // parameters.
        this.Delete(StringResources.GetString(-1183893242), parameters);
    }

    public List<License> GetLicenses()
    {
        string response = this.Get(StringResources.GetString(-1183893859)).GetBody();
        // Same flow as GetLabels, with license contracts and their own logged message.
        ItemsResponse<LicenseContract> items = ResponseParser.Parse<LicenseContract>(response) as ItemsResponse<LicenseContract>;
        if (items == null)
        {
            LogError(StringResources.GetString(-1183893841));
            return new List<License>();
        }
        return items.GetItems().Select(contract => contract.ConstructEntity()).ToList();
    }

    public License GetLicense(string id)
    {
        string url = StringResources.GetString(-1183893889);
        List<RequestParameter> parameters = new List<RequestParameter>();
        parameters.Add(new RequestParameter(StringResources.GetString(-1183893804), id));
        string response = this.Get(url, parameters).GetBody();
        // Same not-found and single-item handling as GetLabel.
        if (string.IsNullOrEmpty(response))
        {
            return null;
        }
        ItemsResponse<LicenseContract> items = ResponseParser.Parse<LicenseContract>(response) as ItemsResponse<LicenseContract>;
        if (items == null)
        {
            LogError(StringResources.GetString(-1183894013));
            return null;
        }
        LicenseContract contract = items.GetItems().SingleOrDefault();
        if (contract == null)
        {
            return null;
        }
        return contract.ConstructEntity();
    }

    public List<Snippet> GetSnippets()
    {
        string response = this.Get(StringResources.GetString(-1183893540)).GetBody();
        // Same flow as GetLabels, with snippet contracts.
        ItemsResponse<SnippetContract> items = ResponseParser.Parse<SnippetContract>(response) as ItemsResponse<SnippetContract>;
        if (items == null)
        {
            LogError(StringResources.GetString(-1183893522));
            return new List<Snippet>();
        }
        return items.GetItems().Select(contract => contract.ConstructEntity()).ToList();
    }

    public Snippet GetSnippet(string id)
    {
        string url = StringResources.GetString(-1183893570);
        List<RequestParameter> parameters = new List<RequestParameter>();
        parameters.Add(new RequestParameter(StringResources.GetString(-1183893804), id));
        string response = this.Get(url, parameters).GetBody();
        if (string.IsNullOrEmpty(response))
        {
            return null;
        }
        ItemsResponse<SnippetContract> items = ResponseParser.Parse<SnippetContract>(response) as ItemsResponse<SnippetContract>;
        if (items == null)
        {
            LogError(StringResources.GetString(-1183893694));
            return null;
        }
        // As in GetLabel, more than one returned item throws.
        SnippetContract contract = items.GetItems().SingleOrDefault();
        if (contract == null)
        {
            return null;
        }
        return contract.ConstructEntity();
    }

    public void CreateSnippet(SnippetContract snippet, DateTime timestamp)
    {
        List<RequestParameter> parameters = ParameterFactory.Create(snippet, timestamp);
        this.Post(StringResources.GetString(-1183893540), parameters);
    }

    public void UpdateSnippet(string id, FieldEditActionContainer edits, DateTime timestamp)
    {
        List<RequestParameter> parameters = ParameterFactory.Create(typeof(SnippetContract), id, edits, timestamp);
        this.Post(StringResources.GetString(-1183893570), parameters);
    }

    public void DeleteSnippet(string id, DateTime timestamp)
    {
        List<RequestParameter> parameters = ParameterFactory.Create(id, timestamp);
        // As with labels, the item url's placeholder decides where the DELETE goes.
        this.Delete(StringResources.GetString(-1183893570), parameters);
    }

    public List<SidebarItem> GetSidebarItems()
    {
        string response = this.Get(StringResources.GetString(-1183893741)).GetBody();
        // Same flow as GetLabels, with sidebar item contracts.
        ItemsResponse<SidebarItemContract> items = ResponseParser.Parse<SidebarItemContract>(response) as ItemsResponse<SidebarItemContract>;
        if (items == null)
        {
            LogError(StringResources.GetString(-1183893727));
            return new List<SidebarItem>();
        }
        return items.GetItems().Select(contract => contract.ConstructEntity()).ToList();
    }

    public SidebarItem GetSidebarItem(string id)
    {
        string url = StringResources.GetString(-1183894284);
        List<RequestParameter> parameters = new List<RequestParameter>();
        parameters.Add(new RequestParameter(StringResources.GetString(-1183893804), id));
        string response = this.Get(url, parameters).GetBody();
        if (string.IsNullOrEmpty(response))
        {
            return null;
        }
        ItemsResponse<SidebarItemContract> items = ResponseParser.Parse<SidebarItemContract>(response) as ItemsResponse<SidebarItemContract>;
        if (items == null)
        {
            LogError(StringResources.GetString(-1183894340));
            return null;
        }
        SidebarItemContract contract = items.GetItems().SingleOrDefault();
        if (contract == null)
        {
            return null;
        }
        return contract.ConstructEntity();
    }

    public void CreateSidebarItem(SidebarItemContract sidebarItem, DateTime timestamp)
    {
        List<RequestParameter> parameters = ParameterFactory.Create(sidebarItem, timestamp);
        this.Post(StringResources.GetString(-1183893741), parameters);
    }

    public void UpdateSidebarItem(string id, FieldEditActionContainer edits, DateTime timestamp)
    {
        List<RequestParameter> parameters = ParameterFactory.Create(typeof(SidebarItemContract), id, edits, timestamp);
        this.Post(StringResources.GetString(-1183894284), parameters);
    }

    public void DeleteSidebarItem(string id, DateTime timestamp)
    {
        List<RequestParameter> parameters = ParameterFactory.Create(id, timestamp);
        this.Delete(StringResources.GetString(-1183894284), parameters);
    }

    public List<Highlight> GetHighlights()
    {
        string response = this.Get(StringResources.GetString(-1183894464)).GetBody();
        // Same flow as GetLabels, with highlight contracts.
        ItemsResponse<HighlightContract> items = ResponseParser.Parse<HighlightContract>(response) as ItemsResponse<HighlightContract>;
        if (items == null)
        {
            LogError(StringResources.GetString(-1183894512));
            return new List<Highlight>();
        }
        return items.GetItems().Select(contract => contract.ConstructEntity()).ToList();
    }

    public Highlight GetHighlight(string id)
    {
        string url = StringResources.GetString(-1183894490);
        List<RequestParameter> parameters = new List<RequestParameter>();
        parameters.Add(new RequestParameter(StringResources.GetString(-1183893804), id));
        string response = this.Get(url, parameters).GetBody();
        if (string.IsNullOrEmpty(response))
        {
            return null;
        }
        ItemsResponse<HighlightContract> items = ResponseParser.Parse<HighlightContract>(response) as ItemsResponse<HighlightContract>;
        if (items == null)
        {
            LogError(StringResources.GetString(-1183894040));
            return null;
        }
        HighlightContract contract = items.GetItems().SingleOrDefault();
        if (contract == null)
        {
            return null;
        }
        return contract.ConstructEntity();
    }

    /// <summary>
    /// Highlights are read and updated here, with no create or delete method in this class.
    /// </summary>
    public void UpdateHighlight(string id, FieldEditActionContainer edits, DateTime timestamp)
    {
        List<RequestParameter> parameters = ParameterFactory.Create(typeof(HighlightContract), id, edits, timestamp);
        this.Post(StringResources.GetString(-1183894490), parameters);
    }

    /// <summary>
    /// Reads all change sets after the given one, page by page, until the service returns none.
    /// </summary>
    public List<ChangeSetContract> GetChangeSets(int? since, out TimeSpan? idleTimeout)
    {
        List<ChangeSetContract> changeSets = new List<ChangeSetContract>();
        List<ChangeSetContract> page;
        // lastId starts at since, which may be null to fetch from the start; after each non-empty
        // page it moves to the largest ID in that page.
        int? lastId = since;
        do
        {
            page = this.GetChangeSetPage(lastId, out idleTimeout);
            if (page.Count > 0)
            {
                // Example: since 10 and a page with IDs 11, 14 and 12 set lastId to 14, so the
                // next request passes 14; an empty page after that ends the loop with three change
                // sets collected.
                lastId = page.Max(changeSet => changeSet.ID);
            }
            // Pages are appended in fetch order; the loop stops on the first empty page, which
            // also covers NotModified, empty bodies and unparsable responses from
            // GetChangeSetPage.
            changeSets.AddRange(page);
        }
        while (page.Count > 0);
        // idleTimeout holds the value from the last page fetched, the empty one that ended the
        // loop, and is null if that page came from NotModified.
        return changeSets;
    }

    private List<ChangeSetContract> GetChangeSetPage(int? since, out TimeSpan? idleTimeout)
    {
        // An out parameter must be assigned before every return, including the NotModified path,
        // so it starts as null and is set only from a successful reply.
        idleTimeout = null;
        HttpReply response;
        try
        {
            if (since.HasValue)
            {
                string url = StringResources.GetString(-1183894081);
                List<RequestParameter> parameters = new List<RequestParameter>();
                // since goes under a looked-up name; ToString on the int? gives the plain number.
                parameters.Add(new RequestParameter(StringResources.GetString(-1183894187), since.ToString()));
                response = this.Get(url, parameters);
            }
            else
            {
                // Without since, the change set url is requested with no parameters.
                response = this.Get(StringResources.GetString(-1183894081));
            }
        }
        catch (HttpApiException ex)
        {
            HttpStatusCode? statusCode = ex.GetHttpStatus();
            // HTTP 304 Not Modified means nothing new and becomes an empty page; any other HTTP
            // failure propagates to GetChangeSets and its caller.
            if (statusCode == HttpStatusCode.NotModified)
            {
                return new List<ChangeSetContract>();
            }
            throw;
        }
        // Read before the body checks, so an empty page still reports the timeout.
        idleTimeout = response.GetIdleTimeout();
        if (string.IsNullOrEmpty(response.GetBody()))
        {
            return new List<ChangeSetContract>();
        }
        ItemsResponse<ChangeSetContract> items = ResponseParser.Parse<ChangeSetContract>(response.GetBody()) as ItemsResponse<ChangeSetContract>;
        if (items == null)
        {
            LogError(StringResources.GetString(-1183894145));
            return new List<ChangeSetContract>();
        }
        return items.GetItems();
    }

    public UserInfoContract GetUserInfo()
    {
        string response = this.Get(StringResources.GetString(-1183894264)).GetBody();
        // An empty body, as from the not-found path in Get, gives null.
        if (string.IsNullOrEmpty(response))
        {
            return null;
        }
        ItemsResponse<UserInfoContract> items = ResponseParser.Parse<UserInfoContract>(response) as ItemsResponse<UserInfoContract>;
        if (items == null)
        {
            LogError(StringResources.GetString(-1183894822));
            return null;
        }
        // Returns the contract itself, not an entity; SingleOrDefault gives null for no items and
        // throws for more than one.
        return items.GetItems().SingleOrDefault();
    }

    /// <summary>
    /// Posts a crash report (the log file path and the user's comment) together with the program's
    /// version.
    /// </summary>
    public static void SendCrashReport(string logFilePath, string comment)
    {
        // Static and unsigned: the parameters are encoded, joined and posted with a WebApiClient
        // built without settings and with a null authorization header.
        List<RequestParameter> parameters = new List<RequestParameter>();
        parameters.Add(new RequestParameter(StringResources.GetString(-1183894807), VersionInfo.GetVersion()));
        parameters.Add(new RequestParameter(StringResources.GetString(-1183894885), logFilePath));
        parameters.Add(new RequestParameter(StringResources.GetString(-1183894903), comment));
        EncodeParameters(parameters);
        WebApiClient client = new WebApiClient();
        // Nothing is caught here, so a failed send reaches the caller.
        client.Send(new Uri(StringResources.GetString(-1183894853)), HttpMethod.POST, RequestSigner.BuildQueryString(parameters), null);
    }

    /// <summary>
    /// Uploads a snippet's code to be shared and returns the service's answer, or null on failure.
    /// </summary>
    public static string ShareSnippetCode(string sourceCode)
    {
        List<RequestParameter> parameters = new List<RequestParameter>();
        // Two fixed looked-up pairs accompany the code, and all three are encoded together before
        // joining.
        parameters.Add(new RequestParameter(StringResources.GetString(-1183894959), StringResources.GetString(-1183894969)));
        parameters.Add(new RequestParameter(StringResources.GetString(-1183895016), StringResources.GetString(-1183895025)));
        parameters.Add(new RequestParameter(StringResources.GetString(-1183894981), sourceCode));
        EncodeParameters(parameters);
        WebApiClient client = new WebApiClient();
        try
        {
            HttpReply response = client.Send(new Uri(StringResources.GetString(-1183894994)), HttpMethod.POST, RequestSigner.BuildQueryString(parameters), null);
            // A missing reply or body gives null.
            if (response == null || response.GetBody() == null)
            {
                return null;
            }
            // A body starting with the looked-up prefix is logged and treated as failure; any
            // other body is returned as it is.
            if (response.GetBody().StartsWith(StringResources.GetString(-1183894533)))
            {
                Logger.Log(response.GetBody());
                return null;
            }
            return response.GetBody();
        }
        catch (SyncException ex)
        {
            // SyncException is logged and rethrown for the caller, while any other exception is
            // logged and swallowed; this catch has to stay before catch (Exception), which C# does
            // not allow to come first.
            Logger.Log(ex.Message);
            throw;
        }
        catch (Exception ex)
        {
            Logger.Log((object)ex);
            return null;
        }
    }

    private static void LogError(string format, params object[] args)
    {
        // format always passes through string.Format, even with no args, so it must be a valid
        // composite format string or FormatException is thrown; the result is logged after a
        // looked-up first argument.
        Logger.Log(StringResources.GetString(-1183894547), string.Format(format, args));
    }
}

namespace Snippets.Core.Utils {
    /// <summary>
    /// Names and values of the service's reply format and of the HTTP headers the web client uses.
    /// A JSON reply is read as XML under a root element, so the paths are relative to that root.
    /// </summary>
    internal static class Constants {
        public const string JsonResponsePrefix = "{";
        public const string PContentTypeElementXPath = "ContentType";
        public const string PContentTypeValue = "ok";
        public const string PContentTypeErrorValue = "error";
        public const string PAPIErrorElementXPath = "Error/ErrorCode";
        public const string PAPIErrorMessageElementXPath = "Error/ErrorMessage";

        internal static class Api {
            /// <summary>
            /// {0} is the program's version.
            /// </summary>
            public const string HttpUserAgent = "Snippets/{0}";

            /// <summary>
            /// The request header that carries the signed authorization value.
            /// </summary>
            public const string HttpAuthorizationHeader = "Authorization";

            /// <summary>
            /// The reply header that gives, in whole seconds, how long the client may stay idle.
            /// </summary>
            public const string HttpCacheHeader = "X-Cache-Seconds";
        }
    }
}

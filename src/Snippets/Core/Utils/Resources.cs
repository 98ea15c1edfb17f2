/*
 * Fixed English message texts, one constant per failure case, grouped by the name prefix of the
 * place that reports it: the HTTP request code, its API error handling and the reply parser.
 */
namespace Snippets.Core.Utils {
    /// <summary>
    /// Messages of the web client and the reply parser; {0} marks the ones that are formatted.
    /// </summary>
    internal static class Resources {
        /// <summary>
        /// This text and the not-modified one have no placeholder, so they can be shown as they
        /// are, and string.Format with arguments would return them unchanged.
        /// </summary>
        public const string Http_ExecuteWebRequest__WebRequest_create_failed = "The web request could not be created.";
        public const string Http_ExecuteWebRequest__ProtocolError = "The server answered with an error: {0}";
        public const string Http_ExecuteWebRequest__ResponseNotModified = "The resource has not been modified.";
        public const string Http_HandleApiError__ApiError = "The service reported an error: {0}";
        public const string Http_ExecuteWebRequest__ProtocolErrorUnknown = "The server answered with an unknown error: {0}";
        public const string Http_ExecuteWebRequest__WebException = "The server could not be reached: {0}";
        public const string Http_HttpRequestAsStream_HttpResourceReceiveFailed = "The resource could not be received: {0}";
        public const string XResponse_Parse_UnableToDetermineContent = "The reply has no content type.";
        public const string XResponse_Parse_UnknownContentResponse = "The reply has an unknown content type: {0}";
        /// <summary>
        /// The three error-reply texts follow the same rule: only the unknown-code one has a
        /// placeholder.
        /// </summary>
        public const string XResponseError_XResponseError_ErrorCodeElementMissing = "The error reply has no error code.";
        public const string XResponseError_XResponseError_ErrorCodeUnknown = "The error reply has an unknown error code: {0}";
        public const string XResponseError_XResponseError_DescriptionElementMissing = "The error reply has no error message.";
    }
}

/*
 * Reads an error code and message out of a response element built from JSON, and keeps them for
 * ErrorCode and ErrorMessage. If the code element is missing, construction stops early, so the
 * code keeps its zero value and the message stays null. A code that is empty or not an integer is
 * skipped, but the message is still read.
 */
using System.Xml.Linq;
using Snippets.Core.Utils;
using Snippets.Sync;
using System.Xml.XPath;

/// <summary>
/// Ответ сервера содержащий ошибку
/// </summary>
internal sealed class ApiErrorResponse : ResponseBase
{
    private ApiErrorEnum mApiCode;
    private string mApiMessage;

    public ApiErrorResponse(XElement source)
    {
        var errorElement = source.XPathSelectElement(Constants.PAPIErrorElementXPath);
        if (errorElement == null)
        {
            Logger.Log(Resources.XResponseError_XResponseError_ErrorCodeElementMissing);
            return;
        }

        int apiCode;
        // A number that ApiErrorEnum does not define, say 9999, is logged and stored as Unknown
        // rather than cast as it is.
        if (!string.IsNullOrEmpty(errorElement.Value) && int.TryParse(errorElement.Value, out apiCode))
        {
            if (!ApiErrorEnum.IsDefined(typeof(ApiErrorEnum), apiCode))
            {
                Logger.Log(Resources.XResponseError_XResponseError_ErrorCodeUnknown, apiCode);

                SetErrorCode(ApiErrorEnum.Unknown);
            }
            else
            {
                SetErrorCode((ApiErrorEnum)apiCode);
            }
        }

        var messageElement = source.XPathSelectElement(Constants.PAPIErrorMessageElementXPath);
        if (messageElement == null)
        {
            Logger.Log(Resources.XResponseError_XResponseError_DescriptionElementMissing);
            return;
        }

        // An empty message element leaves the message null.
        if (!string.IsNullOrEmpty(messageElement.Value))
        {
            SetErrorMessage(messageElement.Value);
        }
    }

    /// <summary>
    /// Код ошибки
    /// </summary>
    public ApiErrorEnum ErrorCode()
    {
        return mApiCode;
    }

    private void SetErrorCode(ApiErrorEnum value)
    {
        mApiCode = value;
    }

    /// <summary>
    /// Сообщение об ошибке
    /// </summary>
    public string ErrorMessage()
    {
        return mApiMessage;
    }

    private void SetErrorMessage(string value)
    {
        mApiMessage = value;
    }
}

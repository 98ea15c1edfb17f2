using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using Snippets.Core.Utils;
using System.Xml.Linq;
using System.Xml.XPath;

/// <summary>
/// Разбор ответа сервера
/// </summary>
internal static class ResponseParser
{
    /// <summary>
    /// Определяет возможность десериализации ответа
    /// </summary>
    /// <param name="data">Входящий сообщение</param>
    /// <returns>
    /// True – если за основу брать рекордсет типа T
    /// False – если за основу берется сообщение протокола
    /// </returns>
    public static bool IsJsonResponse(string data)
    {
        // Only the prefix is checked; text that starts with the marker but is not valid JSON makes
        // XElement.Load throw in Parse.
        return data.StartsWith(Constants.JsonResponsePrefix);
    }

    /// <summary>
    /// Преобразует json в объект
    /// </summary>
    /// <typeparam name="T">Тип рекордсета возвращаемого сервером</typeparam>
    /// <param name="data">Данные</param>
    /// <returns>Десериализованные данные</returns>
    public static ResponseBase Parse<T>(string data)
    {
        // Null or empty data gives null, so callers must handle a null result alongside the typed
        // responses.
        if (string.IsNullOrEmpty(data))
        {
            return null;
        }

        if (!IsJsonResponse(data))
        {
            var errorMessage = new PlainErrorResponse();
            errorMessage.SetMessage(data);

            return errorMessage;
        }

        // The stream is read twice: first by the JSON-to-XML reader to find the content type, then
        // again by ItemsResponse after it rewinds.
        var stream = new MemoryStream(Encoding.UTF8.GetBytes(data));
        // Default quotas apply, so very large or deeply nested replies may be rejected by the
        // reader.
        var reader = JsonReaderWriterFactory.CreateJsonReader(stream, new XmlDictionaryReaderQuotas());
        var jsonResponse = XElement.Load(reader);
        var content = jsonResponse.XPathSelectElement(Constants.PContentTypeElementXPath);
        if (content == null)
        {
            Logger.Log(Resources.XResponse_Parse_UnableToDetermineContent);
            return null;
        }

        if (content.Value == Constants.PContentTypeValue)
        {
            return new ItemsResponse<T>(stream);
        }

        if (content.Value == Constants.PContentTypeErrorValue)
        {
            return new ApiErrorResponse(jsonResponse);
        }

        Logger.Log(Resources.XResponse_Parse_UnknownContentResponse, content.Value);
        return null;
    }
}

/// <summary>
/// Сообщение об ошибке
/// </summary>
internal sealed class PlainErrorResponse : ResponseBase
{
    /// <summary>
    /// Null until SetMessage is called; Parse always sets it to the raw reply text.
    /// </summary>
    private string mMessage;

    public PlainErrorResponse()
    {
    }

    /// <summary>
    /// Сообщение об ошибке
    /// </summary>
    public string GetMessage()
    {
        return mMessage;
    }

    public void SetMessage(string message)
    {
        mMessage = message;
    }
}

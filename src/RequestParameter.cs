/// <summary>
/// A name and value pair sent with a request.
/// </summary>
internal sealed class RequestParameter
{
    private string value;

    public RequestParameter(string name, string value)
    {
        this.Name = name;
        this.SetValue(value);
    }

    public string Name { get; set; }

    public string GetValue()
    {
        return this.value;
    }

    public void SetValue(string value)
    {
        this.value = value;
    }
}

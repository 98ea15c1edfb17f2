using System;

/// <summary>
/// A reply of the web service: its body starts empty, and a null timeout means no idle timeout is
/// set.
/// </summary>
internal sealed class HttpReply
{
    private String m_Body;
    private TimeSpan? m_IdleTimeout;

    public HttpReply()
    {
        this.SetBody(String.Empty);
        this.SetIdleTimeout(null);
    }

    public String GetBody()
    {
        return m_Body;
    }

    public void SetBody(String value)
    {
        m_Body = value;
    }

    public TimeSpan? GetIdleTimeout()
    {
        return m_IdleTimeout;
    }

    public void SetIdleTimeout(TimeSpan? value)
    {
        m_IdleTimeout = value;
    }
}

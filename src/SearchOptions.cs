using System;

/// <summary>
/// Search settings; the text starts empty, and a null timeout means no idle timeout is set.
/// </summary>
internal sealed class SearchOptions
{
    private String m_SearchText;
    private TimeSpan? m_IdleTimeout;

    public SearchOptions()
    {
        this.SetSearchText(String.Empty);
        this.SetIdleTimeout(null);
    }

    public String GetSearchText()
    {
        return m_SearchText;
    }

    public void SetSearchText(String value)
    {
        m_SearchText = value;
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

/*
 * Proxy choices: no proxy, the system proxy, or manually entered settings.
 */
namespace Snippets.Storage {
    public enum ProxyUsingEnum {
        NoProxy,
        UseSystemProxy,
        ManualProxySettings,
    }
}

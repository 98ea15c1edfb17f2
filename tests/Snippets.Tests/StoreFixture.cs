using System;
using System.IO;
using Xunit;

/// <summary>
/// Starts the one store once for all tests, with the program's data folder in a temporary
/// directory (Mono takes the local application data folder from XDG_DATA_HOME).
/// </summary>
public sealed class StoreFixture
{
    public StoreFixture()
    {
        DataHome = Path.Combine(Path.GetTempPath(), "snippets-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataHome);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
        SnippetStore.GetInstance().Initialize();
    }

    public string DataHome { get; private set; }

    internal SnippetStore Store
    {
        get { return SnippetStore.GetInstance(); }
    }
}

[CollectionDefinition("store")]
public sealed class StoreCollection : ICollectionFixture<StoreFixture>
{
}

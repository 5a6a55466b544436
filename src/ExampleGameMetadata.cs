using System;

/// <summary>
/// The SDK sample's public metadata (container "metadata" of user "0" on the server), shown by
/// Initializer as key/value pairs.
/// </summary>
[Serializable]
public class ExampleGameMetadata
{
    public string GameName;
    public int MaxLevel;
}

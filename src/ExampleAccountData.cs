using System;

/// <summary>
/// The SDK sample's per-account cloud container ("account"), shown and edited by Initializer.
/// </summary>
[Serializable]
public class ExampleAccountData : Norvelia.Core.Client.Object
{
    public string Name;
    public int Level;
    public float EXP;
    public int Trophies;
}

namespace Norvelia.Core.Client.Utilities
{
    /// <summary>
    /// Which address families IPv6Detection found working: none, IPv4 only, IPv6 only or both.
    /// </summary>
    public enum IPv6SupportType
    {
        None,
        IPv4,
        IPv6,
        IPv4and6
    }
}

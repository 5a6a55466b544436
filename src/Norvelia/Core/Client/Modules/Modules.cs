namespace Norvelia.Core.Client.Modules
{
    /// <summary>
    /// The kinds of module Manager keeps (Manager.GetModules).
    /// </summary>
    public enum Modules
    {
        Accounts = 0,
        Ads = 1,
        Analytics = 2,
        Data = 3,
        Events = 4
    }
}

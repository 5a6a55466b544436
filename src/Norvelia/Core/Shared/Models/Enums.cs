namespace Norvelia.Core.Shared.Models
{
    /// <summary>
    /// How an account signs in. Sent as an int (AuthenticationModel.Method, SessionModel.Bindings).
    /// 0 means "not set".
    /// </summary>
    public enum AuthenticationMethods
    {
        Device = 1,
        Email = 2,
        Custom = 3,
        Facebook = 4
    }

    /// <summary>
    /// Kind of a user support report (Reports.Submit); the order follows the game's string ids
    /// 220-225.
    /// </summary>
    public enum ReportType
    {
        issue = 0,
        improvement = 1,
        other = 2,
        crash = 3,
        story = 4,
        bug = 5
    }

    /// <summary>
    /// Platform the build runs on, sent as an int with account ops and reports.
    /// </summary>
    public enum Platforms
    {
        Unknown = 0,
        Standalone = 1,
        iOS = 2,
        Android = 3
    }
}

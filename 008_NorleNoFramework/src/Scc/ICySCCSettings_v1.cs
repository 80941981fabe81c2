namespace NorleNo.Extensions.Scc
{
    /// <summary>
    /// The user's source control settings as extensions read them.
    /// </summary>
    public interface ICySCCSettings_v1
    {
        bool LogSCCActions { get; }
        bool AddOutputToSCC { get; }
        bool PromptAddOutputToSCC { get; }
    }
}

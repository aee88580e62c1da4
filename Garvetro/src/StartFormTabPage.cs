namespace ZenlaNia.Garvetro.Shell
{
    /// <summary>
    /// Specifies which tab page of the StartForm to display.
    /// </summary>
    public enum StartFormTabPage
    {
        /// <summary>
        /// Tab shown when the StartForm opens.
        /// </summary>
        Project,
        Settings,
        Account
    }
}

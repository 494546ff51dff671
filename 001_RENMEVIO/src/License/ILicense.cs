namespace License
{
    /// <summary>
    /// licence of the plug-in; the edition's module sets one in DTM_cmd_base.License and the gated commands ask IsActive().
    /// An abstract class despite the I-prefix: the licences override IsActive (and ToString, which DTM:dev_checkLicense prints).
    /// Check() and GetState() are the licences' own members, not declared here.
    /// </summary>
    public abstract class ILicense
    {
        public abstract bool IsActive();
    }
}

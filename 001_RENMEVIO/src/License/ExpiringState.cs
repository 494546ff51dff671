namespace License
{
    /// <summary>the licence is still valid but ends soon</summary>
    public class ExpiringState : LicenseStateComponent
    {
    }
}

namespace License
{
    /// <summary>the licence has ended</summary>
    public class ExpiredState : LicenseStateComponent
    {
    }
}

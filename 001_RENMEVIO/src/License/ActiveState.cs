namespace License
{
    /// <summary>the licence is valid</summary>
    public class ActiveState : LicenseStateComponent
    {
    }
}

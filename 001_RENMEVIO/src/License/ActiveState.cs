namespace License
{
    /// <summary>the licence is valid</summary>
    public class ActiveState : LicenseStateComponent
    {
        public override bool IsActive => true;
    }
}

namespace License
{
    /// <summary>state of a licence (state pattern): what ILicense implementations return from GetState(); callers test its type</summary>
    public abstract class LicenseStateComponent
    {
    }
}

namespace License
{
    /// <summary>state of a licence (state pattern): what ILicense implementations return from GetState()</summary>
    public abstract class LicenseStateComponent
    {
        public abstract bool IsActive { get; }

        public override string ToString() => GetType().Name;
    }
}

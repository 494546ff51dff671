namespace ZWLibrary
{
    // Thrown when the user cancels (Esc at a prompt, Cancel in a dialog); commands catch it and end quietly.
    public class UserBreakError : System.Exception
    {
        public UserBreakError()
            : base("*Cancel*")
        {
        }
    }
}

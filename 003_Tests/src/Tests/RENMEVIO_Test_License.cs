/*
 * An unlimited test license whose only change is the status text it reports.
 */
using License;

namespace RENMEVIO_Tests 
{
    class RENMEVIO_Test_License : UnlimitedLicense
    {
        public override string ToString()
        {
            return $"Licencja jest aktywna, wersja specjajna dla GALVOTRO.";
        }
    }
}

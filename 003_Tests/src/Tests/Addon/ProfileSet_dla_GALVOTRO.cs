/*
 * Supplies the code, name and version that identify this add-on when it is passed to
 * RENMEVIO_Application.SetApplication at load.
 */
using System;
using RENMEVIO;

namespace RENMEVIO_Tests
{
    public class ProfileSet_dla_GALVOTRO : DTM_Application
    {

        #region DTM_Application

        public override string Code { get { return "ProfileSet"; } }
        public override string Name { get { return "ProfileSet dla GALVOTRO"; } }
        public override string Version { get { return "2026"; } }

        #endregion
    }
}

/*
 * Cross-section log adding nothing to DrawProfileLog; it only forwards the logger.
 */
using DTM.Profile;
using Library;

namespace RENMEVIO.Crossections
{
    public class DrawCrossectionLog : DrawProfileLog
    {
        public DrawCrossectionLog(Logger log) : base(log)
        {
        }
    }
}

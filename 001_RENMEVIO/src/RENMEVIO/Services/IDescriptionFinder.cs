/*
 * Internal contract whose parameterless Find call returns a description object.
 */
using DTM.Model;

namespace RENMEVIO.Services
{
    internal interface IDescriptionFinder
    {
        IDescription Find();
    }
}

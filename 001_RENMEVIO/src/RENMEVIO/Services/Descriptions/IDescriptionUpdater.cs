/*
 * Internal contract with a single parameterless Update operation returning nothing.
 */
namespace RENMEVIO.Services.Descriptions
{
    internal interface IDescriptionUpdater
    {
        void Update();
    }
}

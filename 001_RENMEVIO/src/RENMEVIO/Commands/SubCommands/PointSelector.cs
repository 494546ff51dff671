using ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;

namespace RENMEVIO.Commands.SubCommands
{
    // Asks the user for a point. Selected is the point as given (UCS); the caller transforms it to WCS.
    public class PointSelector
    {
        private readonly string _prompt;

        public PointSelector(string prompt) => _prompt = prompt;

        public Point3d Selected { get; private set; }

        // OK when a point was given; InvalidInput when the user cancelled or gave none.
        public ErrorStatus Evaluate()
        {
            var result = Application.DocumentManager.MdiActiveDocument.Editor.GetPoint(new PromptPointOptions(_prompt));
            if (result.Status != PromptStatus.OK) return ErrorStatus.InvalidInput;

            Selected = result.Value;
            return ErrorStatus.OK;
        }
    }
}

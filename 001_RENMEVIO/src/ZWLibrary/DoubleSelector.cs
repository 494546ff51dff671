using ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;

namespace ZWLibrary
{
    // Asks the user for a number.
    public class DoubleSelector
    {
        private readonly string _prompt;
        private double _selected;

        public DoubleSelector(string prompt) => _prompt = prompt;

        // OK when a number was given; InvalidInput when the user cancelled or gave none.
        public ErrorStatus Evaluate()
        {
            var options = new PromptDoubleOptions(_prompt) { AllowNegative = true, AllowZero = true, AllowNone = false };
            var result = Application.DocumentManager.MdiActiveDocument.Editor.GetDouble(options);
            if (result.Status != PromptStatus.OK) return ErrorStatus.InvalidInput;

            _selected = result.Value;
            return ErrorStatus.OK;
        }

        public double Selected() => _selected;
    }
}

using ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;

namespace ZWLibrary
{
    // Asks the user to pick one entity. A pick that finds nothing prints the reject message and asks again.
    public class EntitySelector
    {
        private readonly string _prompt;
        private readonly string _rejectMessage;

        public EntitySelector(string prompt, string rejectMessage)
        {
            _prompt = prompt;
            _rejectMessage = rejectMessage;
        }

        public ObjectId Selected { get; private set; } = ObjectId.Null;

        // OK when an entity was picked; InvalidInput when the user cancelled (Esc) or ended with Enter.
        public ErrorStatus AskForEntity()
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            while (true)
            {
                var result = ed.GetEntity(new PromptEntityOptions(_prompt));
                switch (result.Status)
                {
                    case PromptStatus.OK:
                        Selected = result.ObjectId;
                        return ErrorStatus.OK;
                    case PromptStatus.Error:
                        ZWPrinter.NewLine();
                        ZWPrinter.Print(_rejectMessage);
                        break;
                    default:
                        return ErrorStatus.InvalidInput;
                }
            }
        }
    }
}

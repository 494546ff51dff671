namespace ZWLibrary
{
    // Progress of a long drawing step, printed on the command line: the message, then every tenth done as a percentage.
    public class ProgressBar
    {
        private readonly int _steps;
        private int _done;
        private int _printedTenths;

        public ProgressBar(string message, int steps)
        {
            _steps = steps;
            ZWPrinter.NewLine();
            ZWPrinter.Print(message);
        }

        public void Step()
        {
            _done++;
            var tenths = _steps > 0 ? _done * 10 / _steps : 10;
            if (tenths <= _printedTenths || _printedTenths >= 10)
                return;
            _printedTenths = System.Math.Min(tenths, 10);
            ZWPrinter.Print($" {_printedTenths * 10}%");
        }

        public void Stop()
        {
            if (_printedTenths < 10)
                ZWPrinter.Print(" 100%");
            _printedTenths = 10;
        }
    }
}

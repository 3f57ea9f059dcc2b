using System;

namespace SpectrumAnalyzerControl
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            throw new NotImplementedException("issue 4: the start");
        }
    }
}

/*
 * Lists sheet calculations with codes 1 to 5, and the interface a calculation provides: it takes a
 * sample count and spans of values with a start time and time step, and gives a number or a text
 * result.
 */
using System;

namespace OBRAZO.DataSheetColumns
{
    public enum AvailableDataSheetCalculations
    {
        Min = 1,
        Max = 2,
        Mean = 3,
        Slope = 4,
        StandardDeviation = 5
    }

    public interface ICalculations
    {
        AvailableDataSheetCalculations Id();
        String Name();

        void Start(int numberOfSamples);
        void Update(double startTime, double timeIncrement, ReadOnlySpan<double> values);
        double Finish();
        String FinishAsString();
    }
}

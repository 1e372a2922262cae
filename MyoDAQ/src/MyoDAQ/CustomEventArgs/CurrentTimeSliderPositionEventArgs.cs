/*
 * Event data with a slider step amount and a recommended step-size kind, which defaults to Window.
 */
using System;

namespace MyoDAQ.CustomEventArgs
{
    public class CurrentTimeSliderPositionEventArgs : EventArgs
    {
        public enum StepSize
        { 
            Small,
            Window,
            Custom
        }

        public double Step { get; set; }
        public StepSize Recommended = StepSize.Window;
    }
}

/*
 * Declares the calls a text export target offers: open, write a string, flush, finish and close.
 */
using System;

namespace MyoDAQ.BackstageViews.ExportData
{
    public interface ExportWriter
    {
        void Open();
        void Close();
        void Finish();
        void Flush();
        void WriteString(String s);
    }
}

/*
 * Defines the export file writer and the CSV format types. Each writer method here returns without
 * doing anything.
 */
using OBRAZO.CommUpdate;
using OBRAZO.CommUpdate.Latest;
using OBRAZO.Config;
using OBRAZO.Session;
using OBRAZO.Utils;

namespace MyoDAQ.BackstageViews.ExportData
{
  public class ExportFileWriter : ExportWriter
  {
    public void Close()
    {
    }

    public void Finish()
    {
    }

    public void Flush()
    {
    }

    public void Open()
    {
    }

    public void WriteString(string s)
    {
    }
  }


  public class ExportFormatCSV : IExportFormat
  {
  }
}

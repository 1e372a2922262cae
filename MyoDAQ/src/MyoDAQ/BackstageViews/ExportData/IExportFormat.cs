namespace MyoDAQ.BackstageViews.ExportData
{
  /// <summary>
  /// A format the export can write; the CSV format has no members yet.
  /// </summary>
  public interface IExportFormat
  {
  }
}

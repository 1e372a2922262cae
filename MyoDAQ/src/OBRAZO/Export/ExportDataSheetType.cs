/*
 * Names the four sheet export formats; CSV is the default, with value 0.
 */
namespace OBRAZO.Export
{
    public  enum ExportDataSheetType
    {
        CSV,
        Excel,
        Text,
        PDF
    }
}

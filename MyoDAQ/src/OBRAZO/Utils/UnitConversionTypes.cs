/*
 * Three unit kinds coded 1 to 3, with no member at 0.
 */
namespace OBRAZO.Utils
{
    public enum UnitConversionTypes
    {
        Mn = 1,
        Gram = 2,
        DegreesCelcius = 3
    }
}

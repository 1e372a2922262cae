/*
 * Converts force values between millinewtons and grams using the factor 9.80665. ConvertUnit picks
 * the conversion once, at construction, from its source and target units. ForceUnitStrings gives
 * the display suffix for a ForceUnit.
 */
using System;
using PELRETO.Flatbuffers;

namespace OBRAZO.Utils
{
  public class ConvertUnit
  {
    enum Conversions { Direct = 1, MnToGram, GramToMn}
    public UnitConversionTypes Source { get; private set; } = UnitConversionTypes.Mn;
    public UnitConversionTypes Target { get; private set; } = UnitConversionTypes.Mn;

    Conversions _conversion = Conversions.Direct;

    public ConvertUnit() : this(UnitConversionTypes.Mn, UnitConversionTypes.Mn) { }

    public ConvertUnit(UnitConversionTypes target) : this(UnitConversionTypes.Mn, target) { }

    /// <summary>
    /// The source is always mN, except for Celsius, where both source and target are Celsius.
    /// NEWTON is treated like Mn, so no scaling happens. Units not listed keep the default Mn
    /// target and pass values through unchanged.
    /// </summary>
    public ConvertUnit(ForceUnit unit)
    {
      this.Source = UnitConversionTypes.Mn;
      switch (unit)
      {
        case ForceUnit.DegreesCelcius:
          Source = UnitConversionTypes.DegreesCelcius; Target = UnitConversionTypes.DegreesCelcius; break;

        case ForceUnit.NEWTON:
        case ForceUnit.Mn:
          Target = UnitConversionTypes.Mn;
          break;
        
        case ForceUnit.Gram:
          Target = UnitConversionTypes.Gram;
          break;
      }
      SetCorrectConversion();
    }
    public ConvertUnit(UnitConversionTypes source, UnitConversionTypes target)
    {
      this.Source = source;
      this.Target = target;
      SetCorrectConversion();
    }

    /// <summary>
    /// For example, 98.0665 mN converts to 10 g, and 10 g converts to 98.0665 mN.
    /// </summary>
    public double Convert(double s)
    {
      switch (_conversion)
      {
        case Conversions.MnToGram:
          s = s * 1.0/9.80665;
          break;
        case Conversions.GramToMn:
          s = s * 9.80665;
          break;
        case Conversions.Direct:
          break;
      }
      return s;
    }

    /// <summary>
    /// Any other pair, such as Celsius to Mn, leaves _conversion at Direct from its initializer, so
    /// values pass through unchanged.
    /// </summary>
    void SetCorrectConversion()
    {
      if (Source == Target)
      {
        _conversion = Conversions.Direct;
      }
      else if (Source == UnitConversionTypes.Mn && Target == UnitConversionTypes.Gram)
      {
        _conversion = Conversions.MnToGram;
      }
      else if (Source == UnitConversionTypes.Gram && Target == UnitConversionTypes.Mn)
      {
        _conversion = Conversions.GramToMn;
      }
    }
  }

  public static class ForceUnitStrings
  {

    /// <summary>
    /// NEWTON is also shown as "mN". Unlisted units give an empty string.
    /// </summary>
    public static string Unit(ForceUnit f)
    {
      switch (f)
      {
        case ForceUnit.NEWTON:
        case ForceUnit.Mn: return "mN";
        case ForceUnit.Gram: return "g";
        case ForceUnit.DegreesCelcius: return "°C";
      }
      return "";
    }
  }
}

/*
 * Turns a raw sample into a trace value. It converts the unit, applies the filter, then runs the
 * trace calculation, in that fixed order. A NaN or infinite result is replaced with the last
 * finite one.
 */
using OBRAZO.Filters;
using PELRETO.Flatbuffers;
using System;

namespace OBRAZO.Utils
{
  public class SessionDataValue
  {
    ConvertUnit _cv;
    CommUpdate.Latest.ITraceValueCalculation _calc;
    IFiltersInUse _filter;

    /// <summary>
    /// Starts at 0, so a bad first value yields 0.
    /// </summary>
    double _validateLastGoodValue = 0;

    public ConvertUnit ConvertUnit {set=>_cv=value; get=>_cv;}
    public CommUpdate.Latest.ITraceValueCalculation TraceValueCalculation { set => _calc = value; get => _calc; }
    public IFiltersInUse Filter { set => _filter = value; get => _filter; }

    double Validate(double v)
    {
      if (Double.IsNaN(v) || Double.IsNegativeInfinity(v) || Double.IsPositiveInfinity(v) ||  Double.IsInfinity(v))
        v = _validateLastGoodValue;
      else 
        _validateLastGoodValue = v;
      return v;
    }
    public double Convert(double v) => Validate(_calc.Calculate(_filter.Process(_cv.Convert(v))));

    private SessionDataValue()
    {
    }

    void Init()
    {
    }

    /// <summary>
    /// This is the only way to build an instance, since the constructor is private. All three parts
    /// must be non-null, because Convert calls each of them on every value.
    /// </summary>
    public static SessionDataValue Create(ConvertUnit unit, CommUpdate.Latest.ITraceValueCalculation calc, OBRAZO.Filters.IFiltersInUse filter)
    {
      var c = new SessionDataValue { TraceValueCalculation = calc, Filter = filter, ConvertUnit = unit };
      c.Init();
      return c;
    }
  }
}

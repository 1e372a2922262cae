/*
 * Defines filter kinds with fixed int codes and two interfaces. IFilter processes one value at a
 * time, can be reset, and exposes parameters that take updates by parameter type; IFiltersInUse
 * offers only the per-value Process.
 */
using System;

namespace OBRAZO.Filters
{
    public enum FilterTypes : int
    {
        None = 0,
        PassThrough = 1,
        LowPassBiQuad = 2,
        LowRange = 3,
        HighRange = 4,
        LowHighRange = 5
    }

    public interface IFilter
    {
        FilterTypes FilterType { get; }
        String Name { get; }
        Double Process(Double input);
        void Reset();

        void UpdateParam(Filters.FilterParams.Types t, Double v);

        FilterParam[] Params { get; }
    }

    public interface IFiltersInUse
    {
        double Process(double input);
    }

}

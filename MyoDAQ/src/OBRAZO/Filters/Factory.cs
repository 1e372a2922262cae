using OBRAZO.CommUpdate;

namespace OBRAZO.Filters
{
    public static class Factory
    {
        /// <summary>
        /// Makes the filter of the given type from its params; the filter keeps that array as its
        /// Params. None gives no filter (an empty slot). The device is not needed by these filters.
        /// </summary>
        public static IFilter Create(FilterTypes type, FilterParam[] p, IDevice device)
        {
            switch (type)
            {
                case FilterTypes.PassThrough:
                    return new PassThrough(p);

                case FilterTypes.LowPassBiQuad:
                    return new LowPassBiQuad(p);

                case FilterTypes.LowRange:
                case FilterTypes.HighRange:
                case FilterTypes.LowHighRange:
                    return new RangeFilter(type, p);

                default:
                    return null;
            }
        }
    }
}

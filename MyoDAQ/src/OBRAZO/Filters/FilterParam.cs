using System;

using Newtonsoft.Json;

namespace OBRAZO.Filters
{
    public static class FilterParams
    {
        /// <summary>
        /// What a filter parameter is. Frequency and SampleRate are in Hz; LowRange and HighRange
        /// are the limits of the channel's range, in the channel's unit.
        /// </summary>
        public enum Types
        {
            Frequency,
            SampleRate,
            Q,
            LowRange,
            HighRange
        }
    }

    /// <summary>
    /// One parameter of a filter, saved with the trace's settings.
    /// </summary>
    public class FilterParam
    {
        [JsonConstructor]
        public FilterParam(FilterParams.Types parameterType, Double value)
        {
            ParameterType = parameterType;
            Value = value;
        }

        public FilterParams.Types ParameterType { get; }

        [JsonIgnore]
        public String ParameterName => ParameterType.ToString();

        public Double Value { get; set; }
    }
}

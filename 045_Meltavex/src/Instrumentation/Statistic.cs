using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Meltavex.Instrumentation
{
    /// <summary>
    /// A named set of measured values, logged as one entry by Logging.Statistic.
    /// </summary>
    public class Statistic
    {
        private readonly List<StatisticProperty> _properties = new List<StatisticProperty>();

        public Statistic(string name, bool cumulative)
        {
            Name = name;
            Cumulative = cumulative;
        }

        public string Name { get; private set; }

        /// <summary>
        /// True when the values are totals since the start rather than one reading.
        /// </summary>
        public bool Cumulative { get; private set; }

        public void AddProperty(StatisticProperty property)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }
            _properties.Add(property);
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder(Name);
            text.Append(Cumulative ? " (cumulative)" : String.Empty);
            foreach (StatisticProperty property in _properties)
            {
                text.AppendFormat(CultureInfo.InvariantCulture, "; {0} = {1}", property.Name, property.Value);
            }
            return text.ToString();
        }

        /// <summary>
        /// One named value of a statistic.
        /// </summary>
        public class StatisticProperty
        {
            public StatisticProperty(string name, double value)
            {
                Name = name;
                Value = value;
            }

            public string Name { get; private set; }

            public double Value { get; private set; }
        }
    }
}

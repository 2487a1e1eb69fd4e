/*
 * Works out which BitStreamAlgorithm flags a set of BitStreamInput flags needs. It reads the
 * AlgorithmAttribute on each enum member that is set and ORs the results together.
 */
using System;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting
{
    public class AlgorithmAttribute : Attribute
    {
        public BitStreamAlgorithm Algorithm { get; private set; }
        public AlgorithmAttribute(BitStreamAlgorithm algorithm)
        {
            Algorithm = algorithm;
        }
    }

    static class Extensions
    {
        public static T GetAttributeOfType<T>(this Enum enumVal) where T : Attribute
        {
            // Looks up the enum member by its ToString name through reflection and returns the
            // first attribute of type T on it, or null when the member has none.
            var attributes = enumVal.GetType().GetMember(enumVal.ToString())[0].GetCustomAttributes(typeof(T), false);
            return (attributes.Length > 0) ? (T)attributes[0] : null;
        }
        public static BitStreamAlgorithm GetRequiredAlgorithms(this BitStreamInput inputs)
        {
            var algs = BitStreamAlgorithm.None;
            // Walks every named input value. A set member without an AlgorithmAttribute adds
            // nothing, and two inputs marked with the same algorithm add it only once.
            foreach (BitStreamInput value in Enum.GetValues(typeof(BitStreamInput)))
            {
                if (inputs.HasFlag(value))
                {
                    var alg = value.GetAttributeOfType<AlgorithmAttribute>();
                    if (alg != null)
                    {
                        algs = algs | alg.Algorithm;
                    }
                }
            }
            return algs;
        }
    }
}

/*
 * Exposes Quality under a data-contract type that adds no members.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [DataContract]
    [Serializable]
    public class QualityInfo : Quality
    {
    }
}

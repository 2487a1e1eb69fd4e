/*
 * Exposes Difficulty under a [DataContract], [Serializable] type that adds no members of its own.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [DataContract]
    [Serializable]
    public class DifficultyInfo : Difficulty
    {
    }
}

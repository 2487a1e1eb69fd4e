/*
 * Exposes AnatomicLocation under a [DataContract], [Serializable] type that adds no members.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [DataContract]
    [Serializable]
    public class AnatomicLocationInfo : AnatomicLocation
    {
    }
}

/*
 * Named search filter override whose Filter text holds the rules, compared by value.
 */
using System;
using System.Runtime.Serialization;


namespace Meltavex.PACS.Services.DTOs
{
  [Serializable]
  [DataContract]
  public class SearchFilterOverrideInfo
  {
    [DataMember]
    public int Id { get; set; }
    [DataMember]
    public String Name { get; set; }
    [DataMember]
    public String Filter { get; set; }

    /// <summary>
    /// Matches on Id plus ordinal Name and Filter text; two nulls count as equal.
    /// </summary>
    protected bool Equals(SearchFilterOverrideInfo other)
    {
      return Id == other.Id && string.Equals(Name, other.Name) && string.Equals(Filter, other.Filter);
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      // Exact type check, so a subclass instance never equals a base instance.
      if (obj.GetType() != this.GetType()) return false;
      return Equals((SearchFilterOverrideInfo) obj);
    }

    /// <summary>
    /// Mixes the three properties with multiplier 397, letting overflow wrap; changing a property
    /// alters the hash.
    /// </summary>
    public override int GetHashCode()
    {
      unchecked
      {
        var hashCode = Id;
        hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ (Filter != null ? Filter.GetHashCode() : 0);
        return hashCode;
      }
    }
  }
}

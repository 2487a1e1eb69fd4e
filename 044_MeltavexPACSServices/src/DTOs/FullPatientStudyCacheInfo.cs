/*
 * Pairs one patient's exchange-cache details with that patient's study cache entries for
 * serialization.
 */
using System;
using System.Collections.Generic;


namespace Meltavex.PACS.Services.DTOs
{
  [Serializable]
  public class FullPatientStudyCacheInfo
  {
    public ExchangeCachePatientInfo PatientInfo { get; set; }
    public IEnumerable<FullStudyCacheInfo> Studies { get; set; }
  }
}

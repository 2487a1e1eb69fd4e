/*
 * Pairs one series' exchange-cache details with the cache entries of its datasets, serializable
 * together.
 */
using System;
using System.Collections.Generic;


namespace Meltavex.PACS.Services.DTOs
{
  [Serializable]
  public class FullSeriesStudyCacheInfo
  {
    public ExchangeCacheSeriesInfo SeriesInfo { get; set; }
    public IEnumerable<ExchangeCacheDatasetInfo> Datasets { get; set; }
  }
}

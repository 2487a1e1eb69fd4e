/*
 * Graphic output formats for datasets, with implicit values 0 through 3.
 */
using System.Runtime.Serialization;


namespace Meltavex.PACS.Services
{
  [DataContract]
  public enum DatasetGraphicFormat
  {
    Jpeg,
    Gif,
    Png,
    Ico,
  }
}

/*
 * Holds the column ids in response order and, for each row, one raw byte array per column.
 */
using System.Collections.Generic;

namespace VALVOLIX.Common.ViPNet.Udb
{
  public class UdbResponse
  {
    public List<int> ColumnIds { get; set; }

    public List<List<byte[]>> Data { get; set; }
  }
}

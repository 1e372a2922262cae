/*
 * Finds the earliest Start and the latest End among the given selections. Min and Max throw
 * InvalidOperationException when the list is empty.
 */
using OBRAZO.CommUpdate;
using OBRAZO.CommUpdate.Latest;
using OBRAZO.Config;
using OBRAZO.Session;
using OBRAZO.Utils;
using System.Collections.Generic;
using System.Linq;

namespace MyoDAQ.BackstageViews.ExportData
{
  public class ExportSelections
  {

    public void Export(List<OBRAZO.Session.SessionSelections> selections,OBRAZO.Config.SessionSharedData ssd)
    {
      double min = selections.Select(x => x.Start).Min();
      double max = selections.Select(x => x.End).Max();

    }
  }
}

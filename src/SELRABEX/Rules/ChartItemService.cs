using System.Collections.Generic;
using KDC.DomainModel.Personal;

namespace SELRABEX.Rules
{
    // the group a chart type is shown in
    public delegate int GetGroupDelegate(int chartTypeId);

    public interface IChartItemService
    {
        GetGroupDelegate GetGroupId { get; set; }
        ChartItem Get(int chartTypeId);
    }

    /// <summary>
    /// The items of one chart by chart type; a derived service fills items_.
    /// </summary>
    public class ChartItemService
    {
        protected Dictionary<int, ChartItem> items_ = new Dictionary<int, ChartItem>();

        public GetGroupDelegate GetGroupId { get; set; }

        // null when the chart has no item of the type
        public ChartItem Get(int chartTypeId)
        {
            ChartItem item;
            return items_.TryGetValue(chartTypeId, out item) ? item : null;
        }
    }
}

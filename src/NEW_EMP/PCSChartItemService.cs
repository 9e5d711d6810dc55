/*
 * Gives the chart-item base service one employee's chart items, using the open connection from
 * CMN.Adapt. ResetChart reloads the cache from the database, Create adds a new item, and interface
 * calls pass through to the base class.
 */
using SELRABEX.Rules;

using KDC.DomainModel.Personal;

using KDC.Persistence.Facade.Personal;
using KDC.Persistence.Facade.Common;

using SELRABEX.Persistence.Facade.Personal;

using System.Data;

namespace NEW_EMP
{
        public class PCSChartItemService : ChartItemService, IChartItemService
        {
            /// <summary>
            /// Can be null; ResetChart and SSN allow for that, EmployeeName and Create do not.
            /// </summary>
            protected Employee emp_;
            
            /// <summary>
            /// Always true, whatever employee is held.
            /// </summary>
            public bool ReadOnly { get { return true; } }

            public IDbConnection Connection
            {
                get
                {
                    return CMN.Adapt.Open;
                }
            }

            public string EmployeeName
            {
                get
                {
                    return emp_.FullName;
                }
            }

            public string SSN
            {
                get
                {
                    // Yields null when no employee is set.
                    return emp_?.SSN;
                }
            }

            public PCSChartItemService(Employee emp)
            {
                emp_ = emp;
            }

            /// <summary>
            /// Call this before reading items. Keys are chart type ids, so two loaded items with
            /// the same TypeId leave only the later one. With no employee, the cache stays empty.
            /// </summary>
            public void ResetChart()
            {
                items_.Clear();

                if (emp_ != null)
                {
                    foreach (ChartItem item in ChartItemFacade.GetForEmployee((int)emp_.PersonalId, CMN.Adapt.Open))
                    {
                        items_[item.TypeId] = item;
                    }
                }
            }

            public ChartItem Create(int chartTypeId)
            {
                // Uses the employee's Id, not the PersonalId that ResetChart loads by, and records
                // the current user as creator.
                return ChartItemFacade.Create(chartTypeId, emp_.Id, CommonUserService.Current.UserId, CMN.Adapt.Open);
            }

        #region IChartItemService implementation

        /// <summary>
        /// Explicit interface members forward to the base class.
        /// </summary>
        GetGroupDelegate IChartItemService.GetGroupId { get => base.GetGroupId; set => base.GetGroupId = value; }
                       
            ChartItem IChartItemService.Get(int chartTypeId)
            {
                return base.Get(chartTypeId);
            }
        #endregion
    }
}

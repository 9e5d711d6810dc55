using System.Collections.Generic;
using System.Data;

namespace KDC.DomainModel.Personal
{
    // an item of a person's file that carries a date
    public interface IDateItem
    {
    }

    /// <summary>
    /// A document of an employee's chart (personal.chart_items): its chart type, who made it and when.
    /// </summary>
    public class ChartItem : Sql.IdObject<ChartItem>
    {
        public int TypeId { get { return getInt("type"); } }
    }
}

namespace KDC.Persistence.Facade.Personal
{
    using KDC.DomainModel.Personal;

    public static class ChartItemFacade
    {
        // the employee's items (by personal id), oldest first, with the name of their chart type
        public static List<ChartItem> GetForEmployee(int personalId, IDbConnection conn)
        {
            List<ChartItem> list = new List<ChartItem>();
            Sql.LoadList(DomainQuery.Command("select i.*, t.name as type_name from personal.chart_items i left join personal.chart_types t on t.id = i.type " +
                "where i.employee = @p0 order by i.id", conn, personalId), list);
            return list;
        }

        // a new item of the chart type for the employee (by id, kept under the personal id); null when none was made
        public static ChartItem Create(int chartTypeId, uint employeeId, int userId, IDbConnection conn)
        {
            string err = "";
            ChartItem item = null;
            if (Sql.ExecuteOnRow(DomainQuery.Command("insert into personal.chart_items(employee,type,user,created) select personal_id, @p0, @p1, now() " +
                "from employees where id = @p2", conn, chartTypeId, userId, employeeId), ref err))
                ChartItem.LoadOne(DomainQuery.Command("select * from personal.chart_items where id = last_insert_id()", conn), ref item);
            return item;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

/// <summary>
/// The dated items of a person grouped by item type. A type's items are read on first use from
/// the item type's table, by the owner column, oldest first.
/// </summary>
public class Profile : Dictionary<Type, Profile.ItemStorage>
{
    /// <summary>
    /// Marker of items of which a person has at most one a day.
    /// </summary>
    public interface IDateUniqueItem
    {
    }

    public class ItemStorage : List<object>
    {
    }

    private readonly string ownerColumn_;
    private readonly uint owner_;

    public Profile(string ownerColumn, uint owner)
    {
        ownerColumn_ = ownerColumn;
        owner_ = owner;
    }

    public List<Common.DataItem> GetItems(Type itemType)
    {
        if (!ContainsKey(itemType))
            this[itemType] = Common.DataItem.Load(itemType, ownerColumn_, owner_);
        return this[itemType].OfType<Common.DataItem>().ToList();
    }

    /// <summary>
    /// The item in force on the date: the last one dated on or before it, or null.
    /// </summary>
    public Common.DataItem FirstActiveOnDate(DateTime date, Type itemType)
    {
        return GetItems(itemType).LastOrDefault(i => i.Date != null && i.Date.Date <= date.Date);
    }

    public void AddItem(Client.IClientItem item)
    {
        if (!ContainsKey(item.GetType()))
            this[item.GetType()] = new ItemStorage();
        this[item.GetType()].Add(item);
    }
}

namespace Common
{
    /// <summary>
    /// A dated item of a profile; a derived type names its table by DBTable().
    /// </summary>
    public class DataItem : Sql.BaseObject<DataItem>
    {
        public DTime Date { get { return getDate("date"); } }

        internal static Profile.ItemStorage Load(Type itemType, string ownerColumn, uint owner)
        {
            Profile.ItemStorage items = new Profile.ItemStorage();
            DataItem proto = (DataItem)Activator.CreateInstance(itemType);
            using (IDbConnection conn = DBUtils.OpenConnection)
            using (IDataReader r = DomainQuery.Command("select * from " + proto.DBTable() + " where " + ownerColumn +
                " = @p0 order by date", conn, owner).ExecuteReader())
                while (r.Read())
                {
                    DataItem item = (DataItem)Activator.CreateInstance(itemType);
                    item.Read(r);
                    items.Add(item);
                }
            return items;
        }
    }
}

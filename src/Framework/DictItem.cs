namespace DataModel
{
    /// <summary>
    /// An id/name row of a lookup table.
    /// </summary>
    public class DictItem : Sql.IdObject<DictItem>
    {
        public string Name { get { return getString("name"); } }

        // an item that stands in no table, e.g. "(none)" at the top of a picker
        public static DictItem Special(uint id, string name)
        {
            DictItem item = new DictItem();
            item.Id = id;
            item.set("name", name);
            return item;
        }
    }
}

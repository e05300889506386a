using SQLite;

namespace ComanderoMovil.Models
{
    /// <summary>
    /// A size offered by a group; Order places it among the group's sizes.
    /// </summary>
    public class GroupSizeModel
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int GroupId { get; set; }
        public int SizeId { get; set; }
        public int Order { get; set; }
    }
}

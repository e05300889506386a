/*
 * Top level of the menu catalog: each group type's id and name.
 */
using SQLite;

namespace ComanderoMovil.Models
{
    public class GroupTypeModel
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
    }
}

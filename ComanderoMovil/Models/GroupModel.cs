/*
 * Menu group catalog row; the menu lists it under the group type whose Id equals GroupTypeId.
 */
using SQLite;

namespace ComanderoMovil.Models
{
    public class GroupModel
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public int GroupTypeId { get; set; }
        public bool IsExpanded { get; set; }
    }
}

/*
 * Named size; GroupSizeModel rows give it to groups by SizeId.
 */
using SQLite;

namespace ComanderoMovil.Models
{
    public class SizesModel
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
    }
}

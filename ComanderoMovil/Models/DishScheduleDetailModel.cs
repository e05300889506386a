/*
 * Schedule-detail catalog row of a dish, keyed by Id, found by DishId.
 */
using SQLite;

namespace ComanderoMovil.Models
{
    public class DishScheduleDetailModel
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int DishId { get; set; }
    }
}

/*
 * Catalog row, keyed by its own Id, giving the event price of the dish in DishId.
 */
using SQLite;

namespace ComanderoMovil.Models
{
    public class EventPriceModel
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int DishId { get; set; }
        public decimal Price { get; set; }
    }
}

/*
 * Catalog row giving a dish's price (DishId) under one order type (OrderTypeId).
 */
using SQLite;

namespace ComanderoMovil.Models
{
    public class OrderTypePriceModel
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int DishId { get; set; }
        public int OrderTypeId { get; set; }
        public decimal Price { get; set; }
    }
}

using System.Collections.Generic;
using SQLite;

namespace ComanderoMovil.Models
{
    /// <summary>
    /// Order kept in the local store, with its dishes and modifiers.
    /// </summary>
    public class NewOrderModel
    {
        [PrimaryKey]
        public int Id { get; set; }
        [Ignore]
        public List<OrderDishesModel> Dishes { get; set; } = new List<OrderDishesModel>();
        [Ignore]
        public List<OrderDishModifiersModel> Modifiers { get; set; } = new List<OrderDishModifiersModel>();
    }
}

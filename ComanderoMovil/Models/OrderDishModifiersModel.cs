namespace ComanderoMovil.Models
{
    /// <summary>
    /// Modifier of a dish in a locally stored order.
    /// </summary>
    public class OrderDishModifiersModel
    {
        public int Id { get; set; }
        public int OrderId { get; set; }
        public int ModifierId { get; set; }
        public int DishId { get; set; }
        public int LevelNumber { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
    }
}

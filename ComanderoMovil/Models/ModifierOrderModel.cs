namespace ComanderoMovil.Models
{
    /// <summary>
    /// A modifier chosen for an order line; IsGeneralModifier marks a free text one.
    /// </summary>
    public class ModifierOrderModel
    {
        public int ModifierId { get; set; }
        public int DishId { get; set; }
        public decimal Quantity { get; set; }
        public int Chair { get; set; }
        public string Description { get; set; }
        public decimal Price { get; set; }
        public bool IsGeneralModifier { get; set; }
    }
}

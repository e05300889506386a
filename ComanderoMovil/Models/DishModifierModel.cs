using SQLite;

namespace ComanderoMovil.Models
{
    /// <summary>
    /// Modifier offered for a dish at one level; min, max and Quantity are filled from the level.
    /// </summary>
    public class DishModifierModel
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int ModifierId { get; set; }
        public int DishId { get; set; }
        public int LevelNumber { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public int min { get; set; }
        public int max { get; set; }
        public int Quantity { get; set; }
    }
}

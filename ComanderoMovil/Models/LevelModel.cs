using SQLite;

namespace ComanderoMovil.Models
{
    /// <summary>
    /// Modifier level of a dish with the quantity a waiter must and may pick.
    /// </summary>
    public class LevelModel
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int DishId { get; set; }
        public int Number { get; set; }
        public int Minimum { get; set; }
        public int Maximum { get; set; }
    }
}

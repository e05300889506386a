/*
 * Copies every column of DishModel and adds OrderId, so a menu dish can be stored against an
 * order. It has no primary key, so DataManager inserts its rows and finds them by OrderId and Id.
 */
namespace ComanderoMovil.Models
{
    /// <summary>
    /// Dish of a locally stored order; Id is the menu dish's id.
    /// </summary>
    public class OrderDishesModel
    {
        public int Id { get; set; }
        public int OrderId { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
        public int GroupId { get; set; }
        public decimal Price1 { get; set; }
        public decimal Price2 { get; set; }
        public decimal Price3 { get; set; }
        public decimal Price4 { get; set; }
        public decimal Price5 { get; set; }
        public int Order { get; set; }
        public string Color { get; set; }
        public bool AskWeight { get; set; }
        public bool AskCode { get; set; }
        public bool AskPrice { get; set; }
        public string GroupName { get; set; }
    }
}

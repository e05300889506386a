using SQLite;

namespace ComanderoMovil.Models
{
    /// <summary>
    /// Menu dish; Price1 to Price5 are the prices of its group's sizes in order.
    /// </summary>
    public class DishModel
    {
        [PrimaryKey]
        public int Id { get; set; }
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

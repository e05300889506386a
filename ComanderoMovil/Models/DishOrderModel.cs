using System.Collections.Generic;

namespace ComanderoMovil.Models
{
    /// <summary>
    /// A line of an order. ConsecutiveId is the back office's line number; 0 or less marks a line
    /// not sent yet.
    /// </summary>
    public class DishOrderModel
    {
        public int Id { get; set; }
        public int DishId { get; set; }
        public int ConsecutiveId { get; set; }
        public string Description { get; set; }
        public decimal Quantity { get; set; }
        public int Chair { get; set; }
        public string Size { get; set; }
        public int SizeID { get; set; }
        public string SizeName { get; set; }
        public bool IsOnlyOneSize { get; set; }
        public int Time { get; set; }
        public string Comments { get; set; }
        public decimal Total { get; set; }
        public List<ModifierOrderModel> Modifiers { get; set; } = new List<ModifierOrderModel>();
    }
}

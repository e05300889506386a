/*
 * Holds one list per catalog. Each list's element type is a table that DataManager creates and has
 * Save and Delete methods for, so a downloaded menu maps straight onto the local tables.
 */
using System.Collections.Generic;

namespace ComanderoMovil.Models
{
    /// <summary>
    /// The ten menu catalogs as downloaded from the back office.
    /// </summary>
    public class MenuModel
    {
        public List<GroupTypeModel> GroupTypes { get; set; }
        public List<GroupModel> Groups { get; set; }
        public List<DishModel> Dishes { get; set; }
        public List<LevelModel> Levels { get; set; }
        public List<DishModifierModel> DishModifiers { get; set; }
        public List<GroupSizeModel> GroupSizes { get; set; }
        public List<SizesModel> Sizes { get; set; }
        public List<DishScheduleDetailModel> DishScheduleDetails { get; set; }
        public List<OrderTypePriceModel> OrderTypePrices { get; set; }
        public List<EventPriceModel> EventPrices { get; set; }
    }
}

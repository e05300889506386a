namespace ComanderoMovil.Models
{
    /// <summary>
    /// A dish search result: the dish's id and name.
    /// </summary>
    public class DishSearchModel
    {
        public int ID_Dish { get; set; }
        public string Name_Dish { get; set; }
    }
}

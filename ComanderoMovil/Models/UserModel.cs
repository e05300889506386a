/*
 * Plain data holder pairing a numeric Id with a Name.
 */
namespace ComanderoMovil.Models
{
    public class UserModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}

/*
 * Checks the app's local database through its shared data manager and repositories, using a real
 * database file. xUnit builds a new instance of the class for each test, so the constructor gives
 * every test an empty database in a folder of its own. The tests mix repository calls with direct
 * App.DataManager calls to read back what a repository wrote, so a repository built without
 * arguments must see the same static manager. Parallel runs are turned off for the assembly
 * because that manager is one static slot that each test replaces.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.IO;
using System.Linq;
using ComanderoMovil;
using ComanderoMovil.Data;
using ComanderoMovil.Models;
using ComanderoMovil.Repositorys;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ComanderoMovil.Tests
{
    /// <summary>
    /// The local database through the app's repositories, on a real file in a temporary folder.
    /// </summary>
    public class DataTests
    {
        /// <summary>
        /// Replacing App.DataManager here means no test sees rows from another test.
        /// CreateTempSubdirectory returns a fresh directory, so the file name can stay the same
        /// each time.
        /// </summary>
        public DataTests()
        {
            App.DataManager = new DataManager(Path.Combine(Directory.CreateTempSubdirectory().FullName, "menu.db3"));
        }

        [Fact]
        public async Task SettingIsReadBackAndReplacedByKey()
        {
            // In a new database the key has no row, so the lookup gives null rather than throwing.
            Assert.Null(await App.DataManager.GetAllKeyConfigbyKeyAsync("URL"));
            var config = new ConfigModel { key = "URL", Value = "127.0.0.1:5080" };
            await App.DataManager.SaveConfigAsync(config);
            config.Value = "127.0.0.1:5081";
            await App.DataManager.SaveConfigAsync(config);
            Assert.Equal("127.0.0.1:5081", (await App.DataManager.GetAllKeyConfigbyKeyAsync("URL")).Value);
        }

        [Fact]
        public async Task SavedOrderIsListedWithItsDishesAndModifiers()
        {
            var repository = new OrderRepository();
            var order = new NewOrderModel { Id = 7 };
            // The menu dish is converted to the order-line type that SaveOrder stores. It carries
            // no order id of its own.
            var dish = repository.DishModelToResult(new DishModel { Id = 3, Name = "Tacos", Price1 = 50 });
            order.Dishes.Add(dish);
            order.Modifiers.Add(repository.DishModModelToResult(new DishModifierModel { Id = 9, ModifierId = 2, DishId = 3, LevelNumber = 1, Name = "Salsa", Price = 5 }));
            await repository.SaveOrder(order);

            // A second repository reads from the database, not from the first one's memory.
            // Single() also proves the order was stored once.
            var saved = new OrderRepository().GetAllNewOrders().Single();
            Assert.Equal(7, saved.Id);
            var dishes = repository.GetOrderDishes(saved);
            // The dish comes back with OrderId 7 even though it was built without one, so
            // SaveOrder stamps each line with its order's Id.
            Assert.Equal(("Tacos", 7), (dishes.Single().Name, dishes.Single().OrderId));
            Assert.Equal("Salsa", repository.GetDishesModifiers(dishes.Single()).Single().Name);
            Assert.Equal(7, repository.GetOrderModifiers(saved).Single().OrderId);
            // An order with another id gets no dishes, so the lookup filters by order id and does
            // not return every saved line.
            Assert.Empty(repository.GetOrderDishes(new NewOrderModel { Id = 8 }));
        }

        [Fact]
        public async Task SavedDishesTakeTheirGroupNameOrOtro()
        {
            var menu = new MenuRepository();
            menu.Menu.Groups.Add(new GroupModel { Id = 1, Name = "Bebidas", IsExpanded = true });
            menu.Menu.Dishes.Add(new DishModel { Id = 1, Name = "Agua", GroupId = 1 });
            menu.Menu.Dishes.Add(new DishModel { Id = 2, Name = "Pan", GroupId = 5 });
            // SaveMenu is called twice with different arguments. The read below expects exactly
            // two dishes, so the second call does not add duplicates.
            await menu.SaveMenu(5);
            await menu.SaveMenu(6);

            var dishes = await App.DataManager.GetAllDishesAsync();
            // Dish 1 points at the saved group and takes its name. Dish 2 points at group 5, which
            // does not exist, so it gets Otro. The list is sorted by Id because the stored order
            // is not asserted.
            Assert.Equal(new[] { "Bebidas", "Otro" }, dishes.OrderBy(d => d.Id).Select(d => d.GroupName));
            // The group was added with IsExpanded true but is stored as false.
            Assert.False((await App.DataManager.GetAllGroupsAsync()).Single().IsExpanded);
        }

        [Fact]
        public async Task GroupsAreSortedByName()
        {
            await App.DataManager.SaveGroupAsync(new GroupModel { Id = 1, Name = "Postres" });
            await App.DataManager.SaveGroupAsync(new GroupModel { Id = 2, Name = "Bebidas" });
            // The groups were saved as Postres then Bebidas, so the alphabetical result shows that
            // GetAllGroups sorts by name.
            Assert.Equal(new[] { "Bebidas", "Postres" }, new GroupsRepository().GetAllGroups().Select(g => g.Name));
        }

        [Fact]
        public async Task ModifiersAreGroupedByLevelWithTheirLimits()
        {
            // Dish 4 has levels 1 and 2, and level 3 belongs only to dish 5. A dish-4 modifier
            // marked level 3 therefore finds no level of its own and is left out of the groups.
            await App.DataManager.SaveLevelAsync(new LevelModel { Id = 1, DishId = 4, Number = 1, Minimum = 1, Maximum = 2 });
            await App.DataManager.SaveLevelAsync(new LevelModel { Id = 2, DishId = 4, Number = 2, Minimum = 0, Maximum = 1 });
            await App.DataManager.SaveLevelAsync(new LevelModel { Id = 3, DishId = 5, Number = 3, Minimum = 0, Maximum = 1 });
            var list = new ObservableCollection<DishModifierModel>
            {
                new DishModifierModel { Id = 1, DishId = 4, LevelNumber = 2, Name = "Queso" },
                new DishModifierModel { Id = 2, DishId = 4, LevelNumber = 1, Name = "Roja" },
                new DishModifierModel { Id = 3, DishId = 4, LevelNumber = 1, Name = "Verde" },
                new DishModifierModel { Id = 4, DishId = 4, LevelNumber = 3, Name = "Sin nivel" }
            };

            // The modifiers are listed level 2 first, yet the groups come back in level order.
            // Each key is built from the level's number, minimum and maximum. Only the level with
            // minimum 1 gets the (Requerido) mark.
            var groups = new DishModifiersRepository().GroupDishModifiers(list, new DishModel { Id = 4 });

            Assert.Equal(new[] { "Nivel: 1  (Requerido) Cantidad minima: 1 Cantidad máxima: 2", "Nivel: 2 Cantidad minima: 0 Cantidad máxima: 1" }, groups.Select(g => g.Key));
            Assert.Equal(new[] { "Roja", "Verde" }, groups[0].Select(m => m.Name));
            // Each modifier carries its level's limits: min 1 and max 2 here. The first modifier
            // of the required level starts with Quantity 1, while the optional level's modifier
            // starts at 0.
            Assert.Equal((1, 2, 1), (groups[0][0].min, groups[0][0].max, groups[0][0].Quantity));
            Assert.Equal(0, groups[1].Single().Quantity);
        }
    }
}

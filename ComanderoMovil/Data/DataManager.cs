/*
 * Opens one SQLite connection and creates the seventeen tables it knows, keeping any table that
 * already exists. Every read and save goes through Run, which chains the query onto one task queue
 * and runs it on the thread pool under a lock on the connection. Delete and DeleteAll skip the
 * queue and only take that lock. Most Save methods replace a row by its primary key. Inserts are
 * used for the error log and for the order's dishes and modifiers, which have no key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ComanderoMovil.Models;
using SQLite;

namespace ComanderoMovil.Data
{
    /// <summary>
    /// The app's local SQLite database: settings by key, printers, catalog sync stamps, the error
    /// log, the ten menu catalogs and the local order store. Reads and saves run off the calling
    /// thread, one at a time in call order; a Delete runs at once, so one not awaited is done before the next Save.
    /// </summary>
    public class DataManager
    {
        /// <summary>
        /// One synchronous connection serves all queries. Each use locks on it, so queued work,
        /// Delete and DeleteAll never touch it at the same time.
        /// </summary>
        readonly SQLiteConnection db;

        public DataManager(string path)
        {
            db = new SQLiteConnection(path);
            // sqlite-net creates each table only if it is missing, so reopening the app keeps its
            // rows. The seventeen types are split over two calls of nine and eight.
            db.CreateTables(CreateFlags.None, typeof(ConfigModel), typeof(PrinterModel), typeof(SyncCatalog), typeof(ExceptionModel),
                typeof(GroupTypeModel), typeof(GroupModel), typeof(DishModel), typeof(LevelModel), typeof(DishModifierModel));
            db.CreateTables(CreateFlags.None, typeof(GroupSizeModel), typeof(SizesModel), typeof(DishScheduleDetailModel), typeof(OrderTypePriceModel),
                typeof(EventPriceModel), typeof(NewOrderModel), typeof(OrderDishesModel), typeof(OrderDishModifiersModel));
        }

        /// <summary>
        /// gate guards only the swap of queue. queue is always the last task chained, and the next
        /// query waits on it.
        /// </summary>
        readonly object gate = new object();
        Task queue = Task.CompletedTask;

        // Queued in call order, so a read started after a save sees it; yields first, so a
        // caller's await never goes on before the caller's own work is done.
        async Task<T> Run<T>(Func<T> query)
        {
            Task<T> task;
            lock (gate)
            {
                // ContinueWith runs whether the previous query succeeded or threw, so one failure
                // does not stop later queries. Its exception comes back only to its own caller,
                // through the awaited task.
                task = queue.ContinueWith(_ => { lock (db) return query(); }, TaskScheduler.Default);
                queue = task;
            }
            await Task.Yield();
            return await task;
        }

        /// <summary>
        /// Runs at once on the caller's thread, outside the queue. A save that was queued earlier
        /// but has not run yet can land after the delete and survive it.
        /// </summary>
        void Delete<T>() { lock (db) db.DeleteAll<T>(); }

        Task<List<T>> All<T>() where T : new() => Run(() => db.Table<T>().ToList());

        /// <summary>
        /// InsertOrReplace overwrites the row with the same primary key. A catalog downloaded again
        /// with the same Ids overwrites its rows instead of adding to them.
        /// </summary>
        Task<int> Save<T>(T item) => Run(() => db.InsertOrReplace(item));

        // Settings: a missing key reads as null, and saving a key replaces its row.
        public Task<ConfigModel> GetAllKeyConfigbyKeyAsync(string key) => Run(() => db.Table<ConfigModel>().Where(c => c.key == key).FirstOrDefault());
        public Task<int> SaveConfigAsync(ConfigModel config) => Save(config);

        public Task<List<PrinterModel>> GetAllPrintersAsync() => All<PrinterModel>();
        /// <summary>
        /// PrinterModel declares no primary key, so the replace never matches a row and each save
        /// adds one.
        /// </summary>
        public Task<int> SavePrinterAsync(PrinterModel printer) => Save(printer);
        public void DeletePrinters() => Delete<PrinterModel>();

        public Task<List<SyncCatalog>> GetAllCatalogAsync() => All<SyncCatalog>();
        public Task<int> SaveCatalogAsync(SyncCatalog catalog) => Save(catalog);
        public void DeleteCatalog() => Delete<SyncCatalog>();

        public Task<List<ExceptionModel>> GetAllExceptionAsync() => All<ExceptionModel>();
        /// <summary>
        /// Uses Insert because ExceptionModel's Id auto-increments, so every entry gets a new row.
        /// </summary>
        public Task<int> SaveExceptionAsync(ExceptionModel exception) => Run(() => db.Insert(exception));
        /// <summary>
        /// sqlite-net's InsertAll adds the list in one transaction by default and returns how many
        /// rows it inserted.
        /// </summary>
        public Task<int> SaveExceptionListAsync(List<ExceptionModel> exceptions) => Run(() => db.InsertAll(exceptions));
        public void DeleteExceptions() => Delete<ExceptionModel>();

        public Task<List<GroupTypeModel>> GetAllGroupTypesAsync() => All<GroupTypeModel>();
        public Task<int> SaveGroupTypeAsync(GroupTypeModel groupType) => Save(groupType);
        public void DeleteGroupTypes() => Delete<GroupTypeModel>();

        public Task<List<GroupModel>> GetAllGroupsAsync() => All<GroupModel>();
        /// <summary>
        /// Runs the same query as GetAllGroupsAsync: every stored group.
        /// </summary>
        public Task<List<GroupModel>> GetAllExistingGroupsAsync() => All<GroupModel>();
        public Task<int> SaveGroupAsync(GroupModel group) => Save(group);
        public void DeleteGroups() => Delete<GroupModel>();

        public Task<List<DishModel>> GetAllDishesAsync() => All<DishModel>();
        /// <summary>
        /// Id is the primary key, so the list holds one dish, or none when the id is unknown.
        /// </summary>
        public Task<List<DishModel>> GetAllDishByID(int id) => Run(() => db.Table<DishModel>().Where(d => d.Id == id).ToList());
        public Task<int> SaveDishAsync(DishModel dish) => Save(dish);
        public void DeleteDishes() => Delete<DishModel>();

        public Task<List<LevelModel>> GetAllLevelsAsync() => All<LevelModel>();
        public Task<int> SaveLevelAsync(LevelModel level) => Save(level);
        public void DeleteLevels() => Delete<LevelModel>();

        public Task<List<DishModifierModel>> GetAllDishModifiersAsync() => All<DishModifierModel>();
        public Task<int> SaveDishModifierAsync(DishModifierModel modifier) => Save(modifier);
        public void DeleteDishModifiers() => Delete<DishModifierModel>();

        public Task<List<GroupSizeModel>> GetAllGroupSizesAsync() => All<GroupSizeModel>();
        public Task<int> SaveGroupSizeAsync(GroupSizeModel groupSize) => Save(groupSize);
        public void DeleteGroupSizes() => Delete<GroupSizeModel>();

        public Task<List<SizesModel>> GetAllSizesAsync() => All<SizesModel>();
        public Task<int> SaveSizeAsync(SizesModel size) => Save(size);
        public void DeleteSizes() => Delete<SizesModel>();

        public Task<List<DishScheduleDetailModel>> GetAllDishScheduleDetailsAsync() => All<DishScheduleDetailModel>();
        public Task<int> SaveDishScheduleDetailAsync(DishScheduleDetailModel detail) => Save(detail);
        public void DeleteDishScheduleDetails() => Delete<DishScheduleDetailModel>();

        public Task<List<OrderTypePriceModel>> GetAllOrderTypePricesAsync() => All<OrderTypePriceModel>();
        public Task<int> SaveOrderTypePriceAsync(OrderTypePriceModel price) => Save(price);
        public void DeleteOrderTypePrices() => Delete<OrderTypePriceModel>();

        public Task<List<EventPriceModel>> GetAllEventPricesAsync() => All<EventPriceModel>();
        public Task<int> SaveEventPriceAsync(EventPriceModel price) => Save(price);
        public void DeleteEventPrices() => Delete<EventPriceModel>();

        /// <summary>
        /// Empties every table: settings, log, catalogs and the local orders.
        /// </summary>
        public void DeleteAll()
        {
            lock (db)
            {
                // TableMappings holds the mappings this connection has made, which after the
                // constructor include all seventeen tables. Like Delete, this runs outside the
                // queue.
                foreach (var map in db.TableMappings.ToList())
                {
                    db.DeleteAll(map);
                }
            }
        }

        // The local order store: an order, its dishes and their modifiers, joined by OrderId.
        public Task<List<NewOrderModel>> GetAllOrdersAsync() => All<NewOrderModel>();
        public Task<int> SaveOrder(NewOrderModel order) => Save(order);
        /// <summary>
        /// OrderDishesModel has no primary key, so every call adds a row. Saving the same dish
        /// twice stores it twice.
        /// </summary>
        public Task<int> SaveOrderDish(OrderDishesModel dish) => Run(() => db.Insert(dish));
        public Task<int> SaveOrderDishModifier(OrderDishModifiersModel modifier) => Run(() => db.Insert(modifier));
        public Task<List<OrderDishesModel>> GetDishesFromOrder(NewOrderModel order) => Run(() => db.Table<OrderDishesModel>().Where(d => d.OrderId == order.Id).ToList());
        /// <summary>
        /// Matches on the order and on the menu dish id. Two lines of the same dish in one order
        /// therefore share the same modifier rows.
        /// </summary>
        public Task<List<OrderDishModifiersModel>> GetSavedDishModifiers(OrderDishesModel dish) => Run(() => db.Table<OrderDishModifiersModel>().Where(m => m.OrderId == dish.OrderId && m.DishId == dish.Id).ToList());
        /// <summary>
        /// Returns the order's modifier rows for every dish at once.
        /// </summary>
        public Task<List<OrderDishModifiersModel>> GetOrderModifiers(NewOrderModel order) => Run(() => db.Table<OrderDishModifiersModel>().Where(m => m.OrderId == order.Id).ToList());
    }
}

/*
 * Downloads the menu catalogs from the REST service and copies them into local storage through
 * App.DataManager, keeping the downloaded lists in one MenuModel. GetMenu first fetches the
 * server's list of SyncCatalog entries and compares each one with the stored snapshot. When a
 * catalog's entry has changed, GetMenu downloads the catalog, clears its stored table and has
 * SaveMenu rewrite it; any table still empty afterwards is downloaded anyway. Catalogs go in a
 * fixed order, groups before dishes, and the view model's progress moves forward after each one.
 * The stored snapshot is replaced by the server's only after every catalog is handled, and an
 * exception during a run restarts it with a higher attempt count until the count reaches two.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Linq;
using ComanderoMovil.Models;
using ComanderoMovil.Services;
using Plugin.Connectivity;
using ComanderoMovil.Helpers;
using ComanderoMovil.ViewModels;
using Xamarin.Essentials;

namespace ComanderoMovil.Repositorys
{
    /// <summary>
    /// Holds one MenuModel across calls, so lists downloaded in one run stay in Menu for later runs
    /// on the same instance unless a later download replaces them.
    /// </summary>
    public class MenuRepository
    {
        /// <summary>
        /// Each list holds only what this instance has downloaded. A table that was never
        /// downloaded keeps its previous list, which at first is the empty one from the
        /// constructor.
        /// </summary>
        public MenuModel Menu { get; set; }
        /// <summary>
        /// Every list starts empty rather than null. This lets SaveMenu loop over a table that was
        /// never downloaded, and lets SaveMenu(6) test Menu.Groups.Count to decide whether to read
        /// groups from storage.
        /// </summary>
        public MenuRepository()
        {
            Menu = new MenuModel();
            Menu.GroupTypes = new List<GroupTypeModel>();
            Menu.Groups = new List<GroupModel>();
            Menu.Dishes = new List<DishModel>();
            Menu.Levels = new List<LevelModel>();
            Menu.DishModifiers = new List<DishModifierModel>();
            Menu.GroupSizes = new List<GroupSizeModel>();
            Menu.Sizes = new List<SizesModel>();
            Menu.DishScheduleDetails = new List<DishScheduleDetailModel>();
            Menu.OrderTypePrices = new List<OrderTypePriceModel>();
            Menu.EventPrices = new List<EventPriceModel>();
        }

        /// <summary>
        /// Returns the Menu object itself, so callers see later downloads into it, and any change
        /// they make to its lists affects this repository.
        /// </summary>
        public MenuModel GetCompleteMenu()
        {
            return Menu;
        }

        /// <summary>
        /// vez counts attempts. A call with vez 0 or 1 syncs, and a failure calls again with vez +
        /// 1, so a run that starts at 0 gets one retry and a call with vez 2 only shows the error
        /// alert. Example: with vez 0 a save of dishes throws, GetMenu(1) starts again from the
        /// first catalog, and if that throws too, GetMenu(2) shows the alert.
        /// </summary>
        public async Task GetMenu(ConfigViewModel viewModel, int vez)
        {
            // Set before the attempt check, so it is also set on a call that only shows the error
            // alert; the catch block of the calling attempt clears it once that call returns.
            viewModel.IsBusy = true;
            if (vez < 2)
            {
                try
                {
                    // Resets the progress held in viewModel.Conf, so a retry starts its progress
                    // from the first catalog again.
                    viewModel.Conf.ResetCatalog();
                    TextResource Texts = App.Texts;

                    List<SyncCatalog> resultSync = new List<SyncCatalog>();

                    Response response = new Response();

                    // The stored snapshot from the last complete run. Each catalog's server entry
                    // is compared with the entry here that has the same Catalog name.
                    List<SyncCatalog> sync = await App.DataManager.GetAllCatalogAsync();
                    
                    // This inner try covers only the sync-list request, so a connection failure
                    // here never reaches the retry catch below. resultSync stays empty and the
                    // whole catalog pass is skipped.
                    try
                    {
                        HttpHelper<List<SyncCatalog>> helperSync = new HttpHelper<List<SyncCatalog>>();
                        // The sync list comes from URL index 11. Each catalog below uses a URL
                        // index equal to the table number it passes to SaveMenu: 4 to 10 and 24 to
                        // 26.
                        String Url = await Texts.GetURL(11);
                        resultSync = await helperSync.GetRestServiceDataAsync(Url);
                    }
                    catch
                    {
                        // The failure alert is followed by ChangeMode here, because the ChangeMode
                        // call at the end of the pass is not reached when resultSync is empty.
                        AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Mensaje, "No se pudo conectar a servidor");
                        viewModel.ChangeMode();
                    }
                    // Busy is cleared as soon as the sync-list request finishes. From here on,
                    // progress is shown through NextCatalog rather than IsBusy.
                    viewModel.IsBusy = false;

                    // An empty server list, whether from a failed request or an empty reply, skips
                    // every download, the snapshot update and the success alert.
                    if (resultSync.Count > 0)
                    {
                        // FirstOrDefault gives null when a name is missing on either side. In that
                        // case the change check is skipped, and only the empty-table check below
                        // can trigger a download.
                        SyncCatalog SyncTipoGrupoLocal = sync.Where(x => x.Catalog == "TipoGrupo").FirstOrDefault();
                        SyncCatalog SyncTipoGrupoServidor = resultSync.Where(x => x.Catalog == "TipoGrupo").FirstOrDefault();

                        if (SyncTipoGrupoServidor != null && SyncTipoGrupoLocal != null)
                        {
                            // Group types, groups and dishes reload when either LastCatalog or
                            // Rows differs; the later catalogs compare only LastCatalog. Example:
                            // the same LastCatalog but server Rows 12 against local Rows 10
                            // reloads this table.
                            if (SyncTipoGrupoServidor.LastCatalog != SyncTipoGrupoLocal.LastCatalog || SyncTipoGrupoServidor.Rows != SyncTipoGrupoLocal.Rows)
                            {
                                HttpHelper<List<GroupTypeModel>> helperGroupType = new HttpHelper<List<GroupTypeModel>>();
                                String Url = await Texts.GetURL(4);
                                List<GroupTypeModel> result = await helperGroupType.GetRestServiceDataAsync(Url);
                                // Menu.GroupTypes must be replaced before SaveMenu(4) runs, since
                                // that call writes whatever list Menu holds.
                                Menu.GroupTypes = result;
                                // Stored rows are removed only after the download has returned, so
                                // a download that throws leaves the old table in place.
                                if ((await App.DataManager.GetAllGroupTypesAsync()).Count > 0)
                                {
                                    App.DataManager.DeleteGroupTypes();
                                }
                                await SaveMenu(4);
                            }
                        }
                        // Also runs right after a reload: if the server returned no group types,
                        // the table is still empty and they are requested a second time. It also
                        // fills the table on first use, when no snapshot entry exists yet.
                        if ((await App.DataManager.GetAllGroupTypesAsync()).Count <= 0)
                        {
                            HttpHelper<List<GroupTypeModel>> helperGroupType = new HttpHelper<List<GroupTypeModel>>();
                            String Url = await Texts.GetURL(4);
                            List<GroupTypeModel> result = await helperGroupType.GetRestServiceDataAsync(Url);
                            Menu.GroupTypes = result;
                            await SaveMenu(4);
                        }
                        // Step numbers 0 to 9 follow the ten catalogs in order.
                        viewModel.Conf.NextCatalog(0);
                        // Each step waits one second, so a full pass takes at least ten seconds on
                        // top of network and storage time.
                        await Task.Delay(1000);
                        SyncCatalog SyncGrupoLocal = sync.Where(x => x.Catalog == "Grupo").FirstOrDefault();
                        SyncCatalog SyncGrupoServidor = resultSync.Where(x => x.Catalog == "Grupo").FirstOrDefault();

                        if (SyncGrupoServidor != null && SyncGrupoLocal != null)
                        {
                            // Groups are handled before dishes because SaveMenu(6) labels each
                            // dish from Menu.Groups. If groups were not downloaded in this run,
                            // SaveMenu(6) labels the dishes from the stored groups instead.
                            if (SyncGrupoServidor.LastCatalog != SyncGrupoLocal.LastCatalog || SyncGrupoServidor.Rows != SyncGrupoLocal.Rows)
                            {
                                HttpHelper<List<GroupModel>> helperGroup = new HttpHelper<List<GroupModel>>();
                                String Url = await Texts.GetURL(5);
                                // Assigned straight to Menu.Groups, which SaveMenu(6) later reads
                                // to label dishes.
                                Menu.Groups = await helperGroup.GetRestServiceDataAsync(Url);
                                if ((await App.DataManager.GetAllExistingGroupsAsync()).Count > 0)
                                {
                                    App.DataManager.DeleteGroups();
                                }
                                await SaveMenu(5);
                            }
                        }
                        if ((await App.DataManager.GetAllExistingGroupsAsync()).Count <= 0)
                        {
                            HttpHelper<List<GroupModel>> helperGroup = new HttpHelper<List<GroupModel>>();
                            String Url = await Texts.GetURL(5);
                            Menu.Groups = await helperGroup.GetRestServiceDataAsync(Url);
                            // Runs before the dish step, so dishes downloaded in this pass are
                            // labeled from these groups.
                            await SaveMenu(5);
                        }
                        viewModel.Conf.NextCatalog(1);
                        await Task.Delay(1000);
                        SyncCatalog SyncPlatilloLocal = sync.Where(x => x.Catalog == "Platillo").FirstOrDefault();
                        SyncCatalog SyncPlatilloServidor = resultSync.Where(x => x.Catalog == "Platillo").FirstOrDefault();

                        if (SyncPlatilloServidor != null && SyncPlatilloLocal != null)
                        {
                            if (SyncPlatilloServidor.LastCatalog != SyncPlatilloLocal.LastCatalog || SyncPlatilloServidor.Rows != SyncPlatilloLocal.Rows)
                            {
                                HttpHelper<List<DishModel>> helperDish = new HttpHelper<List<DishModel>>();
                                String Url = await Texts.GetURL(6);
                                Menu.Dishes = await helperDish.GetRestServiceDataAsync(Url);
                                if ((await App.DataManager.GetAllDishesAsync()).Count > 0)
                                {
                                    App.DataManager.DeleteDishes();
                                }
                                // Dish group names are fixed at save time, so stored dishes keep
                                // the names from the groups available at that moment, even if
                                // groups change later.
                                await SaveMenu(6);
                            }
                        }
                        if ((await App.DataManager.GetAllDishesAsync()).Count <= 0)
                        {
                            HttpHelper<List<DishModel>> helperDish = new HttpHelper<List<DishModel>>();
                            String Url = await Texts.GetURL(6);
                            Menu.Dishes = await helperDish.GetRestServiceDataAsync(Url);
                            await SaveMenu(6);
                        }
                        viewModel.Conf.NextCatalog(2);
                        await Task.Delay(1000);

                        SyncCatalog SyncModificadorRequeridoLocal = sync.Where(x => x.Catalog == "ModificadorRequerido").FirstOrDefault();
                        SyncCatalog SyncModificadorRequeridoServidor = resultSync.Where(x => x.Catalog == "ModificadorRequerido").FirstOrDefault();

                        // Only LastCatalog values are compared here, and both entries must be
                        // present; a change in row count alone does not reload levels.
                        if (SyncModificadorRequeridoServidor != null && SyncModificadorRequeridoLocal != null && SyncModificadorRequeridoServidor.LastCatalog != SyncModificadorRequeridoLocal.LastCatalog)
                        {
                            HttpHelper<List<LevelModel>> helperLevel = new HttpHelper<List<LevelModel>>();
                            String Url = await Texts.GetURL(7);
                            Menu.Levels = await helperLevel.GetRestServiceDataAsync(Url);
                            if ((await App.DataManager.GetAllLevelsAsync()).Count > 0)
                            {
                                App.DataManager.DeleteLevels();
                            }
                            await SaveMenu(7);
                        }
                        if ((await App.DataManager.GetAllLevelsAsync()).Count <= 0)
                        {
                            HttpHelper<List<LevelModel>> helperLevel = new HttpHelper<List<LevelModel>>();
                            String Url = await Texts.GetURL(7);
                            Menu.Levels = await helperLevel.GetRestServiceDataAsync(Url);
                            await SaveMenu(7);
                        }
                        viewModel.Conf.NextCatalog(3);
                        await Task.Delay(1000);

                        SyncCatalog SyncModificadorPlatilloLocal = sync.Where(x => x.Catalog == "ModificadorPlatillo").FirstOrDefault();
                        SyncCatalog SyncModificadorPlatilloServidor = resultSync.Where(x => x.Catalog == "ModificadorPlatillo").FirstOrDefault();

                        // Same rule as levels: dish modifiers reload only when both entries are
                        // present and their LastCatalog differs.
                        if (SyncModificadorPlatilloServidor != null && SyncModificadorPlatilloLocal != null && SyncModificadorPlatilloServidor.LastCatalog != SyncModificadorPlatilloLocal.LastCatalog)
                        {
                            HttpHelper<List<DishModifierModel>> helperDishModifier = new HttpHelper<List<DishModifierModel>>();
                            String Url = await Texts.GetURL(8);
                            Menu.DishModifiers = await helperDishModifier.GetRestServiceDataAsync(Url);
                            if ((await App.DataManager.GetAllDishModifiersAsync()).Count > 0)
                            {
                                App.DataManager.DeleteDishModifiers();
                            }
                            await SaveMenu(8);
                        }
                        if ((await App.DataManager.GetAllDishModifiersAsync()).Count <= 0)
                        {
                            HttpHelper<List<DishModifierModel>> helperDishModifier = new HttpHelper<List<DishModifierModel>>();
                            String Url = await Texts.GetURL(8);
                            Menu.DishModifiers = await helperDishModifier.GetRestServiceDataAsync(Url);
                            await SaveMenu(8);
                        }
                        viewModel.Conf.NextCatalog(4);
                        await Task.Delay(1000);

                        SyncCatalog SyncTamanoGrupoTamanoLocal = sync.Where(x => x.Catalog == "GrupoTamano").FirstOrDefault();
                        SyncCatalog SyncTamanoGrupoTamanoServidor = resultSync.Where(x => x.Catalog == "GrupoTamano").FirstOrDefault();

                        // Group sizes, and sizes after them, follow the same LastCatalog-only
                        // rule, each under its own sync name.
                        if (SyncTamanoGrupoTamanoServidor != null && SyncTamanoGrupoTamanoLocal != null && SyncTamanoGrupoTamanoServidor.LastCatalog != SyncTamanoGrupoTamanoLocal.LastCatalog)
                        {
                            HttpHelper<List<GroupSizeModel>> helperGroupSize = new HttpHelper<List<GroupSizeModel>>();
                            String Url = await Texts.GetURL(9);
                            Menu.GroupSizes = await helperGroupSize.GetRestServiceDataAsync(Url);
                            if ((await App.DataManager.GetAllGroupSizesAsync()).Count > 0)
                            {
                                App.DataManager.DeleteGroupSizes();
                            }
                            await SaveMenu(9);
                        }
                        if ((await App.DataManager.GetAllGroupSizesAsync()).Count <= 0)
                        {
                            HttpHelper<List<GroupSizeModel>> helperGroupSize = new HttpHelper<List<GroupSizeModel>>();
                            String Url = await Texts.GetURL(9);
                            Menu.GroupSizes = await helperGroupSize.GetRestServiceDataAsync(Url);
                            await SaveMenu(9);
                        }
                        viewModel.Conf.NextCatalog(5);
                        await Task.Delay(1000);

                        SyncCatalog SyncTamanoTamanoLocal = sync.Where(x => x.Catalog == "Tamanos").FirstOrDefault();
                        SyncCatalog SyncTamanoTamanoServidor = resultSync.Where(x => x.Catalog == "Tamanos").FirstOrDefault();

                        // Sizes use the "Tamanos" entry and URL index 10; a change in Rows alone
                        // does not reload them.
                        if (SyncTamanoTamanoServidor != null && SyncTamanoTamanoLocal != null && SyncTamanoTamanoServidor.LastCatalog != SyncTamanoTamanoLocal.LastCatalog)
                        {
                            HttpHelper<List<SizesModel>> helperSize = new HttpHelper<List<SizesModel>>();
                            String Url = await Texts.GetURL(10);
                            Menu.Sizes = await helperSize.GetRestServiceDataAsync(Url);
                            if ((await App.DataManager.GetAllSizesAsync()).Count > 0)
                            {
                                App.DataManager.DeleteSizes();
                            }
                            await SaveMenu(10);
                        }
                        if ((await App.DataManager.GetAllSizesAsync()).Count <= 0)
                        {
                            HttpHelper<List<SizesModel>> helperSize = new HttpHelper<List<SizesModel>>();
                            String Url = await Texts.GetURL(10);
                            Menu.Sizes = await helperSize.GetRestServiceDataAsync(Url);
                            await SaveMenu(10);
                        }
                        viewModel.Conf.NextCatalog(6);
                        await Task.Delay(1000);

                        SyncCatalog SyncDetalleHorarioProductoLocal = sync.Where(x => x.Catalog == "DetalleHorarioDePlatillo").FirstOrDefault();
                        SyncCatalog SyncDetalleHorarioProductoServidor = resultSync.Where(x => x.Catalog == "DetalleHorarioDePlatillo").FirstOrDefault();

                        // Schedule details and order-type prices use nested checks, but the rule
                        // is the same: both entries present and a different LastCatalog.
                        if (SyncDetalleHorarioProductoServidor != null && SyncDetalleHorarioProductoLocal != null)
                        {
                            if (SyncDetalleHorarioProductoServidor.LastCatalog != SyncDetalleHorarioProductoLocal.LastCatalog)
                            {
                                HttpHelper<List<DishScheduleDetailModel>> helperDishScheduleDetail = new HttpHelper<List<DishScheduleDetailModel>>();
                                string Url = await Texts.GetURL(24);
                                List<DishScheduleDetailModel> result = await helperDishScheduleDetail.GetRestServiceDataAsync(Url);

                                Menu.DishScheduleDetails = result;
                                if ((await App.DataManager.GetAllDishScheduleDetailsAsync()).Count > 0)
                                {
                                    App.DataManager.DeleteDishScheduleDetails();
                                }
                                await SaveMenu(24);
                            }
                        }
                        if ((await App.DataManager.GetAllDishScheduleDetailsAsync()).Count <= 0)
                        {
                            HttpHelper<List<DishScheduleDetailModel>> helperDishScheduleDetail = new HttpHelper<List<DishScheduleDetailModel>>();
                            string Url = await Texts.GetURL(24);
                            List<DishScheduleDetailModel> result = await helperDishScheduleDetail.GetRestServiceDataAsync(Url);

                            Menu.DishScheduleDetails = result;
                            await SaveMenu(24);
                        }
                        viewModel.Conf.NextCatalog(7);
                        await Task.Delay(1000);

                        SyncCatalog SyncPrecioTipoOrdenLocal = sync.Where(x => x.Catalog == "PrecioTipoOrden").FirstOrDefault();
                        SyncCatalog SyncPrecioTipoOrdenServidor = resultSync.Where(x => x.Catalog == "PrecioTipoOrden").FirstOrDefault();

                        if (SyncPrecioTipoOrdenServidor != null && SyncPrecioTipoOrdenLocal != null)
                        {
                            if (SyncPrecioTipoOrdenServidor.LastCatalog != SyncPrecioTipoOrdenLocal.LastCatalog)
                            {
                                HttpHelper<List<OrderTypePriceModel>> helperOrderTypePrice = new HttpHelper<List<OrderTypePriceModel>>();
                                string Url = await Texts.GetURL(25);
                                List<OrderTypePriceModel> result = await helperOrderTypePrice.GetRestServiceDataAsync(Url);

                                Menu.OrderTypePrices = result;
                                if ((await App.DataManager.GetAllOrderTypePricesAsync()).Count > 0)
                                {
                                    App.DataManager.DeleteOrderTypePrices();
                                }
                                await SaveMenu(25);
                            }
                        }
                        if ((await App.DataManager.GetAllOrderTypePricesAsync()).Count <= 0)
                        {
                            HttpHelper<List<OrderTypePriceModel>> helperOrderTypePrice = new HttpHelper<List<OrderTypePriceModel>>();
                            string Url = await Texts.GetURL(25);
                            List<OrderTypePriceModel> result = await helperOrderTypePrice.GetRestServiceDataAsync(Url);

                            Menu.OrderTypePrices = result;
                            await SaveMenu(25);
                        }
                        viewModel.Conf.NextCatalog(8);
                        await Task.Delay(1000);

                        SyncCatalog SyncEventoLocal = sync.Where(x => x.Catalog == "Evento").FirstOrDefault();
                        SyncCatalog SyncEventoServidor = resultSync.Where(x => x.Catalog == "Evento").FirstOrDefault();
                        SyncCatalog SyncListaPreciosLocal = sync.Where(x => x.Catalog == "ListaPrecios").FirstOrDefault();
                        SyncCatalog SyncListaPreciosServidor = resultSync.Where(x => x.Catalog == "ListaPrecios").FirstOrDefault();
                        SyncCatalog SyncListaPreciosDetalleLocal = sync.Where(x => x.Catalog == "ListaPreciosDetalle").FirstOrDefault();
                        SyncCatalog SyncListaPreciosDetalleServidor = resultSync.Where(x => x.Catalog == "ListaPreciosDetalle").FirstOrDefault();

                        // Event prices depend on three sync entries: event, price list and price
                        // list detail. A change in any one of them, or an entry on one side only,
                        // reloads the whole event price table from a single endpoint.
                        if (SyncEventoServidor != null || SyncListaPreciosServidor != null || SyncListaPreciosDetalleServidor != null)
                        {
                            // The three pairs are compared only when at least one server entry and
                            // at least one local entry exist; with no local entry at all, only the
                            // empty-table check below can load event prices. Example: server
                            // Evento is present and local Evento is missing, but local
                            // ListaPrecios exists, so the Evento pair compares a value with null
                            // and the table reloads.
                            if (SyncEventoLocal != null || SyncListaPreciosLocal != null || SyncListaPreciosDetalleLocal != null)
                            {
                                if (SyncEventoServidor?.LastCatalog != SyncEventoLocal?.LastCatalog || 
                                    SyncListaPreciosServidor?.LastCatalog != SyncListaPreciosLocal?.LastCatalog || 
                                    SyncListaPreciosDetalleServidor?.LastCatalog != SyncListaPreciosDetalleLocal?.LastCatalog)
                                {
                                    HttpHelper<List<EventPriceModel>> helperEventPrice = new HttpHelper<List<EventPriceModel>>();
                                    string Url = await Texts.GetURL(26);
                                    List<EventPriceModel> result = await helperEventPrice.GetRestServiceDataAsync(Url);

                                    Menu.EventPrices = result;
                                    if ((await App.DataManager.GetAllEventPricesAsync()).Count > 0)
                                    {
                                        App.DataManager.DeleteEventPrices();
                                    }
                                    await SaveMenu(26);
                                }
                            }
                        }
                        // Fills the table on first use, or again when the reload above left it
                        // empty.
                        if ((await App.DataManager.GetAllEventPricesAsync()).Count <= 0)
                        {
                            HttpHelper<List<EventPriceModel>> helperEventPrice = new HttpHelper<List<EventPriceModel>>();
                            string Url = await Texts.GetURL(26);
                            List<EventPriceModel> result = await helperEventPrice.GetRestServiceDataAsync(Url);

                            Menu.EventPrices = result;
                            await SaveMenu(26);
                        }
                        viewModel.Conf.NextCatalog(9);
                        await Task.Delay(1000);

                        // Reached only when every catalog step has finished without throwing.
                        viewModel.ChangeMode();
                        // The old snapshot is deleted only now, so a failure earlier in the pass
                        // leaves it in place and the next run detects the same changes again.
                        App.DataManager.DeleteCatalog();
                        // The server's list becomes the new snapshot, which the next GetMenu
                        // compares against.
                        await SaveCatalog(resultSync);
                        // Must come after SaveCatalog, which still writes through App.DataManager.
                        // After this line, code that calls App.DataManager needs a new instance
                        // assigned.
                        App.DataManager = null;
                        AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Éxito, "Se actualizaron los catálogos.");
                    }
                }
                catch(Exception e)
                {
                    // The retry reruns every step from the start, including the sync-list request
                    // and ResetCatalog. Tables already reloaded by the failed attempt are compared
                    // against the unchanged old snapshot, so they are downloaded once more.
                    await GetMenu(viewModel, ++vez);
                    // Runs after the retry has returned, whatever its outcome.
                    viewModel.IsBusy = false;
                }
            }
            else
            {
                // Reached when vez is 2 or more, which after a start at 0 means two failed
                // attempts.
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Error, "Error en sincronizacion.");
            }
        }

        /// <summary>
        /// Clears the stored tables through the data manager; the lists in Menu are left as they
        /// are.
        /// </summary>
        public void DelMenu()
        {
            App.DataManager.DeleteAll();
        }

        /// <summary>
        /// Saves the entries one at a time in list order, and an empty list saves nothing. GetMenu
        /// deletes the stored catalog first, so this call writes a fresh snapshot.
        /// </summary>
        public async Task SaveCatalog(List<SyncCatalog> catalog)
        {
            foreach (SyncCatalog temp in catalog)
            {
                await App.DataManager.SaveCatalogAsync(temp);
            }
        }

        /// <summary>
        /// tabla selects which Menu list to write, using the same numbers as the URL indices in
        /// GetMenu, and a number with no case writes nothing. This method does not clear the stored
        /// table; GetMenu does that beforehand when rows exist.
        /// </summary>
        public async Task SaveMenu(int tabla)
        {
            switch (tabla)
            {
                case 5:
                    // Groups are stored one at a time, and each save is awaited before the next
                    // starts.
                    foreach (GroupModel temp in Menu.Groups)
                    {
                        // Every stored group therefore has IsExpanded false, whatever value the
                        // download carried.
                        temp.IsExpanded = false;
                        await App.DataManager.SaveGroupAsync(temp);
                    }
                    break;
                case 6:
                    // Groups not downloaded in this run are read from local storage.
                    List<GroupModel> groups = Menu.Groups.Count > 0 ? Menu.Groups : await App.DataManager.GetAllExistingGroupsAsync();
                    // Example: a dish with GroupId 3 and a group with Id 3 named "A" is stored
                    // with GroupName "A". A dish with GroupId 9, where no group has Id 9, is
                    // stored as "Otro".
                    foreach (DishModel dish in Menu.Dishes)
                    {
                        // Linear search over the groups for each dish. The first match wins if
                        // ids repeat.
                        GroupModel group = groups.Where(x => x.Id == dish.GroupId).FirstOrDefault();
                        if (group != null)
                        {
                            dish.GroupName = group.Name;
                        }
                        else
                        {
                            // Dishes whose group is not among the groups are stored under this
                            // fixed name instead of a null one.
                            dish.GroupName = "Otro";
                        }
                        // GroupName is set on the downloaded object itself before it is saved, so
                        // Menu.Dishes carries the names afterwards too.
                        await App.DataManager.SaveDishAsync(dish);
                    }
                    break;
                case 8:
                    // The remaining cases write their lists unchanged, in download order.
                    foreach (DishModifierModel temp in Menu.DishModifiers)
                    {
                        await App.DataManager.SaveDishModifierAsync(temp);
                    }
                    break;
                case 9:
                    foreach (GroupSizeModel temp in Menu.GroupSizes)
                    {
                        await App.DataManager.SaveGroupSizeAsync(temp);
                    }
                    break;
                // The order of the cases has no effect; only the value of tabla selects the
                // branch.
                case 4:
                    foreach (GroupTypeModel temp in Menu.GroupTypes)
                    {
                        await App.DataManager.SaveGroupTypeAsync(temp);
                    }
                    break;
                case 7:
                    foreach (LevelModel temp in Menu.Levels)
                    {
                        await App.DataManager.SaveLevelAsync(temp);
                    }
                    break;
                case 10:
                    foreach (SizesModel temp in Menu.Sizes)
                    {
                        await App.DataManager.SaveSizeAsync(temp);
                    }
                    break;
                case 24:
                    foreach (DishScheduleDetailModel temp in Menu.DishScheduleDetails)
                    {
                        await App.DataManager.SaveDishScheduleDetailAsync(temp);
                    }
                    break;
                case 25:
                    foreach (OrderTypePriceModel temp in Menu.OrderTypePrices)
                    {
                        await App.DataManager.SaveOrderTypePriceAsync(temp);
                    }
                    break;
                case 26:
                    foreach (EventPriceModel temp in Menu.EventPrices)
                    {
                        await App.DataManager.SaveEventPriceAsync(temp);
                    }
                    break;
            }
        }
    }
}

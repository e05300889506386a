/*
 * The constructor blocks until the group types, groups, dishes and tile settings are loaded, then
 * draws the first menu level. Three modes (MenuMode, DishMode, GeneralMode) decide which of the
 * view's three grids is in use, and DrawTiles fills each one. A dish tap goes through
 * SelectedDishID and the optional code, price or weight popups to OpenDish. It then steps through
 * the modifier levels with NextLevel and PreviousLevel until AddDish appends the line and
 * CloseDish returns to the menu. The shared fields dish, selected, levelIndex, sizeIndex and
 * customPrice hold that one dish in progress. The cart popup calls back into Crea, SaveComment,
 * Clone and ModificadorGeneral.
 */
using ComanderoMovil.Controls;
using ComanderoMovil.Helpers;
using ComanderoMovil.Models;
using ComanderoMovil.PopUp;
using ComanderoMovil.Repositorys;
using ComanderoMovil.Views;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Buttons;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ComanderoMovil.ViewModels
{
    /// <summary>
    /// Screen model of the menu page: it draws the group types, groups and dishes of the local
    /// catalogs as tiles, asks what a dish needs (manager's code, price, weight, size, quantity,
    /// time, modifiers by level), adds it to Order.Dishes and keeps the cart popup's data.
    /// </summary>
    public class CmmMenuViewModel : BaseViewModel
    {
        INavigation Navigation;
        /// <summary>
        /// The three grids come from the view, and DrawTiles rebuilds their children on every draw.
        /// </summary>
        Grid MenuGrid;
        Grid DishModifierGrid;
        Grid GeneralModifierGrid;
        /// <summary>
        /// The page whose size and time controls OpenDish initializes, and whose level buttons
        /// DrawLevel relabels.
        /// </summary>
        public CmmMenuView cmmMenuView;

        /// <summary>
        /// Loaded once in the constructor. Search and menu tiles read these copies, so catalog
        /// changes made later do not show on this page.
        /// </summary>
        List<GroupTypeModel> groupTypes;
        List<GroupModel> groups;
        List<DishModel> dishes;
        // 0 group types, 1 groups of groupTypeId, 2 dishes of groupId.
        int menuLevel;
        int groupTypeId;
        int groupId;

        /// <summary>
        /// The dish being added. It is null between dishes; the cancel commands and CloseDish clear
        /// it, and QuantityChange does nothing while it is null.
        /// </summary>
        DishModel dish;
        /// <summary>
        /// Set only by AceptAskPrice and reset to null for each new dish. When set, it replaces
        /// every size price.
        /// </summary>
        decimal? customPrice;
        /// <summary>
        /// Position of the chosen size in ListOrderSize, from 0 to 4, which selects Price1 to
        /// Price5.
        /// </summary>
        int sizeIndex;
        int sizeId;
        string sizeName = string.Empty;
        int time = 1;
        /// <summary>
        /// Read once in the constructor through Setting, so each is greater than zero.
        /// </summary>
        int tileHeight;
        int tilesPerRow;
        int tileFontSize;
        /// <summary>
        /// The open dish's modifiers grouped by level; each group's Key shows as that level's title
        /// tile.
        /// </summary>
        List<GroupingHelper<string, DishModifierModel>> levels = new List<GroupingHelper<string, DishModifierModel>>();
        /// <summary>
        /// Parallel to levels: selected[i] holds the modifiers chosen at levels[i]. OpenDish
        /// rebuilds both together so their indexes match.
        /// </summary>
        List<List<DishModifierModel>> selected = new List<List<DishModifierModel>>();
        int levelIndex;
        /// <summary>
        /// Line set by Crea whose Comments SaveComment writes.
        /// </summary>
        DishOrderModel commentDish;
        /// <summary>
        /// Line set by ModificadorGeneral that AddGeneralModifier extends.
        /// </summary>
        DishOrderModel generalDish;
        /// <summary>
        /// Kept so each popup's accept and cancel commands can close the one that was opened.
        /// </summary>
        PopUpAskCode askCode;
        PopUpAskPrice askPrice;
        PopUpAskWeight askWeight;
        PopChargueView cart;

        OrderModel order;
        double total;
        string badgeCarText;
        string notes;
        bool commentary;
        bool popUp = true;
        int tableNumber;
        bool table;
        bool visibleTime;
        string passwordManager;
        string customPriceText;
        string customWeight;
        decimal price1;
        string searchText;
        /// <summary>
        /// Reset to 1 for each dish. A weighed dish replaces it with its weight.
        /// </summary>
        double quantity = 1;
        string dishName;
        decimal dishTotal;
        bool menuMode = true;
        bool dishMode;
        bool generalMode;
        ObservableCollection<SfSegmentItem> sizeCollection = new ObservableCollection<SfSegmentItem>();

        /// <summary>
        /// Set when the cart opens; while it is true, ShowCart does nothing. Nothing in this class
        /// sets it back to false.
        /// </summary>
        public bool PopUpActivoCmm;
        public bool PopUpActivoAsk;
        public bool PopUpActivoAskPrice;
        /// <summary>
        /// True when the dish's group offers no sizes or just one. It is copied to the line.
        /// </summary>
        public bool IsOnlyOneSize;
        /// <summary>
        /// At most five sizes of the open dish's group, in their group order. Entry i is priced by
        /// Price(i+1).
        /// </summary>
        public List<SizesModel> ListOrderSize = new List<SizesModel>();
        public ObservableCollection<DishSearchModel> SearchResults { get; } = new ObservableCollection<DishSearchModel>();
        /// <summary>
        /// Choices for a line's time; the chosen value reaches TimeCollectionChange.
        /// </summary>
        public List<string> Times { get; } = new List<string> { "1", "2", "3", "4", "5" };

        public OrderModel Order { get => order; set { order = value; NotifyPropertyChanged(nameof(Order)); } }
        public double Total { get => total; set { total = value; NotifyPropertyChanged(nameof(Total)); } }
        public string BadgeCarText { get => badgeCarText; set { badgeCarText = value; NotifyPropertyChanged(nameof(BadgeCarText)); } }
        public string Notes { get => notes; set { notes = value; NotifyPropertyChanged(nameof(Notes)); } }
        public bool Commentary { get => commentary; set { commentary = value; NotifyPropertyChanged(nameof(Commentary)); } }
        public bool PopUp { get => popUp; set { popUp = value; NotifyPropertyChanged(nameof(PopUp)); } }
        public int TableNumber { get => tableNumber; set { tableNumber = value; NotifyPropertyChanged(nameof(TableNumber)); } }
        public bool Table { get => table; set { table = value; NotifyPropertyChanged(nameof(Table)); } }
        public bool VisibleTime { get => visibleTime; set { visibleTime = value; NotifyPropertyChanged(nameof(VisibleTime)); } }
        public string PasswordManager { get => passwordManager; set { passwordManager = value; NotifyPropertyChanged(nameof(PasswordManager)); } }
        /// <summary>
        /// Text of the price popup, kept apart from the decimal customPrice; only AceptAskPrice
        /// turns one into the other.
        /// </summary>
        public string CustomPrice { get => customPriceText; set { customPriceText = value; NotifyPropertyChanged(nameof(CustomPrice)); } }
        public string CustomWeight { get => customWeight; set { customWeight = value; NotifyPropertyChanged(nameof(CustomWeight)); } }
        public decimal Price1 { get => price1; set { price1 = value; NotifyPropertyChanged(nameof(Price1)); } }
        public double Quantity { get => quantity; set { quantity = value; NotifyPropertyChanged(nameof(Quantity)); } }
        public string DishName { get => dishName; set { dishName = value; NotifyPropertyChanged(nameof(DishName)); } }
        public decimal DishTotal { get => dishTotal; set { dishTotal = value; NotifyPropertyChanged(nameof(DishTotal)); } }
        public bool MenuMode { get => menuMode; set { menuMode = value; NotifyPropertyChanged(nameof(MenuMode)); } }
        public bool DishMode { get => dishMode; set { dishMode = value; NotifyPropertyChanged(nameof(DishMode)); } }
        public bool GeneralMode { get => generalMode; set { generalMode = value; NotifyPropertyChanged(nameof(GeneralMode)); } }
        public ObservableCollection<SfSegmentItem> SizeCollection { get => sizeCollection; set { sizeCollection = value; NotifyPropertyChanged(nameof(SizeCollection)); } }

        /// <summary>
        /// Typing in the search entry lists the dishes whose name holds the text.
        /// </summary>
        public string SearchText
        {
            get => searchText;
            set
            {
                searchText = value;
                NotifyPropertyChanged(nameof(SearchText));
                SearchResults.Clear();
                // Whitespace-only text leaves the results empty.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // The match ignores case and surrounding spaces, and the results are sorted by
                    // name. For example, " taco" finds "Tacos al pastor".
                    foreach (var d in dishes.Where(x => x.Name.ToLower().Contains(value.Trim().ToLower())).OrderBy(x => x.Name))
                    {
                        SearchResults.Add(new DishSearchModel { ID_Dish = d.Id, Name_Dish = d.Name });
                    }
                }
            }
        }

        /// <summary>
        /// Each read makes a new Command; each tile keeps the one it got when drawn.
        /// </summary>
        public ICommand MenuTileCommand => new Command<int>(MenuTile);
        public ICommand ModifierCommand => new Command<DishModifierModel>(ToggleModifier);
        /// <summary>
        /// The Cancel tile passes null, which AddGeneralModifier treats as no modifier chosen.
        /// </summary>
        public ICommand GeneralModifierCommand => new Command<string>(AddGeneralModifier);
        public Command ShowCartCommand { get; set; }
        public Command SaveCommentCommand { get; set; }
        public Command PreviousLevelCommand { get; set; }
        public Command NextLevelCommand { get; set; }
        public Command NoSelectionCommand { get; set; }
        public Command AceptAskCodeCommand { get; set; }
        public Command CancelAskCodeCommand { get; set; }
        public Command AceptAskPriceCommand { get; set; }
        public Command CancelAskPriceCommand { get; set; }
        public Command AceptAskWeightCommand { get; set; }
        public Command CancelAskWeightCommand { get; set; }

        public CmmMenuViewModel(INavigation navigation, OrderModel order, Grid menu, Grid dishModifier, Grid generalModifier, CmmMenuView view)
        {
            Navigation = navigation;
            Order = order;
            MenuGrid = menu;
            DishModifierGrid = dishModifier;
            GeneralModifierGrid = generalModifier;
            cmmMenuView = view;
            // Starts from the order's stored total and line count, so an order that already has
            // lines shows them.
            Total = (double)order.Total;
            BadgeCarText = order.Dishes.Count.ToString();

            ShowCartCommand = new Command(ShowCart);
            SaveCommentCommand = new Command(SaveComment);
            PreviousLevelCommand = new Command(PreviousLevel);
            NextLevelCommand = new Command(NextLevel);
            NoSelectionCommand = new Command(NoSelection);
            AceptAskCodeCommand = new Command(AceptAskCode);
            // Cancelling before OpenDish only closes the popup and drops the dish; the menu stays
            // as it was.
            CancelAskCodeCommand = new Command(() => { askCode.closePopUp(); dish = null; });
            AceptAskPriceCommand = new Command(AceptAskPrice);
            CancelAskPriceCommand = new Command(() => { askPrice.closePopUp(); dish = null; });
            AceptAskWeightCommand = new Command(AceptAskWeight);
            CancelAskWeightCommand = new Command(() => { askWeight.closePopUp(); dish = null; });

            var catalogs = new GroupsRepository();
            groupTypes = catalogs.GetAllGroupType().ToList();
            groups = catalogs.GetAllGroups().ToList();
            // Wait blocks the constructor until the dishes arrive. Running the query inside
            // Task.Run keeps its awaits off the blocked UI context, so Wait can return.
            Task.Run(async () => dishes = await App.DataManager.GetAllDishesAsync()).Wait();
            // Time shows only when the "Time" setting exists with the exact text "True"; a missing
            // key reads as null, so false.
            Task.Run(async () => VisibleTime = (await App.DataManager.GetAllKeyConfigbyKeyAsync("Time"))?.Value == "True").Wait();
            // Must run before DrawMenu, since DrawTiles divides by tilesPerRow. Without settings
            // the fallbacks are 80 high and 3 per row.
            tileHeight = Setting("BtnAlto", 80);
            tilesPerRow = Setting("BtnAncho", 3);
            tileFontSize = Setting("BtnTamanoFuente", App.TAMANO_LETRA_BOTON_MENU);
            DrawMenu();
        }

        /// <summary>
        /// Redraws the tiles of the part that shows for the new page size.
        /// </summary>
        public void UpdateLayout(double width, double height)
        {
            // In general-modifier mode DishMode is false, so it is the menu grid that gets
            // redrawn.
            if (DishMode)
                DrawLevel();
            else
                DrawMenu();
        }

        void DrawMenu()
        {
            // Each tile is text, colour, command and parameter. A null colour gets the default
            // purple in DrawTiles.
            var tiles = new List<(string, string, ICommand, object)>();
            // Below the top level, the grey "Regresar" tile comes first and carries 0, which
            // MenuTile reads as one level back.
            if (menuLevel > 0)
                tiles.Add(("Regresar", "#9DA4B0", MenuTileCommand, 0));
            // Level 0 lists every group type, level 1 the groups of the chosen type, and level 2
            // the chosen group's dishes, sorted by Order and drawn in their own Color.
            if (menuLevel == 0)
                tiles.AddRange(groupTypes.Select(t => (t.Name, (string)null, MenuTileCommand, (object)t.Id)));
            else if (menuLevel == 1)
                tiles.AddRange(groups.Where(g => g.GroupTypeId == groupTypeId).Select(g => (g.Name, (string)null, MenuTileCommand, (object)g.Id)));
            else
                tiles.AddRange(dishes.Where(d => d.GroupId == groupId).OrderBy(d => d.Order).Select(d => (d.Name, d.Color, MenuTileCommand, (object)d.Id)));
            DrawTiles(MenuGrid, tiles);
        }

        /// <summary>
        /// A menu tile carries a group type, group or dish id by the level shown; 0 goes back one
        /// level.
        /// </summary>
        void MenuTile(int id)
        {
            // Any item whose Id is 0 would act as the back tile. groupTypeId and groupId are kept,
            // so going back from level 2 shows the same type's groups.
            if (id == 0)
                menuLevel--;
            else if (menuLevel == 0)
            {
                groupTypeId = id;
                menuLevel = 1;
            }
            else if (menuLevel == 1)
            {
                groupId = id;
                menuLevel = 2;
            }
            else
            {
                // The menu level stays at 2, so CloseDish later redraws the same group's dishes.
                SelectedDishID(id);
                return;
            }
            DrawMenu();
        }

        /// <summary>
        /// Lays the tiles out row by row with the dish-button settings read when the page opened:
        /// BtnAncho tiles a row, BtnAlto high, BtnTamanoFuente as their font size.
        /// </summary>
        void DrawTiles(Grid grid, List<(string Text, string Color, ICommand Command, object Parameter)> tiles)
        {
            grid.Children.Clear();
            grid.RowDefinitions.Clear();
            grid.ColumnDefinitions.Clear();
            for (int c = 0; c < tilesPerRow; c++)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Rows are the tile count divided by tiles per row, rounded up. For example, 7 tiles
            // at 3 per row gives (7 + 2) / 3 = 3 rows.
            for (int r = 0; r < (tiles.Count + tilesPerRow - 1) / tilesPerRow; r++)
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(tileHeight) });
            for (int i = 0; i < tiles.Count; i++)
            {
                var tile = new TapAnimationGrid
                {
                    Tapped = false,
                    Margin = new Thickness(1),
                    Command = tiles[i].Command,
                    CommandParameter = tiles[i].Parameter,
                    BackgroundColor = Color.FromHex(string.IsNullOrEmpty(tiles[i].Color) ? "#6E3CBC" : tiles[i].Color)
                };
                tile.Children.Add(new Label { Text = tiles[i].Text, FontSize = tileFontSize, TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center });
                // Tile i goes in column i % tilesPerRow and row i / tilesPerRow. With 3 per row,
                // tile 4 lands in column 1, row 1.
                grid.Children.Add(tile, i % tilesPerRow, i / tilesPerRow);
            }
        }

        int Setting(string key, int fallback)
        {
            ConfigModel config = null;
            // Blocks the caller until the setting is read, through Task.Run for the same reason as
            // the constructor.
            Task.Run(async () => config = await App.DataManager.GetAllKeyConfigbyKeyAsync(key)).Wait();
            // A missing key, a non-number, zero or a negative value gives the fallback. For
            // example, "0" yields the fallback, which keeps the grid from having zero columns.
            return config != null && int.TryParse(config.Value, out int value) && value > 0 ? value : fallback;
        }

        /// <summary>
        /// Starts a dish: a dish with AskCode first asks the manager's code, then AskPrice asks its
        /// price and AskWeight its weight, before its sizes and modifiers show.
        /// </summary>
        public async void SelectedDishID(int id)
        {
            // As an async void method, it catches every failure here; Log alerts and stores it.
            try
            {
                // An unknown id leaves dish null and shows nothing.
                dish = (await App.DataManager.GetAllDishByID(id)).FirstOrDefault();
                if (dish == null)
                    return;
                // Resets the price and quantity left by the previous dish before any popup can set
                // them.
                customPrice = null;
                Quantity = 1;
                // Returns here; the flow goes on in AceptAskCode only when the code is accepted.
                if (dish.AskCode)
                {
                    PasswordManager = string.Empty;
                    PopUpActivoAsk = true;
                    askCode = new PopUpAskCode(this);
                    await PopupNavigation.Instance.PushAsync(askCode);
                    return;
                }
                await AskPriceOrWeight();
            }
            catch (Exception ex)
            {
                await Log("SelectedDishID", ex);
            }
        }

        async Task AskPriceOrWeight()
        {
            // Only one of price and weight is asked. A dish marked for both is asked its price
            // only.
            if (dish.AskPrice)
            {
                CustomPrice = string.Empty;
                PopUpActivoAskPrice = true;
                askPrice = new PopUpAskPrice(this);
                await PopupNavigation.Instance.PushAsync(askPrice);
            }
            else if (dish.AskWeight)
            {
                // Exposes the dish's per-kilo price while its weight is asked.
                Price1 = dish.Price1;
                CustomWeight = string.Empty;
                PopUpActivoAskPrice = true;
                askWeight = new PopUpAskWeight(this);
                await PopupNavigation.Instance.PushAsync(askWeight);
            }
            else
            {
                await OpenDish();
            }
        }

        /// <summary>
        /// The back office tells whether the code is a manager's; only then the dish goes on.
        /// </summary>
        async void AceptAskCode()
        {
            try
            {
                IsBusy = true;
                // The code is sent as a JSON string; null is sent as "".
                var content = new StringContent(JsonConvert.SerializeObject(PasswordManager ?? string.Empty), Encoding.UTF8, "application/json");
                var response = JsonConvert.DeserializeObject<Response>(await (await new HttpClient().PostAsync(await App.Texts.GetURL(19), content)).Content.ReadAsStringAsync());
                IsBusy = false;
                // Result must convert to true from its text, such as "True". A false IsSuccess or
                // any other value alerts, clears the code and keeps the popup open. A null Result
                // throws and ends in the catch.
                if (!response.IsSuccess || !Convert.ToBoolean(response.Result.ToString()))
                {
                    AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Alert, string.IsNullOrEmpty(response.Message) ? "Clave de gerente incorrecta" : response.Message);
                    PasswordManager = string.Empty;
                    return;
                }
                askCode.closePopUp();
                await AskPriceOrWeight();
            }
            catch (Exception ex)
            {
                // Also reset here, since the failure can come before IsBusy was cleared.
                IsBusy = false;
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Mensaje, "No se pudo conectar a servidor");
                await Log("AceptAskCode", ex);
            }
        }

        async void AceptAskPrice()
        {
            // Parsed in the current culture; text such as "abc", "0" or "-5" keeps the popup open.
            if (!decimal.TryParse(CustomPrice, out decimal price) || price <= 0)
            {
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Alert, "Capture un precio mayor a cero");
                return;
            }
            askPrice.closePopUp();
            // UnitPrice then returns this for every size.
            customPrice = price;
            await OpenDish();
        }

        /// <summary>
        /// The weight becomes the line's quantity, so the dish is priced Price1 (a kilo) times it.
        /// </summary>
        async void AceptAskWeight()
        {
            if (!decimal.TryParse(CustomWeight, out decimal weight) || weight <= 0)
            {
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Alert, "Capture un peso mayor a cero");
                return;
            }
            askWeight.closePopUp();
            // Modifiers are scaled by the weight too. For example, 0.75 kg at a Price1 of 120 with
            // no modifiers gives a DishTotal of 90.
            Quantity = (double)weight;
            await OpenDish();
        }

        /// <summary>
        /// Shows the dish with the sizes of its group, in their order, and its modifier levels.
        /// </summary>
        async Task OpenDish()
        {
            // Sizes come in their group order. A size missing from the catalog is dropped, and at
            // most five are kept because only Price1 to Price5 exist.
            var groupSizes = (await App.DataManager.GetAllGroupSizesAsync()).Where(x => x.GroupId == dish.GroupId).OrderBy(x => x.Order).ToList();
            var sizes = await App.DataManager.GetAllSizesAsync();
            ListOrderSize = groupSizes.Select(g => sizes.FirstOrDefault(s => s.Id == g.SizeId)).Where(s => s != null).Take(5).ToList();
            // Each segment carries its size id as text in AutomationId.
            SizeCollection = new ObservableCollection<SfSegmentItem>(ListOrderSize.Select(s => new SfSegmentItem { Text = s.Name, AutomationId = s.Id.ToString() }));
            IsOnlyOneSize = ListOrderSize.Count <= 1;
            // Picks the first size, or id 0 with an empty name when the group has none. This also
            // recomputes DishTotal.
            SizeCollectionChange(0, ListOrderSize.Count > 0 ? ListOrderSize[0].Id : 0, ListOrderSize.Count > 0 ? ListOrderSize[0].Name : string.Empty);
            cmmMenuView.InitSize();
            if (VisibleTime)
                cmmMenuView.InitTime();

            var modifiers = new DishModifiersRepository();
            levels = modifiers.GroupDishModifiers(modifiers.GetAllById(dish.Id), dish).ToList();
            // Starts every level with nothing chosen, one list per level.
            selected = levels.Select(l => new List<DishModifierModel>()).ToList();
            levelIndex = 0;
            DishName = dish.Name;
            MenuMode = false;
            DishMode = true;
            DrawLevel();
            // Computes the opening total of unit price times quantity, since nothing is chosen
            // yet.
            QuantityChange();
        }

        /// <summary>
        /// The price of the size at index: Price1 for the first size (or a one-size dish) up to
        /// Price5 for the fifth; a price asked for replaces it.
        /// </summary>
        decimal UnitPrice()
        {
            if (customPrice.HasValue)
                return customPrice.Value;
            // Index 0, or any value outside 1 to 4, gives Price1. For example, sizeIndex 2 gives
            // Price3.
            switch (sizeIndex)
            {
                case 1: return dish.Price2;
                case 2: return dish.Price3;
                case 3: return dish.Price4;
                case 4: return dish.Price5;
                default: return dish.Price1;
            }
        }

        public void SizeCollectionChange(int index, int sizeId, string name)
        {
            sizeIndex = index;
            this.sizeId = sizeId;
            sizeName = name;
            // A size change reprices the line at once.
            QuantityChange();
        }

        public void TimeCollectionChange(int time)
        {
            // Stored until AddDish writes it to the line.
            this.time = time;
        }

        /// <summary>
        /// The line's total: the unit price plus its chosen modifiers, times the quantity.
        /// </summary>
        public void QuantityChange()
        {
            // For example, Price2 of 50, modifiers of 10 and 5, and quantity 2 give (50 + 15) × 2
            // = 130.
            if (dish != null)
                DishTotal = (UnitPrice() + selected.SelectMany(l => l).Sum(m => m.Price)) * (decimal)Quantity;
        }

        void DrawLevel()
        {
            var tiles = new List<(string, string, ICommand, object)>();
            // A dish with no levels gets an empty grid, and its buttons read "Cancelar" and
            // "Agregar".
            if (levels.Count > 0)
            {
                tiles.Add((levels[levelIndex].Key, "#9DA4B0", null, null));
                // Chosen tiles get "✓ " and blue. Prices above zero are added in the current
                // culture's currency format. Contains compares the same objects held in levels,
                // which are the ones the tiles carry.
                tiles.AddRange(levels[levelIndex].Select(m => ((selected[levelIndex].Contains(m) ? "✓ " : "") + m.Name + (m.Price > 0 ? " +" + m.Price.ToString("C") : ""), selected[levelIndex].Contains(m) ? "#3056C5" : (string)null, ModifierCommand, (object)m)));
            }
            DrawTiles(DishModifierGrid, tiles);
            // On the first level, the back button cancels the dish; on the last level, the next
            // button adds it.
            cmmMenuView.btnAntC.Text = levelIndex == 0 ? "Cancelar" : "Anterior";
            cmmMenuView.btnSiguienteC.Text = levelIndex >= levels.Count - 1 ? "Agregar" : "Siguiente";
            cmmMenuView.btnSinSelC.IsVisible = levels.Count > 0;
        }

        /// <summary>
        /// A tap selects a modifier of the level shown, or unselects it; no more than the level's
        /// maximum can be selected.
        /// </summary>
        void ToggleModifier(DishModifierModel modifier)
        {
            // The limit comes from the tapped modifier. With a max of 2 and two chosen, a third
            // tap alerts, and tapping a chosen one frees a slot. A max of 0 allows none.
            var level = selected[levelIndex];
            if (level.Contains(modifier))
                level.Remove(modifier);
            else if (level.Count >= modifier.max)
            {
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Alert, string.Format("Solo puede elegir {0} modificador(es) en este nivel", modifier.max));
                return;
            }
            else
                level.Add(modifier);
            DrawLevel();
            QuantityChange();
        }

        /// <summary>
        /// Goes to the next level once the level shown has its minimum; after the last level the
        /// dish joins the order.
        /// </summary>
        void NextLevel()
        {
            // The minimum is read from the level's first modifier. With a min of 1 and none
            // chosen, it alerts and stays on that level.
            if (levels.Count > 0 && selected[levelIndex].Count < levels[levelIndex][0].min)
            {
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Alert, string.Format("Seleccione mínimo {0} modificador(es) en este nivel", levels[levelIndex][0].min));
                return;
            }
            // On the last level, or when there are no levels, the dish is added.
            if (levelIndex < levels.Count - 1)
            {
                levelIndex++;
                DrawLevel();
            }
            else
            {
                AddDish();
            }
        }

        void PreviousLevel()
        {
            // Going back from the first level drops the dish and its choices without adding it.
            if (levelIndex == 0)
            {
                CloseDish();
                return;
            }
            levelIndex--;
            DrawLevel();
        }

        /// <summary>
        /// Clears the level shown and goes on as Next does, so a required level still stops here.
        /// </summary>
        void NoSelection()
        {
            // On a level that requires a minimum, this clears the choices and NextLevel then
            // alerts, leaving the level empty.
            if (levels.Count > 0)
                selected[levelIndex].Clear();
            QuantityChange();
            NextLevel();
        }

        void AddDish()
        {
            var modifiers = selected.SelectMany(l => l).ToList();
            var line = new DishOrderModel
            {
                Id = Order.Dishes.Count == 0 ? 1 : Order.Dishes.Max(d => d.Id) + 1,
                DishId = dish.Id,
                ConsecutiveId = 0,
                Description = dish.Name + string.Concat(modifiers.Select(m => "\n" + m.Name)),
                Quantity = (decimal)Quantity,
                Chair = 1,
                Size = sizeName,
                SizeID = sizeId,
                SizeName = sizeName,
                IsOnlyOneSize = IsOnlyOneSize,
                Time = time,
                Comments = string.Empty,
                Total = DishTotal,
                Modifiers = modifiers.Select(m => new ModifierOrderModel { ModifierId = m.ModifierId, DishId = dish.Id, Quantity = 1, Chair = 1, Description = m.Name, Price = m.Price }).ToList()
            };
            AddLine(line);
            CloseDish();
        }

        void AddLine(DishOrderModel line)
        {
            Order.Dishes.Add(line);
            // The order total only grows here; Total mirrors it as a double for display.
            Order.Total += line.Total;
            Total = (double)Order.Total;
            BadgeCarText = Order.Dishes.Count.ToString();
        }

        void CloseDish()
        {
            // Redraws the menu at the level it had, usually the dish's group.
            dish = null;
            DishMode = false;
            GeneralMode = false;
            MenuMode = true;
            DrawMenu();
        }

        /// <summary>
        /// Opens the cart popup, once.
        /// </summary>
        async void ShowCart()
        {
            if (PopUpActivoCmm)
                return;
            PopUpActivoCmm = true;
            // The cart opens on its list, with the comment editor hidden.
            Commentary = false;
            PopUp = true;
            cart = new PopChargueView(this);
            await PopupNavigation.Instance.PushAsync(cart);
        }

        /// <summary>
        /// Keeps the dish whose comment the cart edits in Notes.
        /// </summary>
        public void Crea(DishOrderModel dish)
        {
            // Only remembers the line; the text itself is edited through Notes.
            commentDish = dish;
        }

        void SaveComment()
        {
            // With no line chosen, it only switches the cart back. A null Notes saves an empty
            // comment.
            if (commentDish != null)
                commentDish.Comments = Notes ?? string.Empty;
            Commentary = false;
            PopUp = true;
            cart?.actualizar();
        }

        /// <summary>
        /// Adds a new copy of the line, not sent yet.
        /// </summary>
        public void Clone(DishOrderModel dish)
        {
            var copy = dish.Clone();
            // Takes a new Id one past the highest. ConsecutiveId 0 makes the copy go out as a new
            // line, and AddLine adds its Total to the order.
            copy.Id = Order.Dishes.Max(d => d.Id) + 1;
            copy.ConsecutiveId = 0;
            AddLine(copy);
            cart?.actualizar();
        }

        /// <summary>
        /// Shows the modifiers of the catalog as tiles in the general-modifier grid; the one tapped
        /// is added to the line as a general modifier.
        /// </summary>
        public async Task ModificadorGeneral(DishOrderModel dish)
        {
            generalDish = dish;
            cmmMenuView.ModificadorGeneralTxt.Text = "Modificador general: " + dish.Description;
            // Lists every modifier name in the catalog, not only the line's dish, each once and
            // sorted alphabetically.
            var names = (await App.DataManager.GetAllDishModifiersAsync()).Select(m => m.Name).Distinct().OrderBy(n => n);
            var tiles = names.Select(n => (n, (string)null, GeneralModifierCommand, (object)n)).ToList();
            tiles.Add(("Cancelar", "#9DA4B0", GeneralModifierCommand, null));
            DrawTiles(GeneralModifierGrid, tiles);
            MenuMode = false;
            DishMode = false;
            GeneralMode = true;
        }

        void AddGeneralModifier(string name)
        {
            if (name != null)
            {
                // A general modifier has no ModifierId or price, so the line's total stays as it
                // was. The chosen name is appended to the description.
                generalDish.Modifiers.Add(new ModifierOrderModel { DishId = generalDish.DishId, Quantity = 1, Chair = generalDish.Chair, Description = name, IsGeneralModifier = true });
                generalDish.Description += "\n" + name;
            }
            CloseDish();
        }

        /// <summary>
        /// After a send: releases the order's editing terminal and leaves the page, to the login
        /// page when the terminal locks after each operation, else to the open orders, reloaded.
        /// </summary>
        public async void UpdateOrderTT()
        {
            // Runs whether or not the release succeeds, since ReleaseOrder only logs failures.
            await ReleaseOrder();
            if (App.BloquearEnCadaOperacion)
            {
                await Navigation.PushAsync(new LogInView());
                return;
            }
            // Takes the page under this one before popping. If it is a HomeView, it is reloaded
            // after the pop; with a single page, none is reloaded.
            var stack = Navigation.NavigationStack;
            var home = stack.Count > 1 ? stack[stack.Count - 2] as HomeView : null;
            await Navigation.PopAsync();
            home?.UpdateData();
        }

        public async void ToLogInCM()
        {
            await ReleaseOrder();
            await Navigation.PushAsync(new LogInView());
        }

        async Task ReleaseOrder()
        {
            try
            {
                // The URL is the GetEditOrder address followed by the order number and terminal 0,
                // posted with no body.
                string url = await App.Texts.GetURL((int)URLMethods.GetEditOrder) + Order.OrderNumber + "&terminal=0";
                // The response is not read; only a thrown failure is logged.
                await new HttpClient().PostAsync(url, null);
            }
            catch (Exception ex)
            {
                await Log("ReleaseOrder", ex);
            }
        }

        async Task Log(string where, Exception ex)
        {
            AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Error, "CmmMenuViewModel -> " + where + " Ocurrió un error.");
            // Shows an alert and also stores the entry with the local date text in the current
            // culture.
            await App.DataManager.SaveExceptionAsync(new ExceptionModel { Fecha = DateTime.Now.ToString(), View = 4, Mensaje = "CmmMenuViewModel -> " + where + " " + ex.Message });
        }
    }
}

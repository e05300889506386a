/*
 * Shows the current order's dishes as a grid in a popup, lets the user act on each dish, and sends
 * the order to the server. The constructor binds the page to the view model it is given and calls
 * actualizar, which fills the header label and totals and builds the rows through SetGridCMmmMenu.
 * Tapping a row runs TabCommand, whose action sheet in SetGridComand edits
 * MenuViewModel.Order.Dishes. The order button goes from btn_Ordenar to Ordenar to CreateOrder,
 * which builds a fresh order with GetOrderHeader and GetOrderDetail when OrderNumber is 0 and
 * otherwise sends the existing order. The inOrder flag, IsBusy and the button's IsEnabled state
 * together keep a second send from starting while one is running.
 */
using ComanderoMovil.Controls;
using ComanderoMovil.Helpers;
using ComanderoMovil.Models;
using ComanderoMovil.ViewModels;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ComanderoMovil.PopUp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopChargueView : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// The view model passed in; the order shown and every edit, total and flag changed here go
        /// through it.
        /// </summary>
        CmmMenuViewModel MenuViewModel;
        /// <summary>
        /// Set when a send starts and cleared when Ordenar finishes or the order turns out empty;
        /// btn_Ordenar starts no send while it is true.
        /// </summary>
        public bool inOrder;
        public PopChargueView(CmmMenuViewModel menuViewModel)
        {
            MenuViewModel =  menuViewModel;
            // Must run before the busy indicator, lbl_Mesa and the grids are used, because it
            // creates them from the XAML.
            InitializeComponent();
            // Set after InitializeComponent so the XAML bindings resolve against the view model.
            BindingContext = MenuViewModel;
            sfbusyindicator.ViewBoxWidth = 150;
            sfbusyindicator.ViewBoxHeight = 150;
            sfbusyindicator.BackgroundColor = Color.White;
            sfbusyindicator.VerticalOptions = LayoutOptions.FillAndExpand;
            sfbusyindicator.Duration = 1.4f;
            sfbusyindicator.AnimationType = (Syncfusion.SfBusyIndicator.XForms.AnimationTypes)17;
            sfbusyindicator.TextColor = Color.FromHex("#958C7B");
            // actualizar is async void, but it awaits nothing outside its catch block, so the grid
            // is built before the constructor goes on.
            actualizar();
            inOrder = false;
        }

        public async void actualizar()
        {
            try
            {
                // Copies the decimal order total into the view model's double Total by way of its
                // string form.
                MenuViewModel.Total = double.Parse(MenuViewModel.Order.Total.ToString());
                // OrderTypeId 0 shows the table number; any other order type shows the customer
                // name instead.
                if (MenuViewModel.Order.OrderTypeId == 0)
                {
                    lbl_Mesa.Text = "Mesa: " + MenuViewModel.Order.TableNumber;
                }
                else
                {
                    lbl_Mesa.Text = MenuViewModel.Order.CustomerName;
                }
                // If Order.TableNumber is not an integer, int.Parse throws and the catch block
                // below runs, so SetGridCMmmMenu on the next line is skipped and the grid stays
                // unbuilt.
                MenuViewModel.TableNumber = int.Parse(MenuViewModel.Order.TableNumber);
                SetGridCMmmMenu();
            }
            catch (Exception ex)
            {
                // Each catch block in this class shows an alert and then saves the message through
                // App.DataManager under TypeView.Table.
                AlertHelper.DisplayAlert((int)TypeAlert.Error, "PopUpChargueView -> actualizarOcurrió un error.");
                ExceptionModel exception = new ExceptionModel
                {
                    Fecha = DateTime.Now.ToString(),
                    View = (int)TypeView.Table,
                    Mensaje = "PopUpChargueView -> actualizar" + ex.Message
                };
                await App.DataManager.SaveExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Runs when a row is tapped, with that row's dish. Dishes with ConsecutiveId &lt;= 0 are
        /// the ones GetOrderDetail puts in a new order and that are drawn in blue; they get four
        /// actions, while the rest only get Duplicar. Choosing Cancel or dismissing the sheet
        /// matches no branch, so nothing changes.
        /// </summary>
        private async void SetGridComand(DishOrderModel dish)
        {
            try
            {          
                if (dish.ConsecutiveId <= 0) { 
                    var answer = await DisplayActionSheet("Que desea Hacer", "Cancel", null, "Comentario", "Modificador General", "Duplicar", "Eliminar");
                    if (answer == "Eliminar")
                    {
                        // The dish is removed and the grid rebuilt, and then the dish total is
                        // subtracted and the total and badge refreshed. Example: an order of
                        // 250.00 with three dishes loses an 80.00 dish, giving 170.00 and a badge
                        // of "2".
                        MenuViewModel.Order.Dishes.Remove(dish);
                        SetGridCMmmMenu();
                        MenuViewModel.Order.Total = MenuViewModel.Order.Total - decimal.Parse(dish.Total.ToString());
                        MenuViewModel.Total = double.Parse(MenuViewModel.Order.Total.ToString());
                        MenuViewModel.BadgeCarText = MenuViewModel.Order.Dishes.Count.ToString();
                    }
                    if (answer == "Comentario")
                    {
                        // Looks the dish up again by Id in the order; if no dish matches,
                        // itemSelection is null and the next line throws into the catch block.
                        DishOrderModel itemSelection = MenuViewModel.Order.Dishes.Where(x => x.Id == dish.Id).FirstOrDefault();
                        // Loads the dish's stored comments into Notes, passing an empty string
                        // when there are none. Commentary is then set to true and PopUp to the
                        // opposite, false, before Crea receives the dish.
                        MenuViewModel.Notes = Util.GetTextFromComments(string.IsNullOrEmpty(itemSelection.Comments) ? string.Empty : itemSelection.Comments);
                        MenuViewModel.Commentary = true;
                        MenuViewModel.PopUp = !MenuViewModel.Commentary;
                        MenuViewModel.Crea(itemSelection);
                    }
                    if (answer == "Duplicar")
                    {
                        MenuViewModel.Clone(dish);           
                    }
                    if (answer == "Modificador General")
                    {
                        // After the general modifier is applied the popup closes and the method
                        // returns, so the grid is not rebuilt here.
                        await MenuViewModel.ModificadorGeneral(dish);
                        MenuViewModel.PopUpActivoCmm = false;
                        await PopupNavigation.Instance.PopAsync(true);
                        return;
                    }
                }
                else
                {
                    var answer = await DisplayActionSheet("Que desea Hacer", "Cancel", null, "Duplicar");
                    if (answer == "Duplicar")
                    {
                        // For dishes with ConsecutiveId > 0, the dish is loaded by DishId before
                        // it is cloned.
                        await App.DataManager.GetAllDishByID(dish.DishId);
                        MenuViewModel.Clone(dish);
                    }
                }
            }
            catch (Exception ex)
            {
                AlertHelper.DisplayAlert((int)TypeAlert.Error, "PopUpChargueView -> SetGridComand Ocurrió un error.");
                ExceptionModel exception = new ExceptionModel
                {
                    Fecha = DateTime.Now.ToString(),
                    View = (int)TypeView.Table,
                    Mensaje = "PopUpChargueView -> SetGridComand " + ex.Message
                };
                await App.DataManager.SaveExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Each read creates a new Command; every row grid gets one with its own dish as
        /// CommandParameter, and the command hands that dish to SetGridComand.
        /// </summary>
        public ICommand TabCommand => new Command<DishOrderModel>((y) => SetGridComand(y));

        /// <summary>
        /// Rebuilds the header with a 65-wide quantity column, a 60-wide time column only when
        /// VisibleTime is on, a star-sized description column and an 80-wide price column. The
        /// layout has to match the row grids in SetGridCMmmMenu, or the headings end up over the
        /// wrong values.
        /// </summary>
        private void SetGridHeader()
        {
            GridPersonHeader.Children.Clear();
            GridPersonHeader.RowDefinitions.Clear();
            GridPersonHeader.ColumnDefinitions.Clear();

            GridPersonHeader.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            GridPersonHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65) });
            // Offsets the description and price columns by one when the time column is present.
            // Example: with VisibleTime the description sits in column 2 and the price in column
            // 3; without it they sit in columns 1 and 2.
            var correcion = 0;
            if (MenuViewModel.VisibleTime)
            {
                GridPersonHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60)});
                correcion = 1;
            }
            GridPersonHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            GridPersonHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });

            Label labelQuantity = new Label
            {
                Text = "Cant.",
                FontSize = 16,
                FontFamily = "{StaticResource Graphik-SemiBold}",
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            GridPersonHeader.Children.Add(labelQuantity, 0, 0);
            if (MenuViewModel.VisibleTime)
            {
                Label labelTime = new Label
                {
                    Text = "Tiempo",
                    FontSize = 16,
                    FontFamily = "{StaticResource Graphik-SemiBold}",
                    TextColor = Color.White,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                GridPersonHeader.Children.Add(labelTime, 1, 0);
            }

            Label labelName = new Label
            {
                Text = "Descripción",
                FontSize = 16,
                FontFamily = "{StaticResource Graphik-SemiBold}",
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            GridPersonHeader.Children.Add(labelName, 1 + correcion, 0);

            Label labelPrice = new Label
            {
                Text = "Precio",
                FontSize = 16,
                FontFamily = "{StaticResource Graphik-SemiBold}",
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            GridPersonHeader.Children.Add(labelPrice, 2 + correcion, 0);
        }

        /// <summary>
        /// Clears the rows, rebuilds the header and adds one row grid per dish in list order. It
        /// runs after any change to Order.Dishes made in this popup.
        /// </summary>
        private async void SetGridCMmmMenu()
        {
            try
            {
                GridPerson.Children.Clear();
                GridPerson.RowDefinitions.Clear();
                SetGridHeader();
                var numRows = MenuViewModel.Order.Dishes.Count;
                // The count is doubled but the loop steps by two, so one auto-height row is added
                // per dish. Example: 3 dishes give numRows 6, the loop runs for i = 0, 2 and 4,
                // and 3 rows are added.
                numRows = numRows * 2;

                for (var i = 0; i < numRows; i = i + 2)
                {
                    GridPerson.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                }

                var rowPos = 0;
                foreach (var item in MenuViewModel.Order.Dishes)
                {
                    // Each dish gets its own tappable grid whose command sends the dish to
                    // SetGridComand.
                    TapAnimationGrid grid = new TapAnimationGrid
                    {
                        BackgroundColor = Color.FromHex("f6f7f8"),
                        ColumnSpacing = 0,
                        RowSpacing = 0,
                        Tapped = false,
                        CommandParameter = item,
                        Command = TabCommand
                    };
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65) });
                    var correcion = 0;
                    if (MenuViewModel.VisibleTime)
                    {
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                        correcion = 1;
                    }   
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
                    // The inner grid has two rows: an auto row for the main line and a 15-high row
                    // under it for the chair label.
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(15) });

                    #region Silla
                    Label labelChair = new Label
                    {
                        Text = $"Silla: {item.Chair}",
                        FontSize = 9,
                        FontFamily = "{StaticResource Graphik-SemiBold}",
                        HorizontalTextAlignment = TextAlignment.Start
                    };
                    grid.Children.Add(labelChair, 1 + correcion, 1);
                    #endregion

                    #region Cantidad
                    Label labelQuantity = new Label
                    {
                        Text = item.Quantity.ToString() ?? "",
                        FontSize = 16,
                        FontFamily = "{StaticResource Graphik-SemiBold}",
                        HorizontalTextAlignment = TextAlignment.Center
                    };

                    grid.Children.Add(labelQuantity, 0, 0);
                    #endregion

                    #region Products
                    var descriptionPlatillo = string.Empty;
                    // For dishes with ConsecutiveId <= 0, a dish with several sizes shows its size
                    // before or after the description, depending on
                    // App.ImprimirTamanoAntesQuePlatillo, and any comments are added at the end.
                    // Example: Description "Tacos", SizeName "Chico", the flag off and Comments
                    // "Sin cebolla" give "Tacos, Chico, Sin cebolla". Other dishes show only their
                    // Description.
                    if (item.ConsecutiveId <= 0)
                    {
                        if (!item.IsOnlyOneSize)
                        {
                            descriptionPlatillo = App.ImprimirTamanoAntesQuePlatillo ?
                                $"{item.SizeName}, {item.Description}" :
                                $"{item.Description}, {item.SizeName}";
                        }
                        else
                        {
                            descriptionPlatillo = item.Description;
                        }

                        descriptionPlatillo = !string.IsNullOrEmpty(item.Comments) ?
                            $"{descriptionPlatillo}, {item.Comments}" :
                            descriptionPlatillo;

                    }
                    else
                    {
                        descriptionPlatillo = item.Description;

                    }

                    Label labelName = new Label
                    {
                        Text = descriptionPlatillo,
                        FontSize = 16,
                        FontFamily = "{StaticResource Graphik-SemiBold}",
                        HorizontalTextAlignment = TextAlignment.Start,
                        LineBreakMode = LineBreakMode.WordWrap,
                    };

                    grid.Children.Add(labelName, 1+ correcion, 0);
                    #endregion

                    #region Time
                    if (MenuViewModel.VisibleTime)
                    {
                        Label labelTime = new Label
                        {
                            Text = item.Time.ToString() ?? "",
                            FontSize = 16,
                            FontFamily = "{StaticResource Graphik-SemiBold}",
                            HorizontalTextAlignment = TextAlignment.Start
                        };
                        // Column 1 holds the time here, and it exists only when VisibleTime added
                        // the 60-wide column above.
                        grid.Children.Add(labelTime, 1, 0);
                        if (item.ConsecutiveId <= 0)
                        {
                            labelTime.TextColor = Color.FromHex("#3056C5");
                        }
                        else
                        {
                            labelTime.TextColor = Color.FromHex("#606a7b");
                        }
                    }
                    #endregion

                    var displayInfo = DeviceDisplay.MainDisplayInfo;

                    // Estimates the row height from the length of the composed text. Example: in
                    // portrait a 23-character text gives 23 / 10 = 2, and 23 % 15 is not 0, so row
                    // stays 2. In landscape a 45-character text gives 45 / 20 = 2, and 45 % 25 is
                    // 20, so row stays 2.
                    var row = 0;
                    if (displayInfo.Orientation == DisplayOrientation.Portrait)
                    {
                        row = descriptionPlatillo.Length / 10;
                        if ((descriptionPlatillo.Length % 15) == 0)
                            row++;
                    }
                    else
                    {
                        row = descriptionPlatillo.Length / 20;
                        if ((descriptionPlatillo.Length % 25) == 0)
                            row++;
                    }

                   // Each extra line break in the raw Description adds one row, empty lines left
                   // out. Example: a two-line description with row 2 gives row 3 and a
                   // HeightRequest of 70 + 30 = 100.
                   var lines = item.Description.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    if (lines.Count > 1)
                    {
                        row += lines.Count - 1;

                    }
                    grid.HeightRequest = 70 + (row* 10);

                    #region Total
                    // The "C" format uses the currency symbol and decimals of the device's current
                    // culture.
                    Label labelTotal = new Label
                    {
                        Text = item.Total.ToString("C"),
                        FontSize = 16,
                        FontFamily = "{StaticResource Graphik-SemiBold}",
                        HorizontalTextAlignment = TextAlignment.Center
                    };

                    grid.Children.Add(labelTotal, 2 + correcion, 0);

                    #endregion

                    // Uses the same ConsecutiveId split as SetGridComand and GetOrderDetail: blue
                    // for dishes with ConsecutiveId <= 0 and gray for the rest, matching the time
                    // label above.
                    if (item.ConsecutiveId <= 0)
                    {
                        labelChair.TextColor = Color.FromHex("#3056C5");
                        labelQuantity.TextColor = Color.FromHex("#3056C5");
                        labelName.TextColor = Color.FromHex("#3056C5");
                        labelTotal.TextColor = Color.FromHex("#3056C5");
                    }
                    else
                    {
                        labelChair.TextColor = Color.FromHex("#606a7b");
                        labelQuantity.TextColor = Color.FromHex("#606a7b");
                        labelName.TextColor = Color.FromHex("#606a7b");
                        labelTotal.TextColor = Color.FromHex("#606a7b");
                    }

                    // Each dish grid goes in column 0 of GridPerson, on the row that matches its
                    // place in the list.
                    GridPerson.Children.Add(grid, 0, rowPos);
                    rowPos++;

                }
            }
            catch (Exception ex)
            {
                AlertHelper.DisplayAlert((int)TypeAlert.Error, "PopUpChargueView -> SetGridCMmmMenu Ocurrió un error.");
                ExceptionModel exception = new ExceptionModel
                {
                    Fecha = DateTime.Now.ToString(),
                    View = (int)TypeView.Table,
                    Mensaje = "PopUpChargueView -> SetGridCMmmMenu " + ex.Message
                };
                await App.DataManager.SaveExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Clears PopUpActivoCmm before popping, as btn_Cerrar and the successful send path in
        /// Ordenar also do.
        /// </summary>
        public async void closePopUp() {
            MenuViewModel.PopUpActivoCmm = false;
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void btn_Ordenar(object sender, EventArgs e)
        {
            // The button is disabled before any check. If IsBusy is already true, nothing else
            // runs and the button stays disabled until a running Ordenar enables it again.
            BtnOrdenar.IsEnabled = false;
            if (!IsBusy)
            {
                IsBusy = true;
                try
                {

                    if (!inOrder)
                    {
                        inOrder = true;
                        if (MenuViewModel.Order.Dishes.Count > 0)
                        {
                            // Ordenar is async void and is not awaited. Its errors do not reach
                            // this catch block, and the one-second delay below runs alongside it,
                            // so IsBusy can clear while inOrder and the disabled button still
                            // block another send.
                            Ordenar(0);
                        }
                        else
                        {
                            // An empty order never reaches the server; all three guards are reset
                            // so the user can add dishes and try again.
                            AlertHelper.DisplayAlert((int)TypeAlert.Warning,"La orden no tiene platillos seleccionados, favor de revisar");
                            inOrder = false;
                            IsBusy = false;
                            BtnOrdenar.IsEnabled = true;
                        }                       
                    }
                }
                catch (Exception ex)
                {
                    inOrder = false;
                    BtnOrdenar.IsEnabled = true;
                    AlertHelper.DisplayAlert((int)TypeAlert.Error, "PopUpChargueView -> btn_Ordenar Ocurrió un error.");
                    ExceptionModel exception = new ExceptionModel
                    {
                        Fecha = DateTime.Now.ToString(),
                        View = (int)TypeView.Table,
                        Mensaje = "PopUpChargueView -> btn_Ordenar " + ex.Message
                    };
                    await App.DataManager.SaveExceptionAsync(exception);
                }
                // After one second IsBusy is cleared whatever the outcome above.
                await Task.Delay(1000);
                IsBusy = false;
            }
        }

        /// <summary>
        /// vez counts attempts already made for the generic application error. Each retry calls
        /// CreateOrder again, including its random delay and, for a new order, a freshly built
        /// header and detail.
        /// </summary>
        public async void Ordenar(int vez)
        {
            var t = await CreateOrder();

            // After a failed send the guards are cleared so the order can be sent again (on null,
            // CreateOrder has shown why); they stay set while the generic error is retried, so a
            // tap can't send the order again meanwhile.
            if (t == null || (!t.IsSuccess && (t.Message != "Ocurrió un error en la aplicación." || vez >= 2)))
            {
                inOrder = false;
                BtnOrdenar.IsEnabled = true;
                IsBusy = false;
            }
            if (t != null)
            {
                // On success every guard is reset, the view model updates the order, the menu
                // timer restarts when times are shown, and the popup closes.
                if (t.IsSuccess)
                {
                    inOrder = false;
                    BtnOrdenar.IsEnabled = true;
                    MenuViewModel.UpdateOrderTT();
                    IsBusy = false;
                    MenuViewModel.PopUpActivoCmm = false;
                    if (MenuViewModel.VisibleTime)
                    {
                        MenuViewModel.cmmMenuView.InitTime();
                    }
                    await PopupNavigation.Instance.PopAsync(true);
                }
                else
                {
                    // Only this exact message is retried. Example: attempts with vez 0 and 1 call
                    // Ordenar again, and the one with vez 2 shows the alert, so there are at most
                    // three sends.
                    if (t.Message == "Ocurrió un error en la aplicación.")
                    {
                        if (vez < 2)
                        {
                            Ordenar(vez+1);
                        }
                        else {
                            AlertHelper.DisplayAlert((int)TypeAlert.Error, t.Message);
                        }
                    }
                    else
                    {
                        AlertHelper.DisplayAlert((int)TypeAlert.Error, t.Message);
                        // Setting Table makes GetOrderHeader use MenuViewModel.TableNumber on the
                        // next send, which then clears the flag again.
                        if (t.Message == "La mesa está ocupada")
                        {
                            MenuViewModel.Table = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the order body and posts it. Returns null when there is no connection or any
        /// exception, and Ordenar then only clears the guards.
        /// </summary>
        public async Task<Response> CreateOrder()
        {
            try
            {
                // With no connection a message is shown and null is returned, and the finally
                // block still clears MenuViewModel.IsBusy.
                if (CrossConnectivity.Current.IsConnected)
                {
                    var client = new HttpClient();
                    var text = App.Texts;
                    OrderModel newOrder = new OrderModel();

                    // OrderNumber 0 builds a new order from the current dishes and uses the post
                    // URL. Any other number sends the existing Order object as it is to the put
                    // URL, and both are sent with an HTTP POST.
                    if (MenuViewModel.Order.OrderNumber == 0)
                    {
                        GetOrderHeader(newOrder);
                        GetOrderDetail(newOrder);
                    }
                    else
                    {
                        newOrder = MenuViewModel.Order;
                    }
                    string url = MenuViewModel.Order.OrderNumber == 0 ? await text.GetURL((int)TypeMethod.PostRestaurantOrder) : await text.GetURL((int)TypeMethod.PutRestaurantOrder);
                    MenuViewModel.IsBusy = true;
                    var rnd = new Random();
                    // Next(1, 9) returns 1 to 8, so the request waits 1 to 8 whole seconds before
                    // it is sent.
                    await Task.Delay(rnd.Next(1, 9) * 1000);
                    var response = await client.PostAsync(url, new StringContent(JsonConvert.SerializeObject(newOrder), Encoding.UTF8, "application/json"));
                    // The response body is turned into a Response whatever the HTTP status;
                    // Ordenar decides using its IsSuccess and Message.
                    return JsonConvert.DeserializeObject<Response>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    AlertHelper.DisplayNetworkConnectionMessage();
                    return null;
                }
            }
            catch (Exception ex)
            {
                AlertHelper.DisplayAlert((int)TypeAlert.Error, "PopUpChargueView -> CreateOrder Ocurrió un error.");
                ExceptionModel exception = new ExceptionModel
                {
                    Fecha = DateTime.Now.ToString(),
                    View = (int)TypeView.Table,
                    Mensaje = "PopUpChargueView -> CreateOrder " + ex.Message
                };
                await App.DataManager.SaveExceptionAsync(exception);
                return null;
            }
            finally
            {
                // Runs on every path, including a return of null, so the view model's busy state
                // never stays on after this method.
                MenuViewModel.IsBusy = false;
            }
        }

        /// <summary>
        /// Fills the header of a new order. Money fields start at zero, OpenedDate is the current
        /// time, and the waiter and terminal come from App.User and App.Terminal.
        /// </summary>
        public void GetOrderHeader(OrderModel newOrder)
        {
            newOrder.OrderNumber = 0;
            newOrder.Total = decimal.Zero;
            // Table is set only after a "La mesa está ocupada" reply in Ordenar; it is cleared
            // here, so it changes the table for one send only.
            if (MenuViewModel.Table)
			{
                newOrder.TableNumber = MenuViewModel.TableNumber.ToString();
                MenuViewModel.Table = false;
            }
            else
            {
                newOrder.TableNumber = MenuViewModel.Order.TableNumber.ToString();
            }
            newOrder.Persons = MenuViewModel.Order.Persons;
            newOrder.Subtotal = decimal.Zero;
            newOrder.OpenedDate = DateTime.Now;
            newOrder.IVA = decimal.Zero;
            newOrder.IEPS = decimal.Zero;
            newOrder.WaiterId = App.User.Id;
            newOrder.TerminalId = App.Terminal;
            newOrder.Printed = false;
            newOrder.Status = (int)TypeOrderStatus.Closed;
            newOrder.Tower = "0";
            newOrder.CustomerName = MenuViewModel.Order.CustomerName;
            newOrder.OrderTypeId = MenuViewModel.Order.OrderTypeId;
        }

        /// <summary>
        /// Copies only dishes with ConsecutiveId &lt;= 0 into the new order, the same set drawn in
        /// blue and given the full action sheet; the rest are left out.
        /// </summary>
        public void GetOrderDetail(OrderModel newOrder)
        {
            foreach (var item in MenuViewModel.Order.Dishes)
            {
                if (item.ConsecutiveId <= 0)
                {
                    DishOrderModel platillo = new DishOrderModel
                    {
                        DishId = item.DishId,
                        Quantity = item.Quantity,
                        Chair = item.Chair,
                        Size = item.Size,
                        SizeID = item.SizeID,
                        Time = item.Time,
                        Comments = item.Comments,
                        IsOnlyOneSize = item.IsOnlyOneSize,
                        Total = item.Total,
                    };
                    // The description is cut at a "**" marker; without one, or with one at the
                    // start, the whole description is sent.
                    var index = item.Description.IndexOf("**");
                    if (index < 1)
                        index = item.Description.Length;
                    platillo.Description = item.Description.Substring(0, index);
                    foreach (var i in item.Modifiers)
                    {
                        ModifierOrderModel modifier = new ModifierOrderModel();
                        modifier.DishId = i.DishId;
                        modifier.Quantity = 1;
                        modifier.Chair = item.Chair;
                        modifier.Description = i.Description;
                        modifier.IsGeneralModifier = i.IsGeneralModifier;
                        platillo.Modifiers = item.Modifiers;
                    }
                    // The copied dish is added to newOrder.Dishes, the list CreateOrder then
                    // serializes and sends.
                    newOrder.Dishes.Add(platillo);
                }
            }
        }
        /// <summary>
        /// Closes the popup without sending and clears PopUpActivoCmm first, as closePopUp does.
        /// </summary>
        private async void btn_Cerrar(object sender, EventArgs e)
        {
            try
            {
                MenuViewModel.PopUpActivoCmm = false;
                await PopupNavigation.Instance.PopAsync(true);
            }
            catch (Exception ex)
            {
                AlertHelper.DisplayAlert((int)TypeAlert.Error, "PopUpChargueView -> btn_Cerrar Ocurrió un error.");
                ExceptionModel exception = new ExceptionModel
                {
                    Fecha = DateTime.Now.ToString(),
                    View = (int)TypeView.Table,
                    Mensaje = "PopUpChargueView -> btn_Cerrar " + ex.Message
                };
                await App.DataManager.SaveExceptionAsync(exception);
            }
        }
    }
}

/*
 * Keeps the home screen's list of open orders for the logged-in user. It fetches that list from
 * the server, filters and sorts it, and draws each order as a tappable tile into the Grid the view
 * passes in. Tapping a tile does one of two things. It runs a chain of server checks and opens the
 * order for editing, or, when a bank terminal serial is configured, it shows an action popup that
 * leads to payment or to closing the order with a ticket-share choice. The cached `Orders` list
 * and `_orderIdSelected` link these flows: the tile command stores an order number, and later
 * popup actions look that order up again. One shared `Mostrando` flag keeps the new-order, to-go,
 * filter and sort panels mutually exclusive, and `Esconder` is set to its negation each time it
 * changes. Most caught errors show an alert and are saved as ExceptionModel records through
 * App.DataManager.
 */
using ComanderoMovil.Controls;
using ComanderoMovil.Helpers;
using ComanderoMovil.Models;
using ComanderoMovil.PopUp;
using ComanderoMovil.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Xamarin.Forms.TextAlignment;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;

namespace ComanderoMovil.ViewModels
{
    /// <summary>
    /// Each instance owns one cached order list and draws into the single grid it was built with.
    /// The grid is rebuilt through SetOrderGrid whenever the data, the filter or sort panel, or the
    /// layout changes.
    /// </summary>
    public class HomeViewModel : BaseViewModel
    {
        /// <summary>
        /// Used to push CmmMenuView when an order is created or opened, and LogInView on logout.
        /// Pushing adds pages on top of the current stack.
        /// </summary>
        INavigation Navigation;
        /// <summary>
        /// The view's own grid. SetGridCMmmMenu clears its children, rows and columns and refills
        /// them on every redraw, so nothing else should add children to it.
        /// </summary>
        Grid OrderGrid;
        /// <summary>
        /// Stays null until the first successful GetOrder. Entries are looked up by OrderNumber and
        /// then changed in place (dishes, tip, device name, share option) before they are posted.
        /// Those changes stay on the cached objects until the next GetOrder replaces the list.
        /// </summary>
        List<OrderModel> Orders;
        string imagePath;

        /// <summary>
        /// True while any one of the table, to-go, filter or sort panels is open. Each toggle opens
        /// its panel only when this is false, and closes only when its own panel flag is set.
        /// Pressing a second panel's button while another panel is open therefore leaves all panel
        /// flags as they are.
        /// </summary>
        bool Mostrando;
        bool isEmpty;
        bool orderMode;
        bool filter;
        bool sort;
        bool chkFilterAll;
        /// <summary>
        /// The two filter checkboxes are read by FilterOrder only while the filter panel is closed.
        /// With both false, the filtered list is empty.
        /// </summary>
        bool chkFilterNewTable;
        bool chkFilterToGo;
        /// <summary>
        /// The four sort checkboxes are tested in the order time up, time down, type up, type down,
        /// and the first one that is true decides the sort. They are read only while the sort panel
        /// is closed.
        /// </summary>
        bool chkSortTimeUp;
        bool chkSortTimeDown;
        bool chkSortOrderTypeUp;
        bool chkSortOrderTypeDown;
        /// <summary>
        /// Table and chair counts for a new table order. The constructor sets both to 1, and
        /// CreateNewOrder rejects zero or negative values before it builds the order.
        /// </summary>
        int tableNumber;
        int chairNumber;
        string customerNameToGo;
        string customerNameRest;
        bool esconder;
        bool isShowCustomerNameRest;
        string customerName;
        bool newOrder;
        bool newOrderToGO;
        string extraCustomTip;
        string emailsToShareTicket;

        /// <summary>
        /// Popup instances are created new each time they are shown, and this view model is passed
        /// to their constructors.
        /// </summary>
        public PopUpSelectActionOrder _popUpSelectActionOrder;
        public PopUpAskCustomTip _popUpAskCustomTip;
        public PopUpAskEmailsToShareTicket _popUpAskEmailsToShareTicket;
        public PopUpSelectionActionToShareTicket _popUpSelectionActionToShareTicket;

        /// <summary>
        /// Holds an OrderNumber, not an index into Orders. ShowPopUpSelectActionOrder sets it.
        /// ToOpenOrder, the payment method, the close-validation method and the three ticket-share
        /// methods then use it to find the same cached order.
        /// </summary>
        int _orderIdSelected;

        public Command ToNewOrderCommand { get; set; }
        public Command ToDishesViewCommand { get; set; }
        public Command ToLogInViewCommand { get; set; }
        public Command ToFilterCommand { get; set; }
        public Command ToSortCommand { get; set; }

        public Command FilterChangeCommand { get; set; }
        public Command SortChangeCommand { get; set; }
        public Command CancelNewOrderCommand { get; set; }
        public Command CreateNewOrderCommand { get; set; }
        public Command CancelNewOrderToGoCommand { get; set; }
        public Command CreateNewOrderToGoCommand { get; set; }

        /// <summary>
        /// A new Command is built on every read of this property. The int it receives is the tile's
        /// CommandParameter, which is the order's OrderNumber, so Tab always looks the order up by
        /// number.
        /// </summary>
        public ICommand TabCommand { get { return new Command<int>((x) => Tab(x)); } }
        /// <summary>
        /// Used as the tile command instead of TabCommand when a bank terminal serial is
        /// configured. It stores the order number and shows the action popup instead of opening the
        /// order directly.
        /// </summary>
        public ICommand TabSelectionActionOrderCommand { get { return new Command<int>((x) => ShowPopUpSelectActionOrder(x)); } }

        /// <summary>
        /// Usado para cerrar el popUp de selección de acción de la orden
        /// </summary>
        public Command CancelPopUpSelectActionOrderCommand { get; set; }

        /// <summary>
        /// Usado para abrir la orden seleccionando desde el popup
        /// </summary>
        public Command ToOpenOrderCommand { get; set; }

        public string ImagePath
        {
            get => imagePath;
            set
            {
                imagePath = value;
                NotifyPropertyChanged(nameof(ImagePath));
            }
        }
        /// <summary>
        /// Like every property here, the setter raises PropertyChanged even when the new value
        /// equals the old one.
        /// </summary>
        public string CustomerNameToGo
        {
            get => customerNameToGo;
            set
            {
                customerNameToGo = value;
                NotifyPropertyChanged(nameof(CustomerNameToGo));
            }
        }
        public string CustomerNameRest
        {
            get => customerNameRest;
            set
            {
                customerNameRest = value;
                NotifyPropertyChanged(nameof(CustomerNameRest));
            }
        }
        /// <summary>
        /// Set to the negation of Mostrando each time Mostrando changes. It starts as true in the
        /// constructor, while Mostrando starts as false.
        /// </summary>
        public bool Esconder
        {
            get => esconder;
            set
            {
                esconder = value;
                NotifyPropertyChanged(nameof(Esconder));
            }
        }

        /// <summary>
        /// Copied from App.PermiteCapturarNombreDeClienteEnOrdenMesa on every permitted press of
        /// the table-order button, so a changed app setting shows up the next time the panel is
        /// toggled.
        /// </summary>
        public bool IsShowCustomerNameRest
        {
            get => isShowCustomerNameRest;
            set
            {
                isShowCustomerNameRest = value;
                NotifyPropertyChanged(nameof(IsShowCustomerNameRest));
            }
        }
        public string CustomerName
        {
            get => customerName;
            set
            {
                customerName = value;
                NotifyPropertyChanged(nameof(CustomerName));
            }
        }
        public bool Filter
        {
            get => filter;
            set
            {
                filter = value;
                NotifyPropertyChanged(nameof(Filter));
            }
        }
        public bool Sort
        {
            get => sort;
            set
            {
                sort = value;
                NotifyPropertyChanged(nameof(Sort));
            }
        }
        /// <summary>
        /// GetOrder sets this from the unfiltered count, then SetOrderGrid sets it again from the
        /// filtered count, so the filtered result is what the view finally sees.
        /// </summary>
        public bool IsEmpty
        {
            get => isEmpty;
            set
            {
                isEmpty = value;
                NotifyPropertyChanged(nameof(IsEmpty));
            }
        }
        /// <summary>
        /// After every assignment of IsEmpty in GetOrder and SetOrderGrid, this is set to its
        /// inverse, so exactly one of the two is true.
        /// </summary>
        public bool OrderMode
        {
            get => orderMode;
            set
            {
                orderMode = value;
                NotifyPropertyChanged(nameof(OrderMode));
            }
        }
        public bool NewOrder
        {
            get => newOrder;
            set
            {
                newOrder = value;
                NotifyPropertyChanged(nameof(NewOrder));
            }
        }
        public bool NewOrderToGO
        {
            get => newOrderToGO;
            set
            {
                newOrderToGO = value;
                NotifyPropertyChanged(nameof(NewOrderToGO));
            }
        }
        public bool ChkFilterAll
        {
            get => chkFilterAll;
            set
            {
                chkFilterAll = value;
                NotifyPropertyChanged(nameof(ChkFilterAll));
            }
        }
        public bool ChkFilterNewTable
        {
            get => chkFilterNewTable;
            set
            {
                chkFilterNewTable = value;
                NotifyPropertyChanged(nameof(ChkFilterNewTable));
            }
        }
        public bool ChkFilterToGo
        {
            get => chkFilterToGo;
            set
            {
                chkFilterToGo = value;
                NotifyPropertyChanged(nameof(ChkFilterToGo));
            }
        }
        public bool ChkSortTimeUp
        {
            get => chkSortTimeUp;
            set
            {
                chkSortTimeUp = value;
                NotifyPropertyChanged(nameof(ChkSortTimeUp));
            }
        }
        public bool ChkSortTimeDown
        {
            get => chkSortTimeDown;
            set
            {
                chkSortTimeDown = value;
                NotifyPropertyChanged(nameof(ChkSortTimeDown));
            }
        }
        public bool ChkSortOrderTypeUp
        {
            get => chkSortOrderTypeUp;
            set
            {
                chkSortOrderTypeUp = value;
                NotifyPropertyChanged(nameof(ChkSortOrderTypeUp));
            }
        }
        public bool ChkSortOrderTypeDown
        {
            get => chkSortOrderTypeDown;
            set
            {
                chkSortOrderTypeDown = value;
                NotifyPropertyChanged(nameof(ChkSortOrderTypeDown));
            }
        }
        public int TableNumber
        {
            get => tableNumber;
            set
            {
                tableNumber = value;
                NotifyPropertyChanged(nameof(TableNumber));
            }
        }
        public int ChairNumber
        {
            get => chairNumber;
            set
            {
                chairNumber = value;
                NotifyPropertyChanged(nameof(ChairNumber));
            }
        }
        /// <summary>
        /// Raw text from the tip popup. CreatePaymentIntentClipInBackground(true) parses it as a
        /// decimal and accepts it only if it is above zero.
        /// </summary>
        public string ExtraCustomTip
        {
            get => extraCustomTip;
            set
            {
                extraCustomTip = value;
                NotifyPropertyChanged(nameof(ExtraCustomTip));
            }
        }
        /// <summary>
        /// Raw text from the email popup. ValidateToShareTicketByEmails trims it and sends it as
        /// one string, without splitting or checking it.
        /// </summary>
        public string EmailsToShareTicket
        {
            get => emailsToShareTicket;
            set
            {
                emailsToShareTicket = value;
                NotifyPropertyChanged(nameof(EmailsToShareTicket));
            }
        }



        /// <summary>
        /// Constructor de view model que permite la inicialización de los comandos cuando se instancie una objeto
        /// </summary>
        /// <param name="navigation"></param>
        /// <param name="orderGrid"></param>
        public HomeViewModel(INavigation navigation, Grid orderGrid)
        {
            // The view must pass its own INavigation and the Grid that will hold the tiles. Both
            // are kept for the lifetime of this view model.
            Navigation = navigation;
            this.OrderGrid = orderGrid;


            ToNewOrderCommand = new Command(ToNewOrder);
            ToDishesViewCommand = new Command(ToDishesView);
            ToLogInViewCommand = new Command(ToLogInView);
            ToFilterCommand = new Command(FilterVisible);
            ToSortCommand = new Command(SortVisible);
            FilterChangeCommand = new Command(FilterChange);
            SortChangeCommand = new Command(SortChange);
            CancelNewOrderCommand = new Command(CancelNewOrder);
            CreateNewOrderCommand = new Command(CreateNewOrder);
            CancelNewOrderToGoCommand = new Command(CancelNewOrderToGo);
            CreateNewOrderToGoCommand = new Command(CreateNewOrderToGo);

            // Usado para cerrar el popUp de selección de acción de la orden
            CancelPopUpSelectActionOrderCommand = new Command(CancelPopUpSelectActionOrder);

            // Usado para abrir la orden seleccionando desde el popup
            ToOpenOrderCommand = new Command(ToOpenOrder);

            // Defaults for the new-table panel: one table, one chair, no panel open (Esconder
            // true).
            ImagePath = "NoItem.png";
            ChairNumber = 1;
            TableNumber = 1;
            Esconder = true;
            // GetOrder is async void, so the constructor returns before the orders arrive. Until
            // then Orders is null and UpdateLayout does nothing.
            GetOrder();
        }

        /// <summary>
        /// Metodo que obtiene las ordenes dentro del restaurante
        /// </summary>
        public async void GetOrder()
        {
            //------------------ Instanciamos servicio de obtencion de textos ------------------ 
            TextResource texts = App.Texts;
            // Every early return below resets IsBusy itself. The final line resets it after the
            // try or catch finishes.
            IsBusy = true;
            try
            {
                // With no connection, no request is sent and the cached Orders list is left as it
                // was.
                if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    AlertHelper.DisplayNetworkConnectionMessage();
                    IsBusy = false;
                    return;
                }

                //------------------ Creamos cliente para la peticion ------------------ 
                HttpClient client = new HttpClient();
                // The URL template is resolved through App.Texts. string.Format then puts the user
                // id where the template has {0}; a template without that placeholder is used
                // unchanged.
                string url = await texts.GetURL((int)URLMethods.GetOpenOrders); //Obtener la url de la base de datos
                url = string.Format(url, App.User.Id.ToString());

                //------------------ Asignamos lo que reciba el servicio ------------------ 
                Response response = Newtonsoft.Json.JsonConvert.DeserializeObject<Response>
                    (await (await client.PostAsync(url, null)).Content.ReadAsStringAsync());

                //------------------ Valida si el objeto tiene conexión con la peticion ------------------ response.IsSuccess
                if (!response.IsSuccess)
                {
                    AlertHelper.DisplayAlert((int)ModalType.Popup, response.Message);
                    IsBusy = false;
                    return;
                }

                //------------------ Asigna los objetos retornados por la peticion ------------------ 
                Orders = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OrderModel>>(response.Result.ToString());

                //------------------ Asigna visibilidad al momento de no encontrar ordenes ------------------ 
                if (Orders.Count == 0)
                {
                    IsEmpty = true;
                }
                else
                {
                    IsEmpty = false;
                }
                // Example: the server returns 3 orders, so IsEmpty becomes false here. Suppose
                // both filter checkboxes are false and the filter panel is closed. FilterOrder
                // then returns an empty list, and SetOrderGrid sets IsEmpty back to true.
                OrderMode = !IsEmpty;

                //------------------ Ejecuta los metodos para ordenar y llenar el Grid con los datos de la orden ------------------ 
                SetOrderGrid();
            }
            catch (Exception)
            {
                // Shows the localized server-error text looked up by the name MsgServEr. Unlike
                // most other catches in this class, no ExceptionModel is saved here.
                AlertHelper.DisplayAlert((int)ModalType.Error, texts.Texts.Find(x => x.Name == "MsgServEr").Text);
            }
            IsBusy = false;
        }

        /// <summary>
        /// Metodo que obtiene los detalles de orden la orden dentro del restaurante
        /// </summary>
        private async System.Threading.Tasks.Task<List<DishOrderModel>> GetOrderDetail(OrderModel order)
        {
            //------------------ Instanciamos servicio de obtencion de textos ------------------ 
            TextResource texts = App.Texts;
            // Returns the dish list only when the server reports success. A missing connection, a
            // non-success response or an exception all return null, and Tab treats null the same
            // as an empty list.
            IsBusy = true;
            try
            {

                if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    AlertHelper.DisplayNetworkConnectionMessage();
                    IsBusy = false;
                    return null;
                }


                //------------------ Creamos cliente para peticion ------------------ 
                HttpClient client = new HttpClient();

                string url = await texts.GetURL((int)URLMethods.GetOrderDetailFilteredByItemsPromotion);
                // The order number and an operationDate query value are appended straight after
                // the template. The date is built as year-month-day without zero padding, so month
                // 3 and day 5 come out as 3 and 5, not 03 and 05.
                url = url + order.OrderNumber.ToString() + "&operationDate=" + order.OperationDate.Year.ToString() + "-" + order.OperationDate.Month.ToString() + "-" + order.OperationDate.Day.ToString();

                //------------------ Asignamos lo que reciba el servicio ------------------
                Response response = Newtonsoft.Json.JsonConvert.DeserializeObject<Response>
                    (await (await client.PostAsync(url, null)).Content.ReadAsStringAsync());

                //------------------ Valida si el objeto tiene conexión con la petición ------------------ response.IsSuccess
                if (!response.IsSuccess)
                {
                    AlertHelper.DisplayAlert((int)ModalType.Popup, response.Message);
                }
                else
                {
                    IsBusy = false;
                    // IsBusy is cleared before returning, so the caller must set it again if it
                    // goes on working, as Tab does before its edit request.
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<List<DishOrderModel>>(response.Result.ToString());
                }
                IsBusy = false;
                return null;
            }
            catch (Exception)
            {
                AlertHelper.DisplayAlert((int)ModalType.Error, texts.Texts.Find(x => x.Name == "MsgServEr").Text);
                IsBusy = false;
                return null;
            }
        }

        /// <summary>
        /// Metodo para colocar las ordenes en el Grid
        /// </summary>
        private async void SetOrderGrid()
        {
            // Filtering runs first, then sorting, then drawing. Only the filtered and sorted list
            // goes to the grid; the cached Orders list keeps its server order.
            try
            {
                //------------------ Obtiene la lista despues de ser filtrada  ------------------ 
                List<OrderModel> filteredOrder = FilterOrder(Orders);
                // Finding orders that match sets IsEmpty false even if GetOrder set it true from
                // the raw count. An empty filter result hides the grid without clearing the old
                // tiles.
                if (filteredOrder.Count > 0)
                {
                    IsEmpty = false;


                    //------------------ Obtiene la lista despues de ser ordenada------------------ 
                    List<OrderModel> sortedOrder = SortOrder(filteredOrder);

                    // SetGridCMmmMenu is async void and is not awaited. This method returns before
                    // the tiles are drawn, and drawing errors are caught inside SetGridCMmmMenu,
                    // not here.
                    SetGridCMmmMenu(sortedOrder.Count, sortedOrder);
                }
                else
                {
                    IsEmpty = true;
                }
                OrderMode = !IsEmpty;
            }
            catch (Exception exception)
            {
                // Fixed alert text. The record saved below includes the exception message and the
                // same view code used by the other catches in this class.
                AlertHelper.DisplayAlert((int)ModalType.Error, "HomeViewModel -> SetOrderGrid Ocurrió un error.");


                ExceptionModel exceptionModel = new ExceptionModel();
                exceptionModel.Fecha = DateTime.Now.ToString();
                exceptionModel.View = 2;
                exceptionModel.Mensaje = "HomeViewModel -> SetOrderGrid " + exception.Message;

                await App.DataManager.SaveExceptionAsync(exceptionModel);
            }
        }

        /// <summary>
        /// Metodo para mostrar popup para seleccionar una opción para la orden
        /// </summary>
        /// <param name="id">Id de la orden seleccionada</param>
        private async void ShowPopUpSelectActionOrder(int id)
        {
            // The popup opens only when no popup is already on the stack, so a second tap while it
            // is showing neither stacks another copy nor changes the selected order.
            if (PopupNavigation.Instance.PopupStack.Count == 0)
            {
                // The order number is stored before the push, so every action chosen in the popup
                // works on this order.
                _orderIdSelected = id;
                _popUpSelectActionOrder = new PopUpSelectActionOrder(this);
                try
                {
                    if (_popUpSelectActionOrder != null)
                    {
                        await PopupNavigation.Instance.PushAsync(_popUpSelectActionOrder);
                    }
                }
                catch (Exception exception)
                {
                    AlertHelper.DisplayAlert((int)ModalType.Error, "HomeViewModel -> ShowPopUpSelectActionOrder Ocurrió un error.");


                    ExceptionModel exceptionModel = new ExceptionModel();
                    exceptionModel.Fecha = DateTime.Now.ToString();
                    exceptionModel.View = 2;
                    exceptionModel.Mensaje = "HomeViewModel -> ShowPopUpSelectActionOrder " + exception.Message;

                    await App.DataManager.SaveExceptionAsync(exceptionModel);


                    // After logging the error, the method builds a new popup and calls itself with
                    // the same id. The retry goes through the same empty-stack check.
                    _popUpSelectActionOrder = new PopUpSelectActionOrder(this);
                    ShowPopUpSelectActionOrder(id);
                }
            }
        }

        /// <summary>
        /// Metodo para cancelar el popUp de PopUpSelectActionOrder
        /// </summary>
        private async void CancelPopUpSelectActionOrder()
        {
            // Pops whichever popup is on top of the stack. It assumes the action popup is the one
            // showing.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Mostrar popup para solicitar propina extra
        /// </summary>
        public async System.Threading.Tasks.Task ShowPopUpAskCustomTip()
        {
            // No popup-stack check here, so this popup is pushed on top of any popup already open.
            _popUpAskCustomTip = new PopUpAskCustomTip(this);
            try
            {
                if (_popUpAskCustomTip != null)
                {
                    await PopupNavigation.Instance.PushAsync(_popUpAskCustomTip);
                }
            }
            catch (Exception exception)
            {
                AlertHelper.DisplayAlert((int)ModalType.Error, "HomeViewModel -> ShowPopUpAskCustomTip Ocurrió un error.");


                ExceptionModel exceptionModel = new ExceptionModel();
                exceptionModel.Fecha = DateTime.Now.ToString();
                exceptionModel.View = 2;
                exceptionModel.Mensaje = "HomeViewModel -> ShowPopUpAskCustomTip " + exception.Message;

                await App.DataManager.SaveExceptionAsync(exceptionModel);


                // On failure a new popup is built and the method calls itself again, awaiting the
                // retry.
                _popUpAskCustomTip = new PopUpAskCustomTip(this);
                await ShowPopUpAskCustomTip();
            }
        }

        /// <summary>
        /// Metodo para mostrar la orden ya seleccionada
        /// </summary>
        private void ToOpenOrder()
        {
            // CancelPopUpSelectActionOrder is async void, so Tab starts while the pop is still
            // running rather than after it finishes.
            CancelPopUpSelectActionOrder();
            Tab(_orderIdSelected);
        }

        public async System.Threading.Tasks.Task<Response> CreatePaymentIntentClipInBackground()
        {
            // The plain overload sends no custom tip: IsExtraCustomTip is false and ExtraCustomTip
            // is 0.
            return await CreatePaymentIntentClipInBackground(false);
        }

        public async System.Threading.Tasks.Task<Response> CreatePaymentIntentClipInBackground(bool isCustomTip)
        {
            try
            {
                // The finally block clears IsBusy on every exit, including the early-return
                // responses below.
                IsBusy = true;
                //validar que el nombre del dispositivo esté asignado
                ConfigModel confName = await App.DataManager.GetAllKeyConfigbyKeyAsync("Name");
                // A device name must be stored under the Name config key. Without it, a failed
                // Response is returned before the order is touched or anything is sent.
                if (confName == null)
                {
                    return new Response() { IsSuccess = false, Message = "Asigne el nombre del dispositivo" };
                }

                // Finds the cached order by the stored number. FirstOrDefault returns null when
                // that number is no longer in the list.
                OrderModel order = Orders.Where(x => x.OrderNumber == _orderIdSelected).FirstOrDefault();

                decimal extraCustomTip = 0m;
                if (isCustomTip)
                {
                    // Only text that parses as a decimal greater than zero is accepted here.
                    if (!decimal.TryParse(ExtraCustomTip, out extraCustomTip) || extraCustomTip <= 0)
                    {
                        // Example: empty text or "abc" fails the parse, and "0" or "-5" fail the
                        // check. "12.50" gives 12.50m, parsed with the device's current culture.
                        return new Response() { IsSuccess = false, Message = "Favor de capturar un monto de propina mayor a cero" };
                    }

                    // Only the custom-tip path pops a popup, which closes the tip popup before the
                    // request is sent.
                    await PopupNavigation.Instance.PopAsync();
                }

                // These fields are written onto the cached order itself, so they stay on it for
                // any later close request made for the same order.
                order.IsExtraCustomTip = isCustomTip;
                order.ExtraCustomTip = extraCustomTip;
                order.DeviceNameFromRequest = confName.Value;

                order.LoggedUserId = App.User.Id;

                var client = new HttpClient();
                var url = await App.Texts.GetURL((int)URLMethods.SendOrderPayment);
                // The whole OrderModel is serialized as the JSON body, including any dishes Tab
                // loaded onto it and any ticket-share option set earlier.
                var content = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(order), Encoding.UTF8, "application/json");
                var result = Newtonsoft.Json.JsonConvert.DeserializeObject<Response>
                    (await (await client.PostAsync(url, content)).Content.ReadAsStringAsync());
                return result;
            }
            catch (Exception exception)
            {
                AlertHelper.DisplayAlert((int)ModalType.Error, "HomeViewModel -> CreatePaymentIntentClipInBackground Ocurrió un error.");


                ExceptionModel exceptionModel = new ExceptionModel();
                exceptionModel.Fecha = DateTime.Now.ToString();
                exceptionModel.View = 2;
                exceptionModel.Mensaje = "HomeViewModel -> CreatePaymentIntentClipInBackground " + exception.Message;

                await App.DataManager.SaveExceptionAsync(exceptionModel);

                // Callers get null on an exception but a Response with IsSuccess false on
                // validation failures, so they must handle both.
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async System.Threading.Tasks.Task<Response> CloseOrder(OrderModel order)
        {
            try
            {
                // Stamps the current user on the order and posts it. The three ticket-share
                // methods call this after popping their popup. IsBusy is cleared in finally on
                // every exit.
                IsBusy = true;
                var client = new HttpClient();
                var url = await App.Texts.GetURL((int)URLMethods.CloseOrder);

                // The order passed in is changed directly, so the cached entry in Orders gets the
                // user id too.
                order.LoggedUserId = App.User.Id;

                var content = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(order), Encoding.UTF8, "application/json");
                var result = Newtonsoft.Json.JsonConvert.DeserializeObject<Response>
                    (await (await client.PostAsync(url, content)).Content.ReadAsStringAsync());
                return result;
            }
            catch (Exception exception)
            {
                AlertHelper.DisplayAlert((int)ModalType.Error, "HomeViewModel -> CloseOrder Ocurrió un error.");


                ExceptionModel exceptionModel = new ExceptionModel();
                exceptionModel.Fecha = DateTime.Now.ToString();
                exceptionModel.View = 2;
                exceptionModel.Mensaje = "HomeViewModel -> CloseOrder " + exception.Message;

                await App.DataManager.SaveExceptionAsync(exceptionModel);


                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async System.Threading.Tasks.Task<Response> ValidateToCloseOrder()
        {
            try
            {
                // Makes no server call and closes nothing. It only checks the device name and
                // writes it onto the cached order that the later close request posts.
                OrderModel order = Orders.Where(x => x.OrderNumber == _orderIdSelected).FirstOrDefault();

                ConfigModel confName = await App.DataManager.GetAllKeyConfigbyKeyAsync("Name");//validar que el nombre del dispositivo esté asignado
                if (confName == null)
                {
                    return new Response() { IsSuccess = false, Message = "Asigne el nombre del dispositivo" };
                }
                // If the order number is no longer in Orders, order is null here, the assignment
                // throws, and the catch returns null.
                order.DeviceNameFromRequest = confName.Value;

                // Success with the fixed message SHARETICKET. The device name was already stored
                // on the cached order in the step above.
                return new Response() { IsSuccess = true, Message = "SHARETICKET" };
            }
            catch (Exception exception)
            {
                AlertHelper.DisplayAlert((int)ModalType.Error, "HomeViewModel -> ValidateToCloseOrder Ocurrió un error.");


                ExceptionModel exceptionModel = new ExceptionModel();
                exceptionModel.Fecha = DateTime.Now.ToString();
                exceptionModel.View = 2;
                exceptionModel.Mensaje = "HomeViewModel -> CloseOValidateToCloseOrderrder " + exception.Message;

                await App.DataManager.SaveExceptionAsync(exceptionModel);


                return null;
            }
        }

        public async System.Threading.Tasks.Task<Response> ValidateToShareTicketByPrint()
        {
            try
            {
                //validar que exista una impresora configurada para el ticket pagado
                ConfigModel confDefPrinter = await App.DataManager.GetAllKeyConfigbyKeyAsync("PrinterForPaidReceipt");
                // A missing config entry and an entry with an empty value both end in the same
                // "select a printer" response.
                string defPrinterValue = string.Empty;
                if (confDefPrinter != null)
                {
                    defPrinterValue = confDefPrinter.Value;
                }

                if (string.IsNullOrEmpty(defPrinterValue))
                {
                    return new Response() { IsSuccess = false, Message = "Debe seleccionar una impresora en la configuración de comandero" };
                }

                // The print choice is stored on the cached order, so CloseOrder posts it in the
                // order's JSON.
                OrderModel order = Orders.Where(x => x.OrderNumber == _orderIdSelected).FirstOrDefault();

                order.DetailTicketShareOption = new DetailTicketShareOptionModel
                {
                    CompanderoPrintTypeSelected = TipoImpresionComandero.Impresa,
                    PrinterSelected = defPrinterValue
                };

                // The popup is popped before the close request. It stays closed even if the
                // request then fails.
                await PopupNavigation.Instance.PopAsync();

                return await CloseOrder(order);
            }
            catch (Exception exception)
            {
                AlertHelper.DisplayAlert((int)ModalType.Error, "HomeViewModel -> ValidateToShareTicketByPrint Ocurrió un error.");


                ExceptionModel exceptionModel = new ExceptionModel();
                exceptionModel.Fecha = DateTime.Now.ToString();
                exceptionModel.View = 2;
                exceptionModel.Mensaje = "HomeViewModel -> ValidateToShareTicketByPrint " + exception.Message;

                await App.DataManager.SaveExceptionAsync(exceptionModel);


                return null;
            }
        }

        public async System.Threading.Tasks.Task<Response> ValidateToShareTicketByEmails()
        {
            try
            {
                // Builds a mail share option from the trimmed email text. A null
                // EmailsToShareTicket makes Trim throw, which ends in the catch and returns null.
                OrderModel order = Orders.Where(x => x.OrderNumber == _orderIdSelected).FirstOrDefault();

                order.DetailTicketShareOption = new DetailTicketShareOptionModel
                {
                    CompanderoPrintTypeSelected = TipoImpresionComandero.Mail,
                    EmailsToShare = EmailsToShareTicket.Trim()
                };

                // As with the print path, the popup is closed before CloseOrder posts the order.
                await PopupNavigation.Instance.PopAsync();

                return await CloseOrder(order);
            }
            catch (Exception exception)
            {
                AlertHelper.DisplayAlert((int)ModalType.Error, "HomeViewModel -> ValidateToShareTicketByEmails Ocurrió un error.");


                ExceptionModel exceptionModel = new ExceptionModel();
                exceptionModel.Fecha = DateTime.Now.ToString();
                exceptionModel.View = 2;
                exceptionModel.Mensaje = "HomeViewModel -> ValidateToShareTicketByEmails " + exception.Message;

                await App.DataManager.SaveExceptionAsync(exceptionModel);


                return null;
            }
        }

        public async System.Threading.Tasks.Task<Response> SkipShareTicket()
        {
            try
            {
                OrderModel order = Orders.Where(x => x.OrderNumber == _orderIdSelected).FirstOrDefault();

                // The skip option sets only the print type, leaving the printer and email fields
                // unset.
                order.DetailTicketShareOption = new DetailTicketShareOptionModel
                {
                    CompanderoPrintTypeSelected = TipoImpresionComandero.Omitir
                };

                await PopupNavigation.Instance.PopAsync();

                return await CloseOrder(order);
            }
            catch (Exception exception)
            {
                AlertHelper.DisplayAlert((int)ModalType.Error, "HomeViewModel -> SkipShareTicket Ocurrió un error.");


                ExceptionModel exceptionModel = new ExceptionModel();
                exceptionModel.Fecha = DateTime.Now.ToString();
                exceptionModel.View = 2;
                exceptionModel.Mensaje = "HomeViewModel -> SkipShareTicket " + exception.Message;

                await App.DataManager.SaveExceptionAsync(exceptionModel);


                return null;
            }
        }

        public async System.Threading.Tasks.Task ShowPopUpAskEmailsToShareTicket()
        {
            // A new popup is built and pushed on every call, without checking what is already on
            // the popup stack.
            PopUpAskEmailsToShareTicket popUp = new PopUpAskEmailsToShareTicket(this);
            try
            {
                if (popUp != null)
                {
                    await PopupNavigation.Instance.PushAsync(popUp);
                }
            }
            catch (Exception exception)
            {
                AlertHelper.DisplayAlert((int)ModalType.Error, "HomeViewModel -> ShowPopUpAskEmailsToShareTicket Ocurrió un error.");


                ExceptionModel exceptionModel = new ExceptionModel();
                exceptionModel.Fecha = DateTime.Now.ToString();
                exceptionModel.View = 2;
                exceptionModel.Mensaje = "HomeViewModel -> ShowPopUpAskEmailsToShareTicket " + exception.Message;

                await App.DataManager.SaveExceptionAsync(exceptionModel);


                // After logging, this reassigns the local variable, then calls the method again,
                // which builds its own new popup.
                popUp = new PopUpAskEmailsToShareTicket(this);
                await ShowPopUpAskEmailsToShareTicket();
            }
        }

        public async System.Threading.Tasks.Task ShowPopUpSelectionActionToShareTicket()
        {
            // Same push-and-retry pattern as the email popup, for the screen that chooses how the
            // ticket is shared.
            PopUpSelectionActionToShareTicket popUp = new PopUpSelectionActionToShareTicket(this);
            try
            {
                if (popUp != null)
                {
                    await PopupNavigation.Instance.PushAsync(popUp);
                }
            }
            catch (Exception exception)
            {
                AlertHelper.DisplayAlert((int)ModalType.Error, "HomeViewModel -> ShowPopUpAskEmailsToShareTicket Ocurrió un error.");


                ExceptionModel exceptionModel = new ExceptionModel();
                exceptionModel.Fecha = DateTime.Now.ToString();
                exceptionModel.View = 2;
                exceptionModel.Mensaje = "HomeViewModel -> ShowPopUpAskEmailsToShareTicket " + exception.Message;

                await App.DataManager.SaveExceptionAsync(exceptionModel);


                popUp = new PopUpSelectionActionToShareTicket(this);
                await ShowPopUpSelectionActionToShareTicket();
            }
        }

        /// <summary>
        /// Metodo que permite la navegacion a la vista de los platillos
        /// </summary>
        /// <param name="id"></param>
        private async void Tab(int id)
        {
            //------------------ Instanciamos servicio de obtencion de textos ------------------ 
            TextResource texts = App.Texts;
            // The order is looked up by number in the cached list. From here, up to five server
            // calls run one after another: receipt check, terminal lookup, sale check, dish
            // details and edit request. The order opens only when every step passes.
            IsBusy = true;
            try
            {
                // Insatanciamos la orden dependiendo de la seleccion realizada
                OrderModel order = Orders.Where(x => x.OrderNumber == id).FirstOrDefault();

                //-----------------------------  Instanciamos el dato de la terminal (que puede cambiar) -------------------- 
                int terminal = -1;


                // No connection stops the chain before any request, leaving the order untouched.
                if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    AlertHelper.DisplayNetworkConnectionMessage();
                    IsBusy = false;
                    return;
                }
                // The receipt check sends a JSON string literal of four pipe-joined fields: user
                // id, order number, a fixed numeric field and App.Terminal. It does not send an
                // object.
                try
                {

                    //--------------- Instanciamos el cliente -------------- 
                    HttpClient clientReceipt = new HttpClient();

                    //------------ Asignamos la url del metodo -------------- 
                    string urlReceipt = await texts.GetURL((int)URLMethods.CheckReceiptIsUsed);

                    //--------------- Mandamos los datos necesarios para editar la orden -------------- 
                    var content = new System.Net.Http.StringContent
                        (Newtonsoft.Json.JsonConvert.SerializeObject(App.User.Id + "|" + order.OrderNumber + "|" + 1332 + "|" + App.Terminal), Encoding.UTF8, "application/json");
                    var resultReceipt = Newtonsoft.Json.JsonConvert.DeserializeObject<Response>
                        (await (await clientReceipt.PostAsync(urlReceipt, content)).Content.ReadAsStringAsync());

                    //--------------- Validamos si el metodo nos retorna algun tipo de error -------------- 
                    if (!resultReceipt.IsSuccess)
                    {
                        AlertHelper.DisplayAlert((int)ModalType.Popup, resultReceipt.Message);
                        IsBusy = false;
                        return;
                    }

                    //--------------- Validamos si el metodo retorna un error con los datos -------------- 
                    string messageResponse = resultReceipt.Result.ToString();
                    // A non-empty Result is treated as a text key and matched case-insensitively
                    // against App.Texts names. An empty Result is the only case that lets the
                    // chain go on.
                    if (!string.IsNullOrEmpty(messageResponse))
                    {
                        ItemText message = App.Texts.Texts.Where(c => c.Name.ToLower() == messageResponse.ToLower()).FirstOrDefault();
                        if (message == null)
                        {
                            // An unknown key gets this generic popup. A known key shows its
                            // localized text. Either way the order is not opened.
                            AlertHelper.DisplayAlert((int)ModalType.Popup, "Ocurrió un problema con la orden. Favor de abrirla en Fendanex");
                        }
                        else
                        {
                            AlertHelper.DisplayAlert((int)ModalType.Popup, message.Text);
                        }
                        IsBusy = false;
                        return;
                    }

                    //-------------- Instanciamos el cliente para revisar si la terminal de la orden no cambio -------------- 
                    HttpClient clientTerminal = new HttpClient();

                    //-------------- Obtenemos la url ------------- 
                    string urlTerminal = await texts.GetURL((int)URLMethods.GetOrderTerminal) + order.OrderNumber + "&operationDate=" + order.OperationDate.Year + "-" + order.OperationDate.Month + "-" + order.OperationDate.Day;

                    //--------------- Asignamos el result -------------- 
                    Response resultTerminal = Newtonsoft.Json.JsonConvert.DeserializeObject<Response>
                        (await (await clientTerminal.PostAsync(urlTerminal, null)).Content.ReadAsStringAsync());

                    //--------------- Validamos que pueda comunicarse con el metodo anterior -------------- 
                    if (!resultTerminal.IsSuccess)
                    {
                        // A failed terminal lookup stops the chain here, before the sale check,
                        // the dish request and the edit request.
                        AlertHelper.DisplayAlert((int)ModalType.Popup, resultTerminal.Message);
                        IsBusy = false;
                        return;
                    }

                    //--------------- Mostramos la terminal que retorna el metodo -------------- 
                    terminal = Newtonsoft.Json.JsonConvert.DeserializeObject<int>(resultTerminal.Result.ToString());

                    //--------------- Validamos que la terminal sea 0 o igual a la terminal de la aplicación -------------- 
                    if (terminal == 0 || terminal == App.Terminal)
                    {
                        //--------------- Instanciamos el cliente para revisar si la orden tiene venta -------------- 
                        HttpClient clientHasSale = new HttpClient();

                        //-------------- Obtenemos la url de la anterior peticion -------------- 
                        string urlHasSale = await texts.GetURL((int)URLMethods.CheckOrderHasSale);

                        //--------------- Asignamos el result -------------- 
                        Response resultHasSale = Newtonsoft.Json.JsonConvert.DeserializeObject<Response>(
                            await (await clientHasSale.PostAsync(string.Format(urlHasSale, order.OrderNumber, order.OperationDate.Year + "-" + order.OperationDate.Month + "-" + order.OperationDate.Day), null)).Content.ReadAsStringAsync());

                        //--------------- Validamos que pueda comunicarse con el metodo anterior -------------- 
                        if (!resultHasSale.IsSuccess)
                        {
                            // The sale-check URL template takes the order number as {0} and the
                            // unpadded year-month-day date as {1}. A non-success response stops
                            // here.
                            AlertHelper.DisplayAlert((int)ModalType.Popup, resultHasSale.Message);
                            IsBusy = false;
                            return;
                        }

                        //--------------- Asigna el resultado del metodo anterior -------------- 
                        bool hasSale = Newtonsoft.Json.JsonConvert.DeserializeObject<bool>(resultHasSale.Result.ToString());


                        //--------------- Si no  tiene venta, continuara a la vista/platillos -------------- 
                        if (!hasSale)
                        {
                            //--------------- Obtenemos los detalles de la orden -------------- 
                            // order is the cached list entry, not a copy: setting Dishes here
                            // changes the order held in Orders.
                            order.Dishes = new List<DishOrderModel>();
                            // The empty list is replaced at once by the result of GetOrderDetail,
                            // which may be null. GetOrderDetail also clears IsBusy before
                            // returning.
                            order.Dishes = await GetOrderDetail(order);



                            //--------------- Validamos si existen articulos en la orden -------------- 
                            if (order.Dishes == null || order.Dishes.Count == 0)
                            {
                                // Both null and an empty dish list end here. An order with no
                                // loaded dishes is never opened.
                                AlertHelper.DisplayAlert((int)ModalType.Popup, "Ocurrió un problema con la orden. Favor de abrirla en Fendanex");

                                //--------------- Ejecutamos el metodo que obtiene las ordenes -------------- 
                                GetOrder();
                                // GetOrder is async void, so the reload runs in the background
                                // while this method returns.
                                IsBusy = false;
                                return;
                            }

                            try
                            {
                                // Set again because GetOrderDetail cleared it while the edit
                                // request is still to come.
                                IsBusy = true;
                                //------------------ Creamos cliente para la peticion ------------------ 
                                HttpClient client = new HttpClient();

                                //------------------ Asignamos la url para hacer la peticion ------------------ 
                                string url = await texts.GetURL((int)URLMethods.GetEditOrder) + order.OrderNumber + "&terminal=" + App.Terminal;

                                //------------------ Realizamos la peticion ------------------ 
                                Response result = Newtonsoft.Json.JsonConvert.DeserializeObject<Response>
                                    (await (await client.PostAsync(url, null)).Content.ReadAsStringAsync());

                                //------------------ Validamos si el objeto tiene conexión con la peticion de nuevo  ------------------ response.IsSuccess
                                if (!result.IsSuccess)
                                {
                                    // When the edit request fails, the server message is shown and
                                    // the user stays on the home screen.
                                    AlertHelper.DisplayAlert((int)ModalType.Popup, result.Message);
                                }
                                else
                                {
                                    //--------------- Caso contrario, redirige a la comanda de Menu para mandar a llamar la orden designada ------------------ 
                                    IsBusy = false;
                                    // The cached order, now holding its dishes, is passed to the
                                    // menu view. The edit URL above carried the order number and
                                    // this device's terminal.
                                    await Navigation.PushAsync(new CmmMenuView(order));
                                }
                                // Also runs after the push, clearing IsBusy whether or not the
                                // edit request succeeded.
                                IsBusy = false;
                            }
                            catch (Exception)
                            {
                                // Errors after the details were loaded show a connection message
                                // and are not saved as ExceptionModel records.
                                AlertHelper.DisplayAlert((int)ModalType.Popup, "No se pudo conectar a servidor");
                                IsBusy = false;
                            }
                        }
                        else
                        {
                            // Reached when the sale check returns true. An order that already has
                            // a sale is never opened for editing.
                            AlertHelper.DisplayAlert((int)ModalType.Popup, "Lo sentimos pero no puede editar esta orden pues ya tiene venta asociada.");
                            IsBusy = false;
                        }
                    }
                    else
                    {
                        // Reached when the server terminal is neither 0 nor App.Terminal. Example:
                        // with App.Terminal 3, a result of 0 or 3 goes on, and 5 shows this
                        // message.
                        AlertHelper.DisplayAlert((int)ModalType.Popup, "La orden está siendo editada actualmente.");
                        IsBusy = false;
                    }




                }
                catch (Exception)
                {
                    // Catches any error from the receipt check onward that the inner try did not
                    // handle. It shows the same connection message and saves no ExceptionModel
                    // record.
                    AlertHelper.DisplayAlert((int)ModalType.Popup, "No se pudo conectar a servidor");
                    IsBusy = false;
                }
            }
            catch (Exception exception)
            {
                // Only errors outside the inner try reach this catch, such as those from the
                // cached order lookup or the connectivity check. These are the only errors in Tab
                // that get logged.
                AlertHelper.DisplayAlert((int)ModalType.Error, "HomeViewModel -> Tab Ocurrió un error.");


                ExceptionModel exceptionModel = new ExceptionModel();
                exceptionModel.Fecha = DateTime.Now.ToString();
                exceptionModel.View = 2;
                exceptionModel.Mensaje = "HomeViewModel -> Tab " + exception.Message;

                await App.DataManager.SaveExceptionAsync(exceptionModel);
            }
            // Clears IsBusy on every path, including the navigation path where it was already
            // cleared.
            IsBusy = false;
        }

        /// <summary>
        /// Metodo para colocar los objetos en el grid de las ordenes
        /// </summary>
        /// <param name="count">Cuenta de ordenes</param>
        private async void SetGridCMmmMenu(int count, List<OrderModel> orderModel)
        {
            // The grid is emptied first, so every redraw starts from nothing. Any exception below
            // leaves the grid partly filled or empty.
            try
            {
                OrderGrid.Children.Clear();
                OrderGrid.ColumnDefinitions.Clear();
                OrderGrid.RowDefinitions.Clear();

                // Validar si hay una terminal bancaria configurada en el dispositivo
                ConfigModel confBankTerminal = await App.DataManager.GetAllKeyConfigbyKeyAsync("SNBankTerminal");
                // A non-empty SNBankTerminal value switches every tile to the action popup instead
                // of opening the order directly.
                bool isSNBankTerminalValue = false;
                if (confBankTerminal != null && !string.IsNullOrEmpty(confBankTerminal.Value))
                {
                    isSNBankTerminalValue = true;
                }

                //-----------------------------  En esta linea obtenemos la configuración para mostrar un botón DE ALTURA (o tamaño de caja) para cada orden en comandero -------------------- 
                ConfigModel confBtnAlto = await App.DataManager.GetAllKeyConfigbyKeyAsync("BtnAltoOrden");

                //-----------------------------  En esta linea obtenemos la configuración para mostrar un botón DE ANCHO (o tamaño de caja) para cada orden en comandero -------------------- 
                ConfigModel confBtnAncho = await App.DataManager.GetAllKeyConfigbyKeyAsync("BtnAnchoOrden");

                //-----------------------------  En esta linea obtenemos la configuración para mostrar un botón DE TAMAÑO DE FUENTE para cada orden en comandero -------------------- 
                ConfigModel confBtnTamFont = await App.DataManager.GetAllKeyConfigbyKeyAsync("BtnTamanoFuenteOrden");

                // The three size settings are parsed with int.Parse. A missing config entry or
                // non-numeric text throws and ends in the catch below. The row height is the
                // configured height plus 20.
                int heightRowGrid = int.Parse(confBtnAlto.Value) + 20;
                // Used as the number of columns, not as a pixel width. A value of 0 makes the
                // divisions below throw.
                int widthColGrid = int.Parse(confBtnAncho.Value);
                int sizeFontLabel = int.Parse(confBtnTamFont.Value);
                // Splits each row height across the tile's inner rows: 5 rows when customer names
                // are captured on table orders, otherwise 4. Example: BtnAltoOrden 100 gives 120,
                // so each inner row is 24 with name capture on and 30 with it off. Integer
                // division drops the remainder, so 125 / 4 gives 31.
                int colorPuntoRojoWidth = heightRowGrid / (App.PermiteCapturarNombreDeClienteEnOrdenMesa ? 5 : 4);

                // This is ceiling division: 7 orders in 3 columns give 7 / 3 = 2 with remainder 1,
                // so 3 rows.
                int numOrdersByCol = count / widthColGrid;
                if (count % widthColGrid != 0) { numOrdersByCol++; }


                for (int RowCount = 0; RowCount < numOrdersByCol; RowCount++)
                {
                    // After the Clear above, this guard holds on every pass, so exactly
                    // numOrdersByCol fixed-height rows are added.
                    if (OrderGrid.RowDefinitions.Count < numOrdersByCol)
                    {
                        OrderGrid.RowDefinitions.Add(new RowDefinition
                        {
                            Height = new GridLength(heightRowGrid)
                        });
                    }
                }

                // All columns are equal star widths, so the configured count sets how many tiles
                // fit across the screen.
                for (int ColumnCount = 0; ColumnCount < widthColGrid; ColumnCount++)
                {
                    if (OrderGrid.ColumnDefinitions.Count < widthColGrid)
                    {
                        OrderGrid.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = new GridLength(1, GridUnitType.Star)
                        });
                    }
                }

                //Colocamos los objetos pertinentes en el grid






                int rowOrder = 0;
                // Placement cursor. It starts at the top-left cell and moves across the columns
                // before moving down to the next row.
                int columnOrder = 0;

                foreach (var item in orderModel)
                {
                    // Each tile is wrapped in a clipped, rounded Frame, and the Frame is what goes
                    // into the outer grid.
                    Frame frameParent = new Frame
                    {
                        Padding = 0,
                        CornerRadius = 20,
                        HasShadow = false,
                        IsClippedToBounds = true,
                        BackgroundColor = Color.Transparent
                    };

                    /* ORDENES GRID */
                    TapAnimationGrid orderGrid = new TapAnimationGrid
                    {
                        ColumnSpacing = 0,
                        RowSpacing = 0,
                        Tapped = false,
                        CommandParameter = item.OrderNumber,
                    };

                    // The tile's CommandParameter is the order number, and whichever command is
                    // chosen here receives it when the tile is tapped.
                    orderGrid.Command = isSNBankTerminalValue ? TabSelectionActionOrderCommand : TabCommand;

                    // Each tile gets a fixed 100 by 600 size request, independent of the
                    // configured row height.
                    orderGrid.MinimumHeightRequest = 100;
                    orderGrid.MinimumWidthRequest = 600;
                    orderGrid.HeightRequest = 100;
                    orderGrid.WidthRequest = 600;

                    // Type 1 gets one colour, and every other type id gets the other, not only 0.
                    if (item.OrderTypeId != 1)
                    {
                        orderGrid.BackgroundColor = Color.FromHex("#BB3466");
                    }
                    else
                    {
                        orderGrid.BackgroundColor = Color.FromHex("#AEE685");
                    }

                    // Four inner rows, plus a fifth when name capture is on. This matches the
                    // divisor used for colorPuntoRojoWidth.
                    orderGrid.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(colorPuntoRojoWidth)
                    });
                    // The extra row is added for every order type, but only table orders (type 0)
                    // fill it. For other types it stays empty at the bottom of the tile.
                    if (App.PermiteCapturarNombreDeClienteEnOrdenMesa)
                    {
                        orderGrid.RowDefinitions.Add(new RowDefinition
                        {
                            Height = new GridLength(colorPuntoRojoWidth)
                        });
                    }
                    orderGrid.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(colorPuntoRojoWidth)
                    });
                    orderGrid.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(colorPuntoRojoWidth)
                    });
                    orderGrid.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(colorPuntoRojoWidth)
                    });
                    orderGrid.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    });

                    orderGrid.Margin = new Thickness(1, 0, 1, 0);

                    // Inner row cursor. Each label below moves it on by one before placing its
                    // label.
                    int orderRow = 0;
                    if (item.OrderTypeId == 0)
                    {
                        Label labelTable = new Label
                        {
                            Text = "Mesa: " + item.TableNumber,
                            FontSize = sizeFontLabel,
                            TextColor = Color.White,
                            FontFamily = "{StaticResource Graphik-SemiBold}",
                            HorizontalTextAlignment = Center
                        };

                        // Example with name capture on: table rows are 0 table, 1 name, 2 time, 3
                        // total, 4 order number.
                        orderGrid.Children.Add(labelTable, 0, orderRow);
                        if (App.PermiteCapturarNombreDeClienteEnOrdenMesa)
                        {

                            orderRow++;
                            Label labelTableCustomerName = new Label
                            {
                                Text = "Nombre: " + item.CustomerName,
                                FontSize = sizeFontLabel,
                                TextColor = Color.White,
                                FontFamily = "{StaticResource Graphik-SemiBold}",
                                HorizontalTextAlignment = Center,
                                LineBreakMode = LineBreakMode.TailTruncation,
                                Padding = new Thickness(2, 0, 2, 0)
                            };
                            orderGrid.Children.Add(labelTableCustomerName, 0, orderRow);
                        }

                    }
                    else
                    {
                        // Non-table orders show the customer in row 0. With name capture on this
                        // gives rows 0 customer, 1 time, 2 total, 3 order number and an empty row
                        // 4.
                        Label labelCustomerName = new Label
                        {
                            Text = "Cliente: " + item.CustomerName,
                            FontSize = sizeFontLabel,
                            TextColor = Color.White,
                            FontFamily = "{StaticResource Graphik-SemiBold}",
                            HorizontalTextAlignment = Center,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            Padding = new Thickness(2, 0, 2, 0)
                        };

                        orderGrid.Children.Add(labelCustomerName, 0, orderRow);
                    }

                    orderRow++;
                    // "hh:mm tt" is a 12-hour clock with the current culture's AM/PM marker, so a
                    // 14:05 opening shows as 02:05 with the afternoon marker.
                    Label labelHora = new Label
                    {
                        Text = "Hora: " + item.OpenedDate.ToString("hh:mm tt"),
                        FontSize = sizeFontLabel,
                        TextColor = Color.White,
                        FontFamily = "{StaticResource Graphik-SemiBold}",
                        HorizontalTextAlignment = Center
                    };

                    orderGrid.Children.Add(labelHora, 0, orderRow);

                    orderRow++;
                    // "C" formats the total with the device's current culture currency symbol and
                    // decimals.
                    Label labelTotal = new Label
                    {
                        Text = "Total: " + item.Total.ToString("C"),
                        FontSize = sizeFontLabel,
                        TextColor = Color.White,
                        FontFamily = "{StaticResource Graphik-SemiBold}",
                        HorizontalTextAlignment = Center
                    };

                    orderGrid.Children.Add(labelTotal, 0, orderRow);

                    orderRow++;
                    Label labelOrder = new Label
                    {
                        Text = "Orden: " + item.OrderNumber.ToString(),
                        FontSize = sizeFontLabel,
                        TextColor = Color.White,
                        FontFamily = "{StaticResource Graphik-SemiBold}",
                        HorizontalTextAlignment = Center
                    };

                    orderGrid.Children.Add(labelOrder, 0, orderRow);



                    frameParent.Content = orderGrid;







                    // Example with 3 columns: the 1st order goes to (column 0, row 0), the 3rd to
                    // (2, 0) and the 4th to (0, 1).
                    OrderGrid.Children.Add(frameParent, columnOrder, rowOrder);

                    // Wraps to the next row after the last column, following the same count used
                    // to build the rows above.
                    columnOrder++;
                    if (columnOrder == widthColGrid)
                    {
                        columnOrder = 0;
                        rowOrder++;
                    }

                    /* ORDENES GRID */
                }

                return;
            }
            catch (Exception exception)
            {
                // Logged with the exception message. The grid stays in whatever state it reached
                // before the error.
                AlertHelper.DisplayAlert((int)ModalType.Error, "HomeViewModel -> SetGridCMmmMenu Ocurrió un error.");


                ExceptionModel exceptionModel = new ExceptionModel();
                exceptionModel.Fecha = DateTime.Now.ToString();
                exceptionModel.View = 2;
                exceptionModel.Mensaje = "HomeViewModel -> SetGridCMmmMenu " + exception.Message;

                await App.DataManager.SaveExceptionAsync(exceptionModel);
            }
        }

        /// <summary>
        /// Metodo que muestra u oculta la captura de una nueva orden de mesa
        /// </summary>
        /// <param name="sender"></param>
        private async void ToNewOrder(object sender)
        {
            // Opens or closes the table-order panel, but only after the server confirms the user
            // may create orders.
            try
            {
                //------------------ Creamos cliente para la peticion ------------------ 
                HttpClient client = new HttpClient();

                //------------------ Asignamos la url para hacer la peticion ------------------ 
                string url = await App.Texts.GetURL((int)URLMethods.CheckPermisionForCreateOrder);

                //------------------ Mandamos el usuario ------------------ 
                var content = new System.Net.Http.StringContent
                        (Newtonsoft.Json.JsonConvert.SerializeObject(App.User.Id.ToString()), Encoding.UTF8, "application/json");


                //------------------ Asignamos el resultado de la peticion ------------------ 
                Response result = Newtonsoft.Json.JsonConvert.DeserializeObject<Response>
                    (await (await client.PostAsync(url, content)).Content.ReadAsStringAsync());

                //------------------ Validamos que el objeto tenga una conexion exitosa con el metodo ------------------ 
                if (!result.IsSuccess)
                {
                    // A failed permission request shows the server message and leaves the panels
                    // as they are.
                    AlertHelper.DisplayAlert((int)ModalType.Popup, result.Message);
                }
                else
                {
                    //------------------ Si tiene permiso mostramos u ocultamos la captura, si no mostramos un mensaje ------------------ 
                    if (Convert.ToBoolean(result.Result.ToString()))
                    {
                        // The table panel opens only when no panel is open.
                        if (!Mostrando)
                        {
                            NewOrder = true;
                            Mostrando = true;
                            Esconder = !Mostrando;
                        }
                        else
                        {
                            // When another panel is open, NewOrder is false, so nothing is toggled
                            // and the other panel stays open.
                            if (NewOrder)
                            {
                                NewOrder = false;
                                Mostrando = false;
                                Esconder = !Mostrando;
                            }
                        }

                        // Runs on every permitted press, even when the press toggled nothing.
                        IsShowCustomerNameRest = App.PermiteCapturarNombreDeClienteEnOrdenMesa;
                    }
                    else
                    {
                        // Result false means the user has no permission, shown with the localized
                        // MsgNoAllowNewOrder text.
                        AlertHelper.DisplayAlert((int)ModalType.Popup, App.Texts.Texts.Find(x => x.Name == "MsgNoAllowNewOrder").Text);
                    }
                }
            }
            catch (Exception exception)
            {
                AlertHelper.DisplayAlert((int)ModalType.Error, "HomeViewModel -> ToNewOrder Ocurrió un error.");


                ExceptionModel exceptionModel = new ExceptionModel();
                exceptionModel.Fecha = DateTime.Now.ToString();
                exceptionModel.View = 2;
                exceptionModel.Mensaje = "HomeViewModel -> ToNewOrder " + exception.Message;

                await App.DataManager.SaveExceptionAsync(exceptionModel);
            }
        }

        /// <summary>
        /// Metodo que permite la navegacion a la vista del inicio de sesion
        /// </summary>
        private void ToLogInView(object sender)
        {
            // Delegates to the public ToLogin, so the same logout path can also be called from
            // outside the class.
            ToLogin();
        }

        public async void ToLogin()
        {
            try
            {
                // Only the top popup is popped. If more than one popup is stacked, the others stay
                // open over the login page.
                if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                }
                // LogInView is pushed onto the current stack, so the home page stays underneath
                // it.
                await Navigation.PushAsync(new LogInView());
            }
            catch (Exception exception)
            {
                AlertHelper.DisplayAlert((int)ModalType.Error, "HomeViewModel -> ToLogin Ocurrió un error.");


                ExceptionModel exceptionModel = new ExceptionModel();
                exceptionModel.Fecha = DateTime.Now.ToString();
                exceptionModel.View = 2;
                exceptionModel.Mensaje = "HomeViewModel -> ToLogin " + exception.Message;

                await App.DataManager.SaveExceptionAsync(exceptionModel);
            }
        }

        /// <summary>
        /// Metodo que muestra u oculta la captura de una nueva orden para llevar
        /// </summary>
        /// <param name="sender"></param>
        private async void ToDishesView(object sender)
        {
            // Shows or hides the to-go capture panel after the to-go permission check. Despite its
            // name, it does not navigate anywhere.
            try
            {
                //------------------ Creamos cliente para la peticion ------------------ 
                HttpClient client = new HttpClient();

                //------------------ Asignamos la url para hacer la peticion ------------------ 
                string url = await App.Texts.GetURL((int)URLMethods.CheckPermisionForCreateOrderToGo);

                //------------------ Mandamos el usuario ------------------ 
                var content = new System.Net.Http.StringContent
                    (Newtonsoft.Json.JsonConvert.SerializeObject(App.User.Id.ToString()), Encoding.UTF8, "application/json");

                //------------------ Asignamos el resultado de la peticion ------------------ 
                Response result = Newtonsoft.Json.JsonConvert.DeserializeObject<Response>
                    (await (await client.PostAsync(url, content)).Content.ReadAsStringAsync());

                //------------------ Validamos que el objeto tenga una conexion exitosa con el metodo ------------------ 
                if (!result.IsSuccess)
                {
                    AlertHelper.DisplayAlert((int)ModalType.Popup, result.Message);
                }
                else
                {
                    //------------------ Si tiene permiso mostramos u ocultamos la captura, si no mostramos un mensaje ------------------ 
                    if (Convert.ToBoolean(result.Result.ToString()))
                    {
                        // Opens the to-go panel only when no panel is open, using the same shared
                        // flag as the other panels.
                        if (!Mostrando)
                        {
                            NewOrderToGO = true;
                            Mostrando = true;
                            Esconder = !Mostrando;
                        }
                        else
                        {
                            // Closes only the to-go panel. Pressed while another panel is open,
                            // nothing changes.
                            if (NewOrderToGO)
                            {
                                NewOrderToGO = false;
                                Mostrando = false;
                                Esconder = !Mostrando;
                            }
                        }
                    }
                    else
                    {
                        // Result false shows the localized MsgNoAllowNewOrderToGo text.
                        AlertHelper.DisplayAlert((int)ModalType.Popup, App.Texts.Texts.Find(x => x.Name == "MsgNoAllowNewOrderToGo").Text);
                    }
                }
            }
            catch (Exception exception)
            {
                AlertHelper.DisplayAlert((int)ModalType.Error, "HomeViewModel -> ToDishesView Ocurrió un error.");


                ExceptionModel exceptionModel = new ExceptionModel();
                exceptionModel.Fecha = DateTime.Now.ToString();
                exceptionModel.View = 2;
                exceptionModel.Mensaje = "HomeViewModel -> ToDishesView " + exception.Message;

                await App.DataManager.SaveExceptionAsync(exceptionModel);
            }
        }

        /// <summary>
        /// Metodo para colocar visdes el filtro
        /// </summary>
        /// <param name="sender">Es la vista / stack que habilita el filtro</param>
        private void FilterVisible(object sender)
        {
            // Toggles the filter panel with the shared Mostrando flag. Unlike the new-order
            // toggles, no permission check is made.
            if (!Mostrando)
            {
                Filter = true;
                Mostrando = true;
                Esconder = !Mostrando;
            }
            else
            {
                if (Filter)
                {
                    Filter = false;
                    Mostrando = false;
                    Esconder = !Mostrando;
                }
            }

            // Redraws on every press. While the panel is open FilterOrder passes all orders
            // through, and closing it applies the checkboxes.
            SetOrderGrid();
        }

        /// <summary>
        /// Metodo para filtrar la vista en base a unos criterios
        /// </summary>
        /// <param name="order">La clase OrderModel que contiene todas las propiedades de la clase object orden</param>
        /// <returns></returns>
        private List<OrderModel> FilterOrder(List<OrderModel> order)
        {
            // Filtering applies only while the panel is closed. With the panel open, the input
            // list comes back unchanged.
            if (!Filter)
            {
                //mostramos todo
                if (ChkFilterNewTable && ChkFilterToGo)//si tiene los dos filtros seleccionados
                {
                    // Both boxes checked: every order, whatever its type id, including ids other
                    // than 0 and 1.
                    return order;
                }
                else if (!ChkFilterNewTable && !ChkFilterToGo)//si no tine los dos filtros seleccionados
                {
                    // Neither box checked: an empty list, which sets IsEmpty in SetOrderGrid.
                    return new List<OrderModel>();
                }
                else if (ChkFilterNewTable)//si solo tiene el primer filtro seleccionado
                {
                    // Only table orders, type 0, the type CreateNewOrder assigns.
                    return order.Where(x => x.OrderTypeId == 0).ToList();
                }
                else if (ChkFilterToGo)//si solo tiene el segundo filtro seleccionado
                {
                    // Only to-go orders, type 1, the type CreateNewOrderToGo assigns.
                    return order.Where(x => x.OrderTypeId == 1).ToList();
                }

            }
            // The four branches above cover every combination of the two booleans, so this line
            // runs only while the filter panel is open.
            return order;
        }

        /// <summary>
        /// Metodo para colocar visdes el filtro
        /// </summary>
        /// <param name="sender">Es la vista / stack que habilita el filtro</param>
        private void SortVisible(object sender)
        {
            // Same toggle pattern as FilterVisible, using the Sort panel flag.
            if (!Mostrando)
            {
                Sort = true;
                Mostrando = true;
                Esconder = !Mostrando;
            }
            else
            {
                if (Sort)
                {
                    Sort = false;
                    Mostrando = false;
                    Esconder = !Mostrando;
                }
            }

            // Redraws so that closing the panel applies the chosen sort. While the panel is open,
            // SortOrder falls back to type order.
            SetOrderGrid();
        }

        /// <summary>
        /// Metodo para ordenar la vista en base a unos criterios
        /// </summary>
        /// <param name="order">La clase OrderModel que contiene todas las propiedades de la clase object orden</param>
        /// <returns></returns>
        private List<OrderModel> SortOrder(List<OrderModel> order)
        {
            // The sort checkboxes apply only while the panel is closed. The first one that is true
            // wins, even if several are checked.
            if (!Sort)
            {
                if (ChkSortTimeUp)
                {
                    // Sorts only by hour, then minute, of OpenedDate, ignoring the day and the
                    // seconds. An order opened at 23:50 therefore sorts after one opened at 00:10
                    // on the next day.
                    return order.OrderBy(x => x.OpenedDate.Hour).ThenBy(x => x.OpenedDate.Minute).ToList();
                }
                else if (ChkSortTimeDown)
                {
                    // Reverse of the time-up sort, also using only the hour and minute.
                    return order.OrderByDescending(x => x.OpenedDate.Hour).ThenByDescending(x => x.OpenedDate.Minute).ToList();
                }
                else if (ChkSortOrderTypeUp)
                {
                    // Ascending type id puts table orders (0) before to-go orders (1).
                    return order.OrderBy(x => x.OrderTypeId).ToList();
                }
                else if (ChkSortOrderTypeDown)
                {
                    return order.OrderByDescending(x => x.OrderTypeId).ToList();
                }
            }
            // Used when the panel is open or no sort box is checked. LINQ OrderBy is stable, so
            // orders of the same type keep their server order.
            return order.OrderBy(x => x.OrderTypeId).ToList();
        }

        /// <summary>
        /// Metodo invocado al cambiar los filtros, sin acción
        /// </summary>
        /// <param name="sender"></param>
        private void FilterChange(object sender)
        {
        }

        /// <summary>
        /// Metodo invocado al cambiar el ordenamiento, sin acción
        /// </summary>
        /// <param name="sender"></param>
        private void SortChange(object sender)
        {
        }

        /// <summary>
        /// Metodo para cancelar la llamada visualizada del popup
        /// </summary>
        /// <param name="sender"></param>
        private void CancelNewOrder(object sender)
        {
            // Closes the table panel and frees the shared flag. TableNumber, ChairNumber and
            // CustomerNameRest keep their values for next time.
            NewOrder = false;
            Mostrando = false;
            Esconder = !Mostrando;
        }

        /// <summary>
        /// Metodo para cancelar la llamada visualizada del popup
        /// </summary>
        /// <param name="sender"></param>
        private void CancelNewOrderToGo(object sender)
        {
            // Closes the to-go panel. CustomerNameToGo keeps its value.
            NewOrderToGO = false;
            Mostrando = false;
            Esconder = !Mostrando;
        }

        /// <summary>
        /// Metodo para crear una nueva orden y enviarla hacia la vista de comanda del menu
        /// </summary>
        /// <param name="sender"></param>
        private async void CreateNewOrder(object sender)
        {
            // Validates the counts and builds a new table order locally. No server call is made
            // here.
            IsBusy = true;
            try
            {
                TextResource texts = App.Texts;
                //Validamos que se tenga que crear una mesa / mesas
                if (TableNumber <= 0)
                {
                    // Table number 0 or below is rejected with the localized MsgNewOrderTable
                    // text.
                    AlertHelper.DisplayAlert((int)ModalType.Popup, texts.Texts.Find(x => x.Name == "MsgNewOrderTable").Text);
                    IsBusy = false;
                    return;
                }

                //Validamos que se ponga un minimo de un asiento
                if (ChairNumber <= 0)
                {
                    // Chair count 0 or below is rejected with the localized MsgNewOrderChair text.
                    AlertHelper.DisplayAlert((int)ModalType.Popup, texts.Texts.Find(x => x.Name == "MsgNewOrderChair").Text);
                    IsBusy = false;
                    return;
                }

                //Creamos un objeto tipo OrderModel, lo llenamos y se lo pasamos a la vista CmmmMenu
                OrderModel order = new OrderModel();
                // TableNumber is stored as text, so 4 becomes "4".
                order.TableNumber = TableNumber.ToString();
                order.Persons = ChairNumber;
                order.OrderTypeId = 0;
                // The order type is also stored in the app-wide App.OrderTypeId before navigating.
                App.OrderTypeId = order.OrderTypeId;
                // A null name is sent as an empty string, so the order never carries a null
                // customer name.
                order.CustomerName = CustomerNameRest == null ? string.Empty : CustomerNameRest;

                /************ ABRIR ORDEN ***************/
                await Navigation.PushAsync(new CmmMenuView(order));
            }
            catch (Exception exception)
            {
                AlertHelper.DisplayAlert((int)ModalType.Error, "HomeViewModel -> CreateNewOrder Ocurrió un error.");


                ExceptionModel exceptionModel = new ExceptionModel();
                exceptionModel.Fecha = DateTime.Now.ToString();
                exceptionModel.View = 2;
                exceptionModel.Mensaje = "HomeViewModel -> CreateNewOrder " + exception.Message;

                await App.DataManager.SaveExceptionAsync(exceptionModel);
            }
            IsBusy = false;
        }

        /// <summary>
        /// Metodo para crear una nueva orden y enviarla hacia la vista de comanda del menu para una llevar
        /// </summary>
        private async void CreateNewOrderToGo()
        {
            // Requires a customer name and builds a to-go order locally, then opens the menu view.
            IsBusy = true;
            try
            {

                //Validar que el textbox no este vacio
                if (CustomerNameToGo == null || CustomerNameToGo == "")
                {
                    // Only null and "" are rejected, so a name made only of spaces passes.
                    AlertHelper.DisplayAlert((int)ModalType.Popup, "Se necesita el nombre del Cliente");
                    IsBusy = false;
                    return;
                }


                //Creamos un objeto tipo OrderModel, lo llenamos y se lo pasamos a la vista CmmmMenu
                OrderModel order = new OrderModel();
                // A to-go order has table "-1", one person and type 1, the type FilterOrder and
                // the tile colour treat as to-go.
                order.TableNumber = "-1";
                order.Persons = 1;
                order.CustomerName = CustomerNameToGo;
                order.OrderTypeId = 1;
                App.OrderTypeId = order.OrderTypeId;
                // As with table orders, the panel and Mostrando are left as they were when the
                // menu view is pushed.
                await Navigation.PushAsync(new CmmMenuView(order));
            }
            catch (Exception exception)
            {
                AlertHelper.DisplayAlert((int)ModalType.Error, "HomeViewModel -> CreateNewOrderToGo Ocurrió un error.");


                ExceptionModel exceptionModel = new ExceptionModel();
                exceptionModel.Fecha = DateTime.Now.ToString();
                exceptionModel.View = 2;
                exceptionModel.Mensaje = "HomeViewModel -> CreateNewOrderToGo " + exception.Message;

                await App.DataManager.SaveExceptionAsync(exceptionModel);
            }
            IsBusy = false;
        }

        /// <summary>
        /// Método que actualiza el tamaño de la cuadricula
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public async void UpdateLayout(double width, double height)
        {
            // Redraws from the cached list without a server call. The width and height values are
            // not read.
            try
            {
                // Before the first successful GetOrder, Orders is null and no redraw happens.
                if (Orders != null)
                {
                    SetOrderGrid();
                }
            }
            catch (Exception exception)
            {
                AlertHelper.DisplayAlert((int)ModalType.Error, "HomeViewModel -> UpdateLayout Ocurrió un error.");


                ExceptionModel exceptionModel = new ExceptionModel();
                exceptionModel.Fecha = DateTime.Now.ToString();
                exceptionModel.View = 2;
                exceptionModel.Mensaje = "HomeViewModel -> UpdateLayout " + exception.Message;

                await App.DataManager.SaveExceptionAsync(exceptionModel);
            }
        }
    }
}

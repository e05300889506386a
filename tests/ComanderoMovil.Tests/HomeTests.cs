/*
 * Drives the open-orders page through an AppSession: it logs in, taps and fills controls by name,
 * answers alerts, and calls server endpoints directly to change or read an order behind the page's
 * back. Tiles reads the order numbers from the tile grid in row and column order, so a test can
 * compare what the page shows with what the server holds. Several tests point the stored URL at an
 * unreachable address to reach a view model's error alert, then restore s.Url before going on.
 * Timed waits cover page updates that finish after a tap or refresh returns.
 */
using System.Linq;
using ComanderoMovil.Controls;
using ComanderoMovil.PopUp;
using ComanderoMovil.Views;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;
using Xunit;

namespace ComanderoMovil.Tests
{
    /// <summary>
    /// The open-orders page: tiles, new orders, opening, paying and closing orders.
    /// </summary>
    public class HomeTests
    {
        /// <summary>The order numbers of the tiles, row by row.</summary>
        static int[] Tiles(AppSession s) => s.Get(() => s.Find<Grid>("GridOrder").Children
            .OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn)
            .Select(t => int.Parse(AppSession.Walk(t).OfType<Label>().Single(l => l.Text.StartsWith("Orden: ")).Text.Substring(7))).ToArray());

        /// <summary>
        /// Builds the request body for sale/CloseOrder. The user defaults to 1. The print-type
        /// value is passed through as it stands.
        /// </summary>
        static object Order(int number, int user = 1) => new { OrderNumber = number, LoggedUserId = user, DetailTicketShareOption = new { CompanderoPrintTypeSelected = 3 } };

        [Fact]
        public void OpenOrdersShowAsTilesFilteredAndRefreshed()
        {
            using (var s = new AppSession())
            {
                // The seeded orders appear as tiles 3, 1, 2 before any sort or filter is applied.
                s.Login();
                Assert.Equal(new[] { 3, 1, 2 }, Tiles(s));
                s.Tap("BtnFilter");
                s.Tap("ChkFilterNewTable");
                s.Tap("BtnFilterAcept");
                // After the new-table filter is accepted, only order 2 is left.
                Assert.Equal(new[] { 2 }, Tiles(s));

                // Order 2 is closed on the server only, so the page learns of it only through the
                // refresh that follows.
                s.Call("sale/CloseOrder", Order(2));
                // The lambda returns 0 only because s.Get takes a function with a result.
                s.Get(() => { s.Find<SfPullToRefresh>("pullToRefresh").StartRefreshing(); return 0; });
                // The refresh finishes later, so the test polls for up to ten seconds. With order
                // 2 closed and the filter still on, no tile is left.
                Assert.True(AppSession.P.WaitFor(() => s.Shows("SIN ÓRDENES"), System.TimeSpan.FromSeconds(10)));
            }
        }

        [Fact]
        public void NewTableOrderNeedsPermissionTableAndPersons()
        {
            using (var s = new AppSession())
            {
                // The password 5678 logs in a user whose table permission is refused below.
                s.Login("5678");
                s.Tap("BtnNewOrder");
                s.AssertAlert("no tiene permiso para abrir una mesa");
                // An unreachable server makes the new-order step fail with the view model's error
                // alert, not the permission message. The real URL is restored straight after.
                AppSession.Save("URL", "127.0.0.1:1");
                s.Tap("BtnNewOrder");
                s.AssertAlert("HomeViewModel -> ToNewOrder Ocurrió un error.");
                AppSession.Save("URL", s.Url);
                s.Tap("BtnLogOut");
                s.Login();
                s.Tap("BtnNewOrder");
                // Table 0 is refused. Then a valid table with 0 persons is refused. Only table 9
                // with 2 persons opens the menu, titled with the table.
                s.Set("TxtTableNumber", "0");
                s.Tap("BtnNewOrderCreate");
                s.AssertAlert("Ingrese un numero de mesa valido");
                s.Set("TxtTableNumber", "9");
                s.Set("TxtChairNumber", "0");
                s.Tap("BtnNewOrderCreate");
                s.AssertAlert("Ingrese por lo menos una persona");
                s.Set("TxtChairNumber", "2");
                s.Tap("BtnNewOrderCreate");
                s.Page<CmmMenuView>();
                Assert.Equal("Mesa: 9", s.Get(() => s.Find<Label>("LblTitMenu").Text));
            }
        }

        [Fact]
        public void NewToGoOrderNeedsPermissionAndCustomerName()
        {
            using (var s = new AppSession())
            {
                // The same user lacks the to-go permission.
                s.Login("5678");
                s.Tap("BtnToGo");
                s.AssertAlert("no tiene permiso para abrir una cuenta para llevar");
                AppSession.Save("URL", "127.0.0.1:1");
                s.Tap("BtnToGo");
                s.AssertAlert("HomeViewModel -> ToDishesView Ocurrió un error.");
                AppSession.Save("URL", s.Url);
                s.Tap("BtnLogOut");
                s.Login();
                s.Tap("BtnToGo");
                // Creating a to-go order with an empty customer name is refused. Once a name is
                // given, it becomes the menu title.
                s.Tap("BtnToGoCreate");
                s.AssertAlert("Se necesita el nombre del Cliente");
                s.Set("TxtCustomerNameToGo", "Marta");
                s.Tap("BtnToGoCreate");
                s.Page<CmmMenuView>();
                Assert.Equal("Marta", s.Get(() => s.Find<Label>("LblTitMenu").Text));
            }
        }

        [Fact]
        public void OpeningAnOrderRunsItsChecksThenShowsItsDishes()
        {
            // Each opening is refused for its own reason. Order 3 needs a terminal setting that
            // this device lacks. Order 1 is marked as being edited once UpdateOrderTT sets
            // terminal 1. Order 2 already has a sale after CloseOrder.
            using (var s = new AppSession(device: "CAJA"))
            {
                s.Login();
                s.Tap("Orden: 3");
                s.AssertAlert("Su terminal no cuenta con la configuración para editar la orden después de imprimir preticket");
                s.Call("order/UpdateOrderTT?order=1&terminal=1");
                s.Tap("Orden: 1");
                s.AssertAlert("La orden está siendo editada actualmente.");
                s.Call("sale/CloseOrder", Order(2));
                s.Tap("Orden: 2");
                s.AssertAlert("ya tiene venta asociada");
                // Setting terminal 0 clears the edit mark, so order 1 can now be opened.
                s.Call("order/UpdateOrderTT?order=1&terminal=0");
                s.Tap("Orden: 1");
                s.Page<CmmMenuView>();
                int dishes = s.Call("order/GetOrderDetail?orderNumber=1&operationDate=2026-12-14")["Result"].AsArray().Count;
                // The cart badge must match the number of detail rows the server holds for order
                // 1.
                Assert.Equal("Orden (" + dishes + ")", s.Get(() => s.Find<Button>("BtnCart").Text));
                // Opening the order changed the server's edit mark from the 0 set just before.
                Assert.Equal(2, (int)s.Call("order/GetOrderDetailTT?orderNumber=1&operationDate=2026-12-14")["Result"]);
            }
        }

        [Fact]
        public void PayByCardAsksTheTipAndLaunchesThePaymentApp()
        {
            using (var s = new AppSession())
            {
                s.Login();
                // The count of payment-app launches is taken before the tap, so exactly one new
                // launch can be asserted.
                int launches = AppSession.Payment.Launches;
                s.Tap("Orden: 1");
                s.Tap("btnPayOrder");
                s.AssertAlert("¿Desea agregar una propina adicional?");
                s.Page<PopUpAskCustomTip>();
                s.Set("ExtraCustomTip", "20");
                // Entering a 20 tip and accepting launches the payment app once and leaves no
                // popup open.
                s.Tap("btnAceptExtraCustomTip");
                Assert.Equal(launches + 1, AppSession.Payment.Launches);
                Assert.Equal(0, s.Get(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count));
            }
        }

        [Fact]
        public void ClosingAnOrderPrintsItsReceiptWhereAPrinterIsSet()
        {
            using (var s = new AppSession())
            {
                s.Login();
                s.Tap("Orden: 1");
                s.Tap("btnCloseOrder");
                s.Page<PopUpSelectionActionToShareTicket>();
                s.Tap("btnShareTicketByPrint");
                // Print sharing is refused while no PrinterForPaidReceipt setting exists. Saving
                // one lets the same tap close the order.
                s.AssertAlert("Debe seleccionar una impresora en la configuración de comandero");
                AppSession.Save("PrinterForPaidReceipt", "COCINA");
                s.Tap("btnShareTicketByPrint");
                // Tile 1 vanishes asynchronously, and the server's open-orders list no longer
                // holds order 1 either.
                Assert.True(AppSession.P.WaitFor(() => !Tiles(s).Contains(1), System.TimeSpan.FromSeconds(10)));
                Assert.DoesNotContain(s.OpenOrders(), o => (int)o["OrderNumber"] == 1);
            }
        }

        [Fact]
        public void LogOutGoesBackToLogin()
        {
            using (var s = new AppSession())
            {
                s.Login();
                s.Tap("BtnLogOut");
                s.Page<LogInView>();
            }
        }
    
        [Fact]
        public void FilterAndSortOrderTheTilesWhenTheirPanelCloses()
        {
            using (var s = new AppSession())
            {
                s.Login();
                // Each case ticks one sort box and gives the tile order expected after accepting.
                // The seeded three orders come back as 2,1,3, then 2,3,1, then 3,1,2.
                var cases = new[] { ("ChkSortTimeDown", new[] { 2, 1, 3 }), ("ChkSortOrderTypeDown", new[] { 2, 3, 1 }), ("ChkSortTimeUp", new[] { 3, 1, 2 }) };
                foreach (var (box, tiles) in cases)
                {
                    s.Tap("BtnSort");
                    s.Tap(box);
                    s.Tap("BtnSortAcept");
                    Assert.Equal(tiles, Tiles(s));
                }
                s.Tap("BtnFilter");
                s.Tap("ChkFilterToGo");
                // Ticking a filter box changes nothing until BtnFilterAcept is tapped. After that,
                // only orders 3 and 1 stay.
                Assert.Equal(new[] { 3, 1, 2 }, Tiles(s));
                s.Tap("BtnFilterAcept");
                Assert.Equal(new[] { 3, 1 }, Tiles(s));
                s.Tap("BtnFilter");
                s.Tap("ChkFilterAll");
                s.Tap("BtnFilterAcept");
                // After ChkFilterAll is ticked and accepted, the page shows its no-orders text.
                Assert.True(s.Shows("SIN ÓRDENES"));
            }
        }

        [Fact]
        public void TilesFillRowsOfTheConfiguredWidth()
        {
            using (var s = new AppSession())
            {
                // An order width of 2 lays the three orders out as two columns. That gives two
                // rows of height 140, and the third tile starts the second row.
                AppSession.Save("BtnAnchoOrden", "2");
                s.Login();
                var grid = s.Get(() => (s.Find<Grid>("GridOrder").RowDefinitions.Select(r => r.Height.Value).ToArray(), s.Find<Grid>("GridOrder").ColumnDefinitions.Count,
                    s.Find<Grid>("GridOrder").Children.Select(c => (Grid.GetRow(c), Grid.GetColumn(c))).ToArray()));
                Assert.Equal(new[] { 140d, 140d }, grid.Item1);
                Assert.Equal(2, grid.Item2);
                Assert.Equal(new[] { (0, 0), (0, 1), (1, 0) }, grid.Item3);
            }
        }

        [Fact]
        public void ReceiptByMailNeedsValidAddresses()
        {
            using (var s = new AppSession())
            {
                s.Login();
                s.Tap("Orden: 2");
                s.Tap("btnCloseOrder");
                s.Tap("btnShareTicketByEmail");
                s.Page<PopUpAskEmailsToShareTicket>();
                // An empty list is refused first. A list with one bad address is refused with
                // another message. Only when both comma-separated addresses are valid does the
                // order close.
                s.Tap("btnAceptEmailsToShareTicket");
                s.AssertAlert("Favor de capturar al menos un correo válido");
                s.Set("EmailsToShareTicket", "ana@correo.mx, luis");
                s.Tap("btnAceptEmailsToShareTicket");
                s.AssertAlert("Favor de capturar correos válidos");
                s.Set("EmailsToShareTicket", "ana@correo.mx, luis@correo.mx");
                s.Tap("btnAceptEmailsToShareTicket");
                Assert.True(AppSession.P.WaitFor(() => !Tiles(s).Contains(2), System.TimeSpan.FromSeconds(10)));
            }
        }

        [Fact]
        public void TipTakesOnlyAnAmountWithTwoDecimals()
        {
            using (var s = new AppSession())
            {
                s.Login();
                s.Tap("Orden: 1");
                s.Tap("btnPayOrder");
                s.Page<PopUpAskCustomTip>();
                s.Set("ExtraCustomTip", "12.345");
                // 12.345 has three decimals, so the entry refuses it and stays empty.
                Assert.Null(s.Get(() => s.Find<Entry>("ExtraCustomTip").Text));
                s.Tap("btnAceptExtraCustomTip");
                // Accepting the empty entry is refused as a tip not above zero.
                s.AssertAlert("Favor de capturar un monto de propina mayor a cero");
                s.Page<PopUpAskCustomTip>();
                // Recorded alerts are cleared, so the same message asserted again must come from
                // the tap with 0.
                AppSession.P.ClearRecords();
                s.Set("ExtraCustomTip", "0");
                s.Tap("btnAceptExtraCustomTip");
                s.AssertAlert("Favor de capturar un monto de propina mayor a cero");
                s.Page<PopUpAskCustomTip>();
            }
        }
    }
}

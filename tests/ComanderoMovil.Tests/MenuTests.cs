/*
 * Takes orders through the menu page and its cart, then checks both the bound CmmMenuViewModel and
 * what the server holds afterwards. NewTable logs in and opens a table order without filling the
 * persons field. Pick taps tiles by their text, in the order the menu shows them. Send opens the
 * cart, orders, and waits until the menu and the charge popup are both gone. Server reads one open
 * order and counts its detail rows, so tests can compare totals and dish counts before and after a
 * send.
 */
using System;
using System.Linq;
using ComanderoMovil.Models;
using ComanderoMovil.PopUp;
using ComanderoMovil.ViewModels;
using ComanderoMovil.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace ComanderoMovil.Tests
{
    /// <summary>
    /// The menu page and the order cart: choosing dishes and sending them.
    /// </summary>
    public class MenuTests
    {
        /// <summary>
        /// The view model bound to the menu page; its values are read directly instead of from
        /// labels.
        /// </summary>
        static CmmMenuViewModel Menu(AppSession s) => s.Get(() => (CmmMenuViewModel)s.Page<CmmMenuView>().BindingContext);

        /// <summary>
        /// Logs in with the default user and opens a menu for the given table, leaving the persons
        /// field as it is.
        /// </summary>
        static void NewTable(AppSession s, string table)
        {
            s.Login();
            s.Tap("BtnNewOrder");
            s.Set("TxtTableNumber", table);
            s.Tap("BtnNewOrderCreate");
            s.Page<CmmMenuView>();
        }

        /// <summary>Taps the group type, group and dish tiles in turn.</summary>
        static void Pick(AppSession s, params string[] tiles)
        {
            foreach (var tile in tiles)
                s.Tap(tile);
        }

        /// <summary>
        /// Sends the cart and waits up to 30 seconds for the page to move on. Idle then lets any
        /// remaining updates finish before the server is read.
        /// </summary>
        static void Send(AppSession s)
        {
            s.Tap("BtnCart");
            s.Tap("BtnOrdenar");
            Assert.True(AppSession.P.WaitFor(() => !(AppSession.P.TopPage is CmmMenuView) && !(AppSession.P.TopPage is PopChargueView), TimeSpan.FromSeconds(30)));
            s.Idle();
        }

        /// <summary>
        /// Combines the open-orders entry with the length of the detail list for the same order
        /// number.
        /// </summary>
        static JsonOrder Server(AppSession s, int number)
        {
            var order = s.OpenOrders().Single(o => (int)o["OrderNumber"] == number);
            return new JsonOrder { Table = (string)order["TableNumber"], Total = (decimal)order["Total"], Dishes = s.Call("order/GetOrderDetail?orderNumber=" + number + "&operationDate=2026-12-14")["Result"].AsArray().Count };
        }

        class JsonOrder
        {
            public string Table;
            public decimal Total;
            public int Dishes;
        }

        [Fact]
        public void TakeAnOrderWithSizesModifiersAndAnAskedPrice()
        {
            using (var s = new AppSession())
            {
                NewTable(s, "9");
                // A large pepperoni pizza with extra cheese is added. Then the daily dish asks for
                // its price, and 99.5 is entered.
                Pick(s, "Alimentos", "Pizzas", "Pizza Pepperoni", "Grande", "Extra queso", "btnSiguiente", "Regresar", "Cocina", "Platillo del día");
                s.Set("CustomPrice", "99.5");
                s.Tap("Aceptar");
                s.Tap("btnSiguiente");
                var menu = Menu(s);
                // The two lines total 195 and 99.5.
                Assert.Equal(new[] { 195m, 99.5m }, menu.Order.Dishes.Select(d => d.Total));
                s.Tap("BtnCart");
                // The cart total is 294.50. The test accepts either currency formatting.
                Assert.True(s.Shows("Total: ¤294.50") || s.Shows("294.50"));
                // With the server unreachable the send fails with the charge popup's error alert.
                // The cart stays, so a second send with the real URL creates order 5.
                AppSession.Save("URL", "127.0.0.1:1");
                s.Tap("BtnOrdenar");
                s.AssertAlert("PopUpChargueView -> CreateOrder Ocurrió un error.", 30);
                AppSession.Save("URL", s.Url);
                s.Tap("BtnOrdenar");
                s.Page<HomeView>();
                s.Idle();
                var order = Server(s, 5);
                // The server holds table 9, the summed total and both dishes.
                Assert.Equal(("9", 294.5m, 2), (order.Table, order.Total, order.Dishes));
                Assert.True(s.Shows("Orden: 5") || s.Get(() => AppSession.Walk(s.Find<Grid>("GridOrder")).OfType<Label>().Any(l => l.Text == "Orden: 5")));
            }
        }

        [Fact]
        public void AddingToAnOpenOrderSendsOnlyTheNewDish()
        {
            using (var s = new AppSession(device: "CAJA"))
            {
                s.Login();
                var before = Server(s, 1);
                s.Tap("Orden: 1");
                Pick(s, "Bebidas", "Bebidas", "Refresco", "btnSiguiente");
                Send(s);
                var after = Server(s, 1);
                // One soft drink sent to order 1 adds exactly one detail row and 30 to the server
                // total.
                Assert.Equal((before.Dishes + 1, before.Total + 30), (after.Dishes, after.Total));
            }
        }

        [Fact]
        public void CartCommentsModifiesDuplicatesAndDeletesNewDishes()
        {
            using (var s = new AppSession())
            {
                NewTable(s, "9");
                Pick(s, "Alimentos", "Cocina", "Taco al pastor", "btnSiguiente");
                var menu = Menu(s);
                s.Tap("BtnCart");
                s.Choose("Comentario", "Taco al pastor");
                s.Set("TxtNotes", "sin cebolla");
                s.Tap("BtnSaveComment");
                // The comment is stored on the first cart line.
                Assert.Equal("sin cebolla", menu.Order.Dishes[0].Comments);

                s.Choose("Duplicar", "Taco al pastor");
                // Duplicating gives two lines, a total of 50 and a badge of 2.
                Assert.Equal((2, 50d, "2"), (menu.Order.Dishes.Count, menu.Total, menu.BadgeCarText));

                s.Choose("Modificador General", "Taco al pastor");
                s.Tap("Jalapeño");
                // The modifier chosen from the cart is marked as general on the first line.
                Assert.True(menu.Order.Dishes[0].Modifiers.Single().IsGeneralModifier);

                s.Tap("BtnCart");
                s.Choose("Eliminar", "Jalapeño");
                s.Choose("Eliminar", "Taco al pastor");
                // After the modifier and the dish are deleted, the cart is empty with total 0.
                // Sending is then refused.
                Assert.Equal((0, 0d, "0"), (menu.Order.Dishes.Count, menu.Total, menu.BadgeCarText));
                s.Tap("BtnOrdenar");
                s.AssertAlert("La orden no tiene platillos seleccionados");
            }
        }

        [Fact]
        public void DishesAlreadySentCanOnlyBeDuplicated()
        {
            using (var s = new AppSession(device: "CAJA"))
            {
                s.Login();
                s.Tap("Orden: 1");
                var menu = Menu(s);
                s.Tap("BtnCart");
                s.Choose("Duplicar", menu.Order.Dishes[0].Description);
                // A dish already sent offers only Duplicar. Its copy has ConsecutiveId 0, as a new
                // line would.
                Assert.Equal(new[] { "Duplicar" }, AppSession.P.ActionSheets.Last().Buttons);
                Assert.Equal(0, menu.Order.Dishes.Last().ConsecutiveId);
            }
        }

        [Fact]
        public void AnOccupiedTableIsSentAgainToTheTableGiven()
        {
            using (var s = new AppSession())
            {
                NewTable(s, "5");
                Pick(s, "Alimentos", "Cocina", "Taco al pastor", "btnSiguiente");
                s.Tap("BtnCart");
                s.Tap("BtnOrdenar");
                // Table 5 is already taken on the server, so the send is refused. The table number
                // is typed again on the cart and sent.
                s.AssertAlert("La mesa está ocupada", 30);
                s.Set("TxtTableNumber", "15");
                s.Tap("BtnOrdenar");
                s.Page<HomeView>();
                s.Idle();
                // The new order 5 is stored under table 15, the table given after the refusal.
                Assert.Equal("15", Server(s, 5).Table);
            }
        }

        [Fact]
        public void ManagerCodeLetsTheDishInAndWeightPricesIt()
        {
            using (var s = new AppSession())
            {
                NewTable(s, "9");
                Pick(s, "Bebidas", "Bebidas", "Cerveza artesanal");
                // This dish asks for a manager code. 1111 is refused, and 9999 opens the dish.
                s.Page<PopUpAskCode>();
                s.Set("PasswordManager", "1111");
                s.Tap("Aceptar");
                s.AssertAlert("Clave de gerente incorrecta");
                s.Set("PasswordManager", "9999");
                s.Tap("Aceptar");
                var menu = Menu(s);
                Assert.True(menu.DishMode);
                Assert.Equal("Cerveza artesanal", menu.DishName);

                s.Tap("btnAnt");
                Pick(s, "Regresar", "Regresar", "Alimentos", "Cocina", "Arrachera por kilo");
                // Once the weight popup is open, the price per unit is 380. Half a unit gives a
                // line total of 190.
                Assert.Equal(380m, s.Get(() => s.Page<PopUpAskWeight>() != null ? menu.Price1 : 0));
                s.Set("CustomWeight", "0.5");
                s.Tap("Aceptar");
                Assert.Equal(190m, menu.DishTotal);
            }
        }

        [Fact]
        public void SearchFindsADishByName()
        {
            using (var s = new AppSession())
            {
                NewTable(s, "9");
                s.Tap("ImgSearch");
                // Searching in upper case still finds the dish.
                s.Set("SearchEntry", "TACO");
                var menu = Menu(s);
                Assert.Equal("Taco al pastor", menu.SearchResults.Single().Name_Dish);
                s.Tap("Taco al pastor");
                Assert.Equal(("Taco al pastor", true), (menu.DishName, menu.DishMode));
            }
        }

        [Fact]
        public void BackGoesToLoginAndReleasesTheOrder()
        {
            using (var s = new AppSession(device: "CAJA"))
            {
                s.Login();
                s.Tap("Orden: 1");
                s.Page<CmmMenuView>();
                // Opening order 1 moves its server edit mark to 2. Going back to login sets it to
                // 0 again.
                Assert.Equal(2, (int)s.Call("order/GetOrderDetailTT?orderNumber=1&operationDate=2026-12-14")["Result"]);
                AppSession.P.Back();
                s.Page<LogInView>();
                s.Idle();
                Assert.Equal(0, (int)s.Call("order/GetOrderDetailTT?orderNumber=1&operationDate=2026-12-14")["Result"]);
            }
        }

        [Fact]
        public void LevelLimitsAndSizePricesMakeTheLineTotal()
        {
            using (var s = new AppSession())
            {
                NewTable(s, "9");
                Pick(s, "Alimentos", "Pizzas", "Pizza Pepperoni");
                var menu = Menu(s);
                // Before any size is chosen the dish total is 120.
                Assert.Equal(120m, menu.DishTotal);
                s.Tap("btnSinSel");
                s.AssertAlert("Seleccione mínimo 1 modificador(es) en este nivel");
                // Skipping the level with nothing chosen is refused because its minimum is 1. A
                // third modifier is refused because the maximum is 2.
                Pick(s, "Grande", "Extra queso", "Champiñones", "Jalapeño");
                s.AssertAlert("Solo puede elegir 2 modificador(es) en este nivel");
                s.Set("NumQuantity", "2");
                // The large size at 180, plus modifiers of 15 and 10, times quantity 2 gives 410.
                Assert.Equal((180m + 15 + 10) * 2, menu.DishTotal);
                s.Tap("btnSiguiente");
                var line = menu.Order.Dishes.Single();
                Assert.Equal(("Grande", 2, 410m, 2m), (line.SizeName, line.SizeID, line.Total, line.Quantity));
            }
        }

        [Fact]
        public void OnlyNewDishesAreCopiedIntoANewOrder()
        {
            using (var s = new AppSession(device: "CAJA"))
            {
                s.Login();
                s.Tap("Orden: 1");
                Pick(s, "Bebidas", "Bebidas", "Refresco", "btnSiguiente");
                s.Tap("BtnCart");
                var body = new OrderModel();
                // GetOrderDetail fills the request body from the cart. Only the newly added soft
                // drink, dish 301 at 30, goes into it.
                s.Get(() => { ((PopChargueView)PopupNavigation.Instance.PopupStack.Last()).GetOrderDetail(body); return 0; });
                Assert.Equal((301, 30m), (body.Dishes.Single().DishId, body.Dishes.Single().Total));
            }
        }
    
        [Fact]
        public void ATerminalThatLocksAfterEachOperationGoesToLoginAfterASend()
        {
            using (var s = new AppSession())
            {
                // A terminal setting is changed on the server before login.
                s.Call("user/UpdateConfigSystemByTerminalId", new[] { new { Id_Terminal = 1, Id_Configuracion = 77, Valor = "True" } });
                NewTable(s, "9");
                Pick(s, "Alimentos", "Cocina", "Taco al pastor", "btnSiguiente");
                Send(s);
                // After the send the app returns to login, and order 5 is open on the server.
                s.Page<LogInView>();
                Assert.Contains(s.OpenOrders(), o => (int)o["OrderNumber"] == 5);
            }
        }
    }
}

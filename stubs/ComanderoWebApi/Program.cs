// Stands in for the restaurant's back-office Web API, which can't be had here. A small in-memory
// replacement for the routes ComanderoMovil calls under /WebApi/api/: catalogs, terminal and user
// login, permissions and the order work (create, add dishes, editing terminal, payment intent,
// close). Data comes from seed.json (or --seed <path>); orders live in memory while it runs.
// Start: dotnet run --project stubs/ComanderoWebApi -- --urls http://127.0.0.1:5080
// JSON goes out with PascalCase names (the app's Newtonsoft defaults) and is read case-insensitively.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

// Seed data is read once into Db and prepared before any route is mapped. Each route handler runs
// its Db method under one lock on db and returns the result as JSON through Io.J, so requests are
// served one at a time. Nothing is ever written back to the seed file.
var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5080");
var seedPath = new[] { builder.Configuration["seed"], Path.Combine(AppContext.BaseDirectory, "seed.json"),
    Path.Combine(builder.Environment.ContentRootPath, "seed.json") }.FirstOrDefault(p => !string.IsNullOrEmpty(p) && File.Exists(p))
    ?? throw new FileNotFoundException("seed.json not found");
var db = JsonSerializer.Deserialize<Db>(File.ReadAllText(seedPath), Io.J);
db.Prepare();
var app = builder.Build();
var api = app.MapGroup("/WebApi/api");
IResult Run(Func<object> f) { lock (db) return Results.Json(f(), Io.J); }
// Catalogs: bare JSON lists (the app's HttpHelper GETs them).
foreach (var (path, get) in new (string, Func<object>)[] {
    ("GetCatalog", db.Stamps), ("GetGroupTypes", () => db.GroupTypes), ("GetGroups", () => db.Groups), ("GetDishes", () => db.Dishes),
    ("GetLevels", () => db.Levels), ("GetDishModifiers", () => db.DishModifiers), ("GetGroupSizes", () => db.GroupSizes),
    ("GetSizes", () => db.Sizes), ("GetDishScheduleDetails", () => db.DishScheduleDetails), ("GetOrderTypePrices", () => db.OrderTypePrices),
    ("GetEventPrices", () => db.EventPrices), ("GetPrinters", () => db.Printers) })
    api.MapGet("menu/" + path, () => Run(get));
// POST bodies that are a JSON string: device name, password, user id, manager code, "user|order|setting|terminal".
foreach (var (path, f) in new (string, Func<string, Resp>)[] {
    ("user/SelTerminal", db.SelTerminal), ("user/SelUser", db.SelUser), ("user/PermisoGerente", db.ManagerCode),
    ("user/PermisoAbrirCuentasRestaurantes", s => db.Permission(s, u => u.CanOpenTables)),
    ("user/PermisoAbrirCuentasParaLlevar", s => db.Permission(s, u => u.CanOpenToGo)),
    ("user/PermiteEditarOrdenDespuesDePreticket", db.CanEditAfterPreticket) })
    api.MapPost(path, async (HttpRequest r) => { var s = await Io.Text(r); return Run(() => f(s)); });
api.MapPost("user/UpdateConfigSystemByTerminalId", async (HttpRequest r) => { var l = await Io.Body<List<ConfigSystem>>(r); return Run(() => db.UpdateSettings(l)); });
// POST bodies that are an OrderModel.
foreach (var (path, f) in new (string, Func<Order, Resp>)[] { ("order/CreateOrder", db.CreateOrder), ("order/CreateOrderDetail", db.AddDishes),
    ("order/CreatePaymentIntentClipInBackground", db.PaymentIntent), ("sale/CloseOrder", db.CloseOrder) })
    api.MapPost(path, async (HttpRequest r) => { var o = await Io.Body<Order>(r); return Run(() => f(o)); });
// Query routes: the app POSTs them with a null body; GET is accepted too.
string[] getPost = { "GET", "POST" };
api.MapMethods("order/getorders", getPost, (string userid) => Run(() => db.OpenOrders(userid)));
foreach (var (path, f) in new (string, Func<string, string, Resp>)[] { ("GetOrderDetail", db.Detail), ("GetOrderDetailTT", db.EditingTerminal),
    ("HasAssociatedSale", db.HasSale) })
    api.MapMethods("order/" + path, getPost, (string orderNumber, string operationDate) => Run(() => f(orderNumber, operationDate)));
api.MapPost("order/UpdateOrderTT", (string order, string terminal) => Run(() => db.SetEditingTerminal(order, terminal)));
app.Run();

static class Io
{
    public static readonly JsonSerializerOptions J = new()
    {
        PropertyNamingPolicy = null, PropertyNameCaseInsensitive = true, IncludeFields = true,
        NumberHandling = JsonNumberHandling.AllowReadingFromString, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };
    // A JSON string or number body as text; null when the body is empty or not a plain value.
    public static async Task<string> Text(HttpRequest r)
    {
        try { return await JsonNode.ParseAsync(r.Body) is JsonValue v ? v.ToString() : null; } catch (JsonException) { return null; }
    }
    public static async Task<T> Body<T>(HttpRequest r) where T : class
    {
        try { return await JsonSerializer.DeserializeAsync<T>(r.Body, J); } catch (JsonException) { return null; }
    }
    public static bool On(string v) => v != null && (v.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) || v.Trim() == "1");
    public static string Bool(bool b) => b ? "true" : "false";
}

// Result is never null; booleans go out as the text "true"/"false", since the app parses Result.ToString()
// and Newtonsoft's JsonConvert.DeserializeObject<bool> fails on the "True" a JSON bool turns into.
record Resp(bool IsSuccess, string Message, object Result, DateTime OperationDate);
record ConfigSystem(int Id_Terminal, int Id_Configuracion, string Valor);
record SyncCatalog(string Catalog, DateTime LastCatalog, int Rows);
record Printer(string Name, bool Status);
record GroupType(int Id, string Name);
record Group(int Id, string Name, int GroupTypeId, bool IsExpanded);
record Level(int Id, int DishId, int Number, int Minimum, int Maximum);
record GroupSize(int Id, int GroupId, int SizeId, int Order);
record Size(int Id, string Name);
record DishScheduleDetail(int Id, int DishId);
record OrderTypePrice(int Id, int DishId, int OrderTypeId, decimal Price);
record EventPrice(int Id, int DishId, decimal Price);
record Dish(int Id, string Name, int Type, int GroupId, decimal Price1, decimal Price2, decimal Price3, decimal Price4, decimal Price5,
    int Order, string Color, bool AskWeight, bool AskCode, bool AskPrice, string GroupName);
record DishModifier(int Id, int ModifierId, int DishId, int LevelNumber, string Name, decimal Price, int min, int max, int Quantity);
record User(int Id, string Name, string Password, bool IsManager, bool CanOpenTables, bool CanOpenToGo, bool CanEditAfterPreticket);
record Terminal(int Id, string DeviceName, Dictionary<int, string> Settings) // Id_Configuracion -> Valor (96 = Tiempos)
{
    public string Get(int id) => Settings.TryGetValue(id, out var v) ? v ?? "" : "";
}
#pragma warning disable CS0649 // fields are filled by System.Text.Json
// The app's ModifierOrderModel, DishOrderModel, DetailTicketShareOptionModel and OrderModel (public fields).
class Modifier { public int ModifierId, DishId, Chair; public decimal Quantity, Price; public string Description; public bool IsGeneralModifier; }
class Line
{
    public int Id, DishId, ConsecutiveId, Chair, SizeID, Time; public decimal Quantity, Total; public bool IsOnlyOneSize;
    public string Description, Size, SizeName, Comments; public List<Modifier> Modifiers = new();
}
class ShareOption { public int CompanderoPrintTypeSelected; public string PrinterSelected, EmailsToShare; }
class Order
{
    public int OrderNumber, Persons, OrderTypeId, WaiterId, TerminalId, Status, LoggedUserId; public DateTime OperationDate, OpenedDate;
    public string TableNumber, CustomerName, Tower, DeviceNameFromRequest; public decimal Total, Subtotal, IVA, IEPS, ExtraCustomTip;
    public bool Printed, IsExtraCustomTip; // Printed: the pre-ticket was printed
    public List<Line> Dishes = new(); public ShareOption DetailTicketShareOption;
    [JsonIgnore] public int EditingTerminal; [JsonIgnore] public bool Closed, HasSale; [JsonIgnore] public string PaymentIntentId; [JsonIgnore] public decimal PaymentAmount;
    public Order Header() { var c = (Order)MemberwiseClone(); c.Dishes = new(); return c; }
}

class Db
{
    public DateTime BusinessDate; public string Version; public Dictionary<string, DateTime> CatalogStamps = new();
    public List<User> Users = new(); public List<Terminal> Terminals = new(); public List<Printer> Printers = new();
    public List<GroupType> GroupTypes = new(); public List<Group> Groups = new(); public List<Dish> Dishes = new(); public List<Level> Levels = new();
    public List<DishModifier> DishModifiers = new(); public List<GroupSize> GroupSizes = new(); public List<Size> Sizes = new();
    public List<DishScheduleDetail> DishScheduleDetails = new(); public List<OrderTypePrice> OrderTypePrices = new();
    public List<EventPrice> EventPrices = new(); public List<Order> Orders = new();
    int intents;
    Resp Ok(object result, string msg = "") => new(true, msg, result, BusinessDate);
    Resp No(string msg) => new(false, msg, "", BusinessDate);
    Terminal TerminalNamed(string name) => Terminals.FirstOrDefault(t => string.Equals(t.DeviceName, name?.Trim(), StringComparison.OrdinalIgnoreCase));
    User UserById(string id) => Users.FirstOrDefault(u => u.Id.ToString() == id?.Trim());

    // Prices and numbers the seed orders' dishes by the same rules as CreateOrder.
    public void Prepare()
    {
        if (BusinessDate == default) BusinessDate = DateTime.Today;
        foreach (var o in Orders)
        {
            if (o.OperationDate == default) o.OperationDate = BusinessDate;
            var lines = o.Dishes; o.Dishes = new();
            if (AddLines(o, lines) is { } err) throw new InvalidDataException($"seed order {o.OrderNumber}: {err}");
        }
    }

    // Rows: the row count behind each stamp (Evento, ListaPrecios and ListaPreciosDetalle all feed the event prices).
    public object Stamps() => new (string, int)[] { ("TipoGrupo", GroupTypes.Count), ("Grupo", Groups.Count), ("Platillo", Dishes.Count),
        ("ModificadorPlatillo", DishModifiers.Count), ("ModificadorRequerido", Levels.Count), ("GrupoTamano", GroupSizes.Count),
        ("Tamanos", Sizes.Count), ("DetalleHorarioDePlatillo", DishScheduleDetails.Count), ("PrecioTipoOrden", OrderTypePrices.Count),
        ("Evento", EventPrices.Count), ("ListaPrecios", EventPrices.Count), ("ListaPreciosDetalle", EventPrices.Count) }
        .Select(c => new SyncCatalog(c.Item1, CatalogStamps.GetValueOrDefault(c.Item1, BusinessDate), c.Item2)).ToList();

    public Resp SelTerminal(string device) => string.IsNullOrWhiteSpace(device) ? No("Asigne el nombre del dispositivo")
        : TerminalNamed(device) is not { } t ? No($"El dispositivo '{device}' no está registrado como terminal")
        : Ok(new { Terminal = t.Id, Version, Tiempos = Io.On(t.Get(96)) ? "True" : "False",
            ListConfigSystem = t.Settings.OrderBy(s => s.Key).Select(s => new ConfigSystem(t.Id, s.Key, s.Value ?? "")).ToList() });

    public Resp SelUser(string password) => Users.FirstOrDefault(u => !string.IsNullOrEmpty(password) && u.Password == password) is { } u
        ? Ok(new { u.Id, u.Name }) : No("Contraseña incorrecta");

    // Every entry must name a known terminal; the values hold for the next SelTerminal (96 is Tiempos).
    public Resp UpdateSettings(List<ConfigSystem> list)
    {
        if (list == null || list.Count == 0) return No("No se recibieron configuraciones");
        if (list.FirstOrDefault(c => Terminals.All(t => t.Id != c.Id_Terminal)) is { } bad) return No($"La terminal {bad.Id_Terminal} no existe");
        foreach (var c in list) Terminals.First(t => t.Id == c.Id_Terminal).Settings[c.Id_Configuracion] = c.Valor ?? "";
        return Ok(list.Count);
    }

    public Resp Permission(string userId, Func<User, bool> flag) => UserById(userId) is { } u ? Ok(Io.Bool(flag(u))) : No("Usuario desconocido");

    public Resp ManagerCode(string code) =>
        Users.Any(u => u.IsManager && !string.IsNullOrEmpty(code) && u.Password == code) ? Ok(Io.Bool(true)) : No("Clave de gerente incorrecta");

    // "userId|orderNumber|settingId|terminal": Result "" allows editing, else the name of the app's text.
    public Resp CanEditAfterPreticket(string body)
    {
        var p = body?.Split('|');
        if (p?.Length != 4 || !int.TryParse(p[1], out var n) || !int.TryParse(p[2], out var setting)) return No("Solicitud inválida");
        if (UserById(p[0]) is not { } u) return No("Usuario desconocido");
        if (Orders.FirstOrDefault(o => o.OrderNumber == n) is not { } o) return No($"La orden {n} no existe");
        if (Terminals.FirstOrDefault(t => t.Id.ToString() == p[3].Trim()) is not { } t) return No($"La terminal {p[3]} no existe");
        return Ok(!o.Printed ? "" : !Io.On(t.Get(setting)) ? "MsgErrorConfigPreticket1" : u.CanEditAfterPreticket ? "" : "MsgErrorConfigPreticket2");
    }

    public Resp OpenOrders(string userId) => UserById(userId) is not { } u ? No("Usuario desconocido")
        : Ok(Orders.Where(o => !o.Closed && o.WaiterId == u.Id).OrderBy(o => o.OpenedDate).Select(o => o.Header()).ToList());

    // An order by number; a given operation date ("2026-3-9" or zero-padded) must be the order's.
    Order Find(string number, string date, out string err)
    {
        DateTime d = default; err = null;
        if (!int.TryParse(number?.Trim(), out var n)) err = "Número de orden inválido";
        else if (!string.IsNullOrWhiteSpace(date) && !DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
            err = "Fecha de operación inválida";
        var o = err != null ? null : Orders.FirstOrDefault(x => x.OrderNumber == n && (d == default || x.OperationDate.Date == d.Date));
        if (o == null) err ??= $"La orden {n} no existe";
        return o;
    }
    public Resp Detail(string n, string d) => Find(n, d, out var e) is { } o ? Ok(o.Dishes) : No(e);
    public Resp EditingTerminal(string n, string d) => Find(n, d, out var e) is { } o ? Ok(o.EditingTerminal) : No(e);
    public Resp HasSale(string n, string d) => Find(n, d, out var e) is { } o ? Ok(Io.Bool(o.HasSale)) : No(e);

    // terminal > 0 takes the order for editing (refused while another terminal holds it); 0 releases it.
    public Resp SetEditingTerminal(string order, string terminal)
    {
        if (Find(order, null, out var e) is not { } o) return No(e);
        if (o.Closed) return No($"La orden {o.OrderNumber} ya está cerrada");
        if (!int.TryParse(terminal?.Trim(), out var t) || t < 0 || (t > 0 && Terminals.All(x => x.Id != t))) return No("Terminal inválida");
        if (t > 0 && o.EditingTerminal != 0 && o.EditingTerminal != t) return No("La orden está siendo editada actualmente.");
        o.EditingTerminal = t;
        return Ok(t);
    }

    // A line's total: the Total the app sent when > 0 (it holds a captured price and the modifiers), else the
    // catalog price of its size (PriceN is the Nth size of the dish's group; an order-type price replaces a
    // one-size dish's price) plus each modifier's catalog price x its quantity (at least 1), x Quantity (kilos
    // for AskWeight dishes).
    // Each level's Minimum..Maximum is enforced. Prices include 16% IVA: Subtotal = Total / 1.16.
    string PriceLine(Order o, Line l)
    {
        if (Dishes.FirstOrDefault(x => x.Id == l.DishId) is not { } d) return $"El platillo {l.DishId} no existe";
        if (l.Quantity <= 0) return $"Cantidad inválida para {d.Name}";
        var sizes = GroupSizes.Where(g => g.GroupId == d.GroupId).OrderBy(g => g.Order).ToList();
        var i = sizes.Count > 1 ? sizes.FindIndex(g => g.SizeId == l.SizeID) : 0;
        if (i < 0) return $"Seleccione un tamaño válido para {d.Name}";
        var unit = new[] { d.Price1, d.Price2, d.Price3, d.Price4, d.Price5 }[Math.Min(i, 4)];
        if (sizes.Count <= 1 && OrderTypePrices.FirstOrDefault(p => p.DishId == d.Id && p.OrderTypeId == o.OrderTypeId) is { } tp) unit = tp.Price;
        decimal mods = 0;
        foreach (var m in l.Modifiers ??= new())
        {
            var dm = DishModifiers.FirstOrDefault(x => x.DishId == d.Id && x.ModifierId == m.ModifierId);
            if (dm == null && !m.IsGeneralModifier) return $"El modificador {m.ModifierId} no corresponde a {d.Name}";
            m.DishId = d.Id; m.Chair = l.Chair; m.Price = dm?.Price ?? m.Price;
            if (string.IsNullOrEmpty(m.Description)) m.Description = dm?.Name ?? "";
            if (m.Quantity <= 0) m.Quantity = 1;
            mods += m.Price * m.Quantity;
        }
        foreach (var lv in Levels.Where(x => x.DishId == d.Id))
            if (l.Modifiers.Count(m => DishModifiers.Any(x => x.DishId == d.Id && x.ModifierId == m.ModifierId && x.LevelNumber == lv.Number)) is var c
                && (c < lv.Minimum || c > lv.Maximum)) return $"{d.Name}: elija de {lv.Minimum} a {lv.Maximum} modificadores del nivel {lv.Number}";
        l.SizeID = sizes.Count > 0 ? sizes[i].SizeId : 0;
        l.SizeName = Sizes.FirstOrDefault(s => s.Id == l.SizeID)?.Name ?? "";
        if (string.IsNullOrEmpty(l.Size)) l.Size = l.SizeName;
        l.IsOnlyOneSize = sizes.Count <= 1;
        if (string.IsNullOrWhiteSpace(l.Description)) l.Description = d.Name;
        l.Total = Math.Round(l.Total > 0 ? l.Total : (unit + mods) * l.Quantity, 2);
        return null;
    }

    // Prices every line first (all or nothing), then numbers them after the order's last line.
    string AddLines(Order o, List<Line> lines)
    {
        if (lines.Select(l => PriceLine(o, l)).FirstOrDefault(e => e != null) is { } err) return err;
        var next = o.Dishes.Select(x => x.ConsecutiveId).DefaultIfEmpty(0).Max();
        foreach (var l in lines) { l.ConsecutiveId = l.Id = ++next; o.Dishes.Add(l); }
        o.Total = o.Dishes.Sum(x => x.Total);
        o.Subtotal = Math.Round(o.Total / 1.16m, 2);
        o.IVA = o.Total - o.Subtotal;
        return null;
    }

    public Resp CreateOrder(Order o)
    {
        if (o == null) return No("Solicitud inválida");
        if (Users.FirstOrDefault(x => x.Id == o.WaiterId) is not { } u) return No("Mesero desconocido");
        if (Terminals.All(t => t.Id != o.TerminalId)) return No($"La terminal {o.TerminalId} no existe");
        var table = o.TableNumber?.Trim();
        if (o.OrderTypeId == 0)
        {
            if (!u.CanOpenTables) return No("Lo sentimos pero usted no tiene permiso para abrir una mesa");
            if (string.IsNullOrEmpty(table) || table == "-1" || table == "0") return No("Capture el número de mesa");
            if (Orders.Any(x => !x.Closed && x.OrderTypeId == 0 && x.TableNumber == table)) return No("La mesa está ocupada");
        }
        else if (o.OrderTypeId != 1) return No("Tipo de orden inválido");
        else if (!u.CanOpenToGo) return No("Lo sentimos pero usted no tiene permiso para abrir una cuenta para llevar");
        if (o.Dishes is not { Count: > 0 } lines) return No("La orden no tiene platillos seleccionados");
        o.Dishes = new();
        if (AddLines(o, lines) is { } err) return No(err);
        var now = DateTime.Now;
        o.OrderNumber = Orders.Select(x => x.OrderNumber).DefaultIfEmpty(0).Max() + 1;
        o.OperationDate = BusinessDate;
        o.OpenedDate = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond);
        o.TableNumber = o.OrderTypeId == 0 ? table : "-1";
        o.Persons = Math.Max(o.Persons, 1);
        o.Printed = o.IsExtraCustomTip = false; o.ExtraCustomTip = 0; o.DeviceNameFromRequest = null; o.LoggedUserId = 0; o.DetailTicketShareOption = null;
        Orders.Add(o);
        return Ok(o, $"Orden {o.OrderNumber} creada");
    }

    // The app sends the whole current order; only its lines with ConsecutiveId <= 0 are new.
    public Resp AddDishes(Order body)
    {
        if (Open(body, false, out var err) is not { } o) return No(err);
        if (o.HasSale) return No("Lo sentimos pero no puede editar esta orden pues ya tiene venta asociada.");
        var lines = (body.Dishes ?? new()).Where(l => l.ConsecutiveId <= 0).ToList();
        if (lines.Count == 0) return No("La orden no tiene platillos nuevos");
        return AddLines(o, lines) is { } e ? No(e) : Ok(o, $"Se agregaron {lines.Count} platillos a la orden {o.OrderNumber}");
    }

    Order Open(Order body, bool needUser, out string err)
    {
        var o = body == null ? null : Orders.FirstOrDefault(x => x.OrderNumber == body.OrderNumber);
        err = body == null ? "Solicitud inválida" : o == null ? $"La orden {body.OrderNumber} no existe" : o.Closed ? $"La orden {o.OrderNumber} ya está cerrada"
            : needUser && Users.All(u => u.Id != body.LoggedUserId) ? "Usuario desconocido" : null;
        return err == null ? o : null;
    }

    // Needs the terminal's bank serial (1514); with tip capture (1603) on, the custom tip is asked first.
    public Resp PaymentIntent(Order body)
    {
        if (Open(body, true, out var err) is not { } o) return No(err);
        if (o.HasSale) return No("La orden ya tiene venta asociada");
        if (TerminalNamed(body.DeviceNameFromRequest) is not { } t) return No($"El dispositivo '{body.DeviceNameFromRequest}' no está registrado como terminal");
        var serial = t.Get(1514).Trim();
        if (serial == "") return No("La terminal no tiene una terminal bancaria configurada");
        if (!body.IsExtraCustomTip && Io.On(t.Get(1603))) return No("ALLOWEXTRACUSTOMTIP|¿Desea agregar una propina adicional?");
        if (body.IsExtraCustomTip && body.ExtraCustomTip <= 0) return No("Favor de capturar un monto de propina mayor a cero");
        o.PaymentIntentId = $"PI-{o.OrderNumber}-{++intents}";
        o.PaymentAmount = o.Total + (body.IsExtraCustomTip ? body.ExtraCustomTip : 0);
        return Ok(o.PaymentIntentId, $"Cobro de {o.PaymentAmount:0.00} enviado a la terminal {serial}");
    }

    // 1 print (an active printer), 2 mail (valid addresses split by ';' or ','), 3 no ticket. Closing records the sale.
    public Resp CloseOrder(Order body)
    {
        if (Open(body, true, out var err) is not { } o) return No(err);
        var s = body.DetailTicketShareOption;
        var mails = (s?.EmailsToShare ?? "").Split(';', ',').Select(x => x.Trim()).Where(x => x != "").ToList();
        var printer = Printers.FirstOrDefault(x => x.Status && string.Equals(x.Name, s?.PrinterSelected?.Trim(), StringComparison.OrdinalIgnoreCase));
        string how;
        switch (s?.CompanderoPrintTypeSelected)
        {
            case 1 when string.IsNullOrWhiteSpace(s.PrinterSelected): return No("Debe seleccionar una impresora");
            case 1 when printer == null: return No($"La impresora {s.PrinterSelected} no está disponible");
            case 1: how = "ticket impreso en " + printer.Name; break;
            case 2 when mails.Count == 0: return No("Favor de capturar al menos un correo válido");
            case 2 when mails.FirstOrDefault(m => m.IndexOf('@') < 1 || m.IndexOf('.', m.IndexOf('@')) < 0 || m.EndsWith('.')) is { } bad:
                return No($"Correo inválido: {bad}");
            case 2: how = "ticket enviado a " + string.Join(", ", mails); break;
            case 3: how = "sin ticket"; break;
            default: return No("Seleccione cómo compartir el ticket");
        }
        o.Closed = o.HasSale = true; o.EditingTerminal = 0; o.LoggedUserId = body.LoggedUserId; o.DetailTicketShareOption = s;
        return Ok(o.OrderNumber, $"Orden {o.OrderNumber} cerrada, {how}");
    }
}

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ComanderoMovil.Models
{
    public class TextResource
    {
        /// <summary>
        /// Entries are told apart only by their Name string, and a List does not enforce unique
        /// names: the constructor adds an entry with an empty name and two entries both named
        /// "Name".
        /// </summary>
        public List<ItemText> Texts;
        /// <summary>
        /// Separate from Texts; the constructor puts a single entry in it.
        /// </summary>
        public List<ItemText> TextsVersion;

        /// <summary>
        /// Order of the Add calls sets list order, and the comment lines only group entries by
        /// screen.
        /// </summary>
        public TextResource()
        {
            Texts = new List<ItemText>();
            TextsVersion = new List<ItemText>();

            //General
            Texts.Add(new ItemText { Text = "", Name = "" });
            Texts.Add(new ItemText { Name = "MsgUsrEr", Text = "Usuario Incorrecto" });
            Texts.Add(new ItemText { Name = "MsgNoUserEr", Text = "Ingrese una Contraseña" });
            Texts.Add(new ItemText { Name = "MsgServEr", Text = "Mensaje" });
            Texts.Add(new ItemText { Name = "MsgNewOrderTable", Text = "Ingrese un numero de mesa valido" });
            Texts.Add(new ItemText { Name = "MsgNewOrderChair", Text = "Ingrese por lo menos una persona" });
            Texts.Add(new ItemText { Name = "MsgNoAllowNewOrderToGo", Text = "Lo sentimos pero usted no tiene permiso para abrir una cuenta para llevar" });
            Texts.Add(new ItemText { Name = "MsgNoAllowNewOrder", Text = "Lo sentimos pero usted no tiene permiso para abrir una mesa" });

            //Home
            Texts.Add(new ItemText { Name = "EntPass", Text = "Contraseña" });
            Texts.Add(new ItemText { Name = "LblForPass", Text = "¿Olvidaste tu contraseña?" });
            Texts.Add(new ItemText { Name = "BtnAccess", Text = "Entrar" });

            //Settings
            Texts.Add(new ItemText { Name = "LblTitConf", Text = "Configuración" });
            Texts.Add(new ItemText { Name = "LblTitUrl", Text = "Configurar URL" });
            Texts.Add(new ItemText { Name = "LblURL", Text = "URL" });
            Texts.Add(new ItemText { Name = "LblService", Text = "Servicio" });
            // GetURL joins the Server value straight after the URL value with no separator, so a
            // value shaped like this one supplies both the slash after the host and the slash
            // before the route.
            Texts.Add(new ItemText { Name = "TxtService", Text = "/WebApi/api/" });
            // Holds only the start of an address, not a complete host.
            Texts.Add(new ItemText { Name = "TxtUrl", Text = "192.168." });

            Texts.Add(new ItemText { Name = "LblSecOther", Text = "Otros" });
            Texts.Add(new ItemText { Name = "LblLockComandero", Text = "Bloquear Comandero" });
            Texts.Add(new ItemText { Name = "LblTime", Text = "Tiempos" });
            Texts.Add(new ItemText { Name = "LblAllowCustomerNameTableOrder", Text = "Capturar Cliente en Orden (Mesa)" });
            Texts.Add(new ItemText { Name = "LblPrintCommandWhenClosingOnOrdersToGo", Text = "Imprimir comanda al cerrar la cuenta en órdenes para llevar" });
            Texts.Add(new ItemText { Name = "LblPrinterForPaidReceipt", Text = "Impresora Ticket de pagado" });
            Texts.Add(new ItemText { Name = "LblSync", Text = "Sincronizar" });

            Texts.Add(new ItemText { Name = "LblTerminalClip", Text = "Terminal Clip" });
            Texts.Add(new ItemText { Name = "LblSNBankTerminalClip", Text = "Número de Serie" });
            Texts.Add(new ItemText { Name = "LblIsTipEnabled", Text = "Activar captura de propina" });
            Texts.Add(new ItemText { Name = "LblIsDccEnabled", Text = "Activar conversión dinámica de moneda" });
            Texts.Add(new ItemText { Name = "LblIsAutoReturnEnabled", Text = "Activar retorno automático (ocultar botón terminar)" });
            Texts.Add(new ItemText { Name = "LblIsShareEnabled", Text = "Activar opciones para compartir recibo" });
            Texts.Add(new ItemText { Name = "LblIsAutoPrintReceiptEnabled", Text = "Activar impresión automática de voucher" });
            Texts.Add(new ItemText { Name = "LblIsSplitPaymentEnabled", Text = "Activar dividir cuenta en terminal" });

            Texts.Add(new ItemText { Name = "BtnSave", Text = "Guardar" });

            //Orders
            Texts.Add(new ItemText { Name = "LblTitHome", Text = "Órdenes Abiertas" });

            // Header and body text, grouped here with the orders list.
            Texts.Add(new ItemText { Name = "LblHeader", Text = "SIN ÓRDENES" });
            Texts.Add(new ItemText { Name = "LblContent", Text = "Sin órdenes abiertas por el momento" });

            // Filter and sort panels each have their own accept button text, although both read
            // "Aceptar".
            Texts.Add(new ItemText { Name = "LblFilterTitle", Text = "Filtrar" });
            Texts.Add(new ItemText { Name = "ChkFilterAll", Text = "Todas" });
            Texts.Add(new ItemText { Name = "ChkFilterNewTable", Text = "Mesas" });
            Texts.Add(new ItemText { Name = "ChkFilterToGo", Text = "Llevar" });
            Texts.Add(new ItemText { Name = "BtnFilterAcept", Text = "Aceptar" });

            Texts.Add(new ItemText { Name = "LblSortTitle", Text = "Ordenar" });
            Texts.Add(new ItemText { Name = "ChkSortTimeUp", Text = "Hora Ascendente" });
            Texts.Add(new ItemText { Name = "ChkSortTimeDown", Text = "Hora Descendente" });
            Texts.Add(new ItemText { Name = "ChkSortOrderTypeUp", Text = "Tipo Orden Ascendente" });
            Texts.Add(new ItemText { Name = "ChkSortOrderTypeDown", Text = "Tipo Orden Descendente" });
            Texts.Add(new ItemText { Name = "BtnSortAcept", Text = "Aceptar" });

            //NewOrder
            Texts.Add(new ItemText { Name = "LblNewTable", Text = "Para comer aquí" });
            Texts.Add(new ItemText { Name = "LblToGo", Text = "Para llevar" });
            Texts.Add(new ItemText { Name = "LblNewOrderTable", Text = "# Mesa" }); //Mesa
            Texts.Add(new ItemText { Name = "LblNewOrderChair", Text = "# Personas" }); //Cantidad : Silla
            // Same text as LblNewTable, kept under a separate name.
            Texts.Add(new ItemText { Name = "LblTitleNewOrder", Text = "Para comer aquí" });
            Texts.Add(new ItemText { Name = "BtnNewOrderCreate", Text = "Comenzar" });
            Texts.Add(new ItemText { Name = "BtnNewOrderCancel", Text = "Cancelar" });

            //OrderDetail
            Texts.Add(new ItemText { Name = "LblTitMenu", Text = "Menú" });
            //autorizacion
            Texts.Add(new ItemText { Name = "Name", Text = "" });
            Texts.Add(new ItemText { Name = "Name", Text = "" });

            // The two preticket messages differ in what they blame: the first the terminal's
            // configuration, the second the user's permission.
            Texts.Add(new ItemText { Name = "MsgErrorConfigPreticket1", Text = "Su terminal no cuenta con la configuración para editar la orden después de imprimir preticket" });
            Texts.Add(new ItemText { Name = "MsgErrorConfigPreticket2", Text = "Usted no cuenta con permiso para editar la orden después de imprimir preticket" });

            TextsVersion.Add(new ItemText { Name = "ImgPrint", Text = "1.2" });
        }

        /// <summary>
        /// The model code picks the route: codes 1 to 26 and 28 to 31 are mapped, and any other
        /// code, such as 27 or 0, returns an empty string.
        /// </summary>
        public async Task<string> GetURL(int model)
        {
            string _url;
            // Both configuration entries are read before the switch, even for a code that maps to
            // nothing; if either lookup returns null, the first mapped case throws when it reads
            // Value.
            ConfigModel confUrl = await App.DataManager.GetAllKeyConfigbyKeyAsync("URL");
            ConfigModel server = await App.DataManager.GetAllKeyConfigbyKeyAsync("Server");

            string urlbase = "http://";
            switch (model)
            {
                case 1:
                    _url = urlbase + confUrl.Value + server.Value + "order/CreateOrder";
                    break;
                case 17:
                    // Ends with "order=", so the order value must be appended to the returned
                    // string.
                    _url = urlbase + confUrl.Value + server.Value + "order/UpdateOrderTT?order=";
                    break;
                case 15:
                    _url = urlbase + confUrl.Value + server.Value + "order/CreateOrderDetail";
                    break;
                case 2:
                    _url = urlbase + confUrl.Value + server.Value + "menu/getmenu";
                    break;
                case 3:
                    _url = urlbase + confUrl.Value + server.Value + "user/SelUser";
                    break;
                case 4:
                    _url = urlbase + confUrl.Value + server.Value + "menu/GetGroupTypes";
                    break;
                case 5:
                    _url = urlbase + confUrl.Value + server.Value + "menu/GetGroups";
                    break;
                case 6:
                    _url = urlbase + confUrl.Value + server.Value + "menu/GetDishes";
                    break;
                case 7:
                    _url = urlbase + confUrl.Value + server.Value + "menu/GetLevels";
                    break;
                case 8:
                    _url = urlbase + confUrl.Value + server.Value + "menu/GetDishModifiers";
                    break;
                case 9:
                    _url = urlbase + confUrl.Value + server.Value + "menu/GetGroupSizes";
                    break;
                case 10:
                    _url = urlbase + confUrl.Value + server.Value + "menu/GetSizes";
                    break;
                case 11:
                    _url = urlbase + confUrl.Value + server.Value + "menu/GetCatalog";
                    break;
                case 24:
                    _url = urlbase + confUrl.Value + server.Value + "menu/GetDishScheduleDetails";
                    break;
                case 25:
                    _url = urlbase + confUrl.Value + server.Value + "menu/GetOrderTypePrices";
                    break;
                case 26:
                    _url = urlbase + confUrl.Value + server.Value + "menu/GetEventPrices";
                    break;
                case 31:
                    _url = urlbase + confUrl.Value + server.Value + "menu/GetPrinters";
                    break;
                case 12:
                    // Holds a {0} placeholder that must be filled, for example with string.Format,
                    // before the request is sent.
                    _url = urlbase + confUrl.Value + server.Value + "order/getorders?userid={0}";
                    break;
                case 13:
                    // Ends with "orderNumber=", so the number is appended after it.
                    _url = urlbase + confUrl.Value + server.Value + "order/GetOrderDetail?orderNumber=";
                    break;
                case 16:
                    // Same shape as code 13, against a different action.
                    _url = urlbase + confUrl.Value + server.Value + "order/GetOrderDetailTT?orderNumber=";
                    break;
                case 14:
                    _url = urlbase + confUrl.Value + server.Value + "user/SelTerminal";
                    break;
                case 18:
                    _url = urlbase + confUrl.Value + server.Value + "user/GetTiempo";
                    break;
                case 19:
                    _url = urlbase + confUrl.Value + server.Value + "user/PermisoGerente";
                    break;
                case 20:
                    _url = urlbase + confUrl.Value + server.Value + "user/PermiteEditarOrdenDespuesDePreticket";
                    break;
                case 21:
                    _url = urlbase + confUrl.Value + server.Value + "user/UpdateConfigSystemByTerminalId";
                    break;
                case 22:
                    _url = urlbase + confUrl.Value + server.Value + "user/PermisoAbrirCuentasParaLlevar";
                    break;
                case 23:
                    _url = urlbase + confUrl.Value + server.Value + "user/PermisoAbrirCuentasRestaurantes";
                    break;
                case 28:
                    // Needs two values formatted in: {0} for the order number and {1} for the
                    // operation date.
                    _url = urlbase + confUrl.Value + server.Value + "order/HasAssociatedSale?orderNumber={0}&operationDate={1}";
                    break;
                case 29:
                    _url = urlbase + confUrl.Value + server.Value + "order/CreatePaymentIntentClipInBackground";
                    break;
                case 30:
                    _url = urlbase + confUrl.Value + server.Value + "sale/CloseOrder";
                    break;
                default:
                    // An empty result, not an exception, marks an unknown code, so callers must
                    // check for it before building a request.
                    _url = "";
                    break;
            }

            return _url;
        }
    }
}

using System;
using System.Collections.ObjectModel;

namespace ComanderoMovil.ViewModels
{
    /// <summary>
    /// One step of the catalog sync shown on the Config screen: the texts of its three spans.
    /// </summary>
    public class SyncInfo
    {
        /// <summary>Name of the catalog shown in the step's title span.</summary>
        public string Title { get; set; }
        /// <summary>The catalog's name on the server, shown in the status span.</summary>
        public string StatusText { get; set; }
        /// <summary>Date of the sync run, shown in the date span.</summary>
        public string Date { get; set; }
    }

    /// <summary>
    /// Items of the sync step bar: the ten catalogs MenuRepository.GetMenu reports with
    /// NextCatalog(0..9), in that order.
    /// </summary>
    public class SyncViewModel
    {
        public ObservableCollection<SyncInfo> SyncInfoCollection { get; } = new ObservableCollection<SyncInfo>();

        /// <summary>
        /// Fills the collection with the ten steps; calling it again replaces them.
        /// </summary>
        public void PopulateSyncDetails()
        {
            string date = DateTime.Now.ToString("dd/MM/yyyy");
            SyncInfoCollection.Clear();
            Add("Tipos de grupo", "TipoGrupo", date);
            Add("Grupos", "Grupo", date);
            Add("Platillos", "Platillo", date);
            Add("Niveles de modificadores", "ModificadorRequerido", date);
            Add("Modificadores de platillos", "ModificadorPlatillo", date);
            Add("Grupos de tamaños", "GrupoTamano", date);
            Add("Tamaños", "Tamanos", date);
            Add("Horarios de platillos", "DetalleHorarioDePlatillo", date);
            Add("Precios por tipo de orden", "PrecioTipoOrden", date);
            Add("Eventos y listas de precios", "Evento", date);
        }

        void Add(string title, string statusText, string date)
        {
            SyncInfoCollection.Add(new SyncInfo { Title = title, StatusText = statusText, Date = date });
        }
    }
}

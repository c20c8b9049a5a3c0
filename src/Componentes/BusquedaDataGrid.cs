namespace Dalrazo.Blazor.Componentes;

/// <summary>
/// What PreSearchFunc found for a text: an unused column, or else an unused filter.
/// </summary>
public class BusquedaDataGrid<T>
{
    public InfoColumna<T>? DataGridColumn { get; set; }

    public InfoFiltro<T>? DataGridFilter { get; set; }
}

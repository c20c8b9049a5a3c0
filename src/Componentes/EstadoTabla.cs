using MudBlazor;

namespace Dalrazo.Blazor.Componentes;

public class EstadoTabla
{
    /// <summary>
    /// One-based, as passed to CargaDeDatos; reset to 0 whenever filters, searches or the page size
    /// change.
    /// </summary>
    public int Pagina { get; set; }

    public int ElementosPagina { get; set; }

    /// <summary>
    /// Null means no sorting; it is always cleared together with the direction.
    /// </summary>
    public string? NombreColumnaOrdenacion { get; set; }

    public SortDirection DireccionOrdenacion { get; set; }

    public List<EstadoBusqueda> EstadoBusquedas { get; set; } = new();

    public List<EstadoFiltro> EstadoFiltros { get; set; } = new();
}

using Dalrazo.Core.Filtros;

namespace Dalrazo.Blazor.Componentes;

public class EstadoBusqueda
{
    public TipoBusqueda TipoBusqueda { get; set; }

    /// <summary>
    /// Null, like NombreColumna, for a search on the whole row.
    /// </summary>
    public string? EtiquetaColumna { get; set; }

    public string? NombreColumna { get; set; }

    public string? Busqueda { get; set; }

    /// <summary>
    /// Defaults to true, but AnadeBusqueda sets it from the external-filter flag.
    /// </summary>
    public bool Seleccionado { get; set; } = true;
}

using Dalrazo.Core.Filtros;

namespace Dalrazo.Blazor.Componentes;

public class EstadoBusqueda
{
    public TipoBusqueda TipoBusqueda { get; set; }

    public string EtiquetaColumna { get; set; } = default!;

    public string NombreColumna { get; set; } = default!;

    public string? Busqueda { get; set; }

    /// <summary>
    /// Defaults to true, but AnadeBusqueda sets it from the external-filter flag.
    /// </summary>
    public bool Seleccionado { get; set; } = true;
}

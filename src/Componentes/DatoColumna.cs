/*
 * Describes a column by name and label, with a per-row text selector, an initial sort and
 * visibility.
 */
using MudBlazor;

namespace Dalrazo.Blazor.Componentes;

public class DatoColumna<T>
{
    public string Nombre { get; set; } = default!;

    public string Etiqueta { get; set; } = default!;

    public Func<T, string> Contenido { get; set; } = default!;

    public SortDirection OrdenacionInicial { get; set; }

    public bool VisibleInicial { get; set; } = true;
}

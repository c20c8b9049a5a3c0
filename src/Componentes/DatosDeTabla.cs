/*
 * MudBlazor table data plus the selected filters, handed to the page-loading callback.
 */
using MudBlazor;

namespace Dalrazo.Blazor.Componentes;

public class DatosDeTabla<T> : TableData<T>
{
    public IEnumerable<DatoFiltro> Filtros { get; set; } = new List<DatoFiltro>();
}

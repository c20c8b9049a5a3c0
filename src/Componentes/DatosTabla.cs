/*
 * A page of items, their total count and the filters, in a plain class not derived from TableData.
 */
namespace Dalrazo.Blazor.Componentes;

public class DatosTabla<T>
{
    public int TotalElementos { get; set; }

    public IEnumerable<T> Datos { get; set; } = new List<T>();

    public IEnumerable<DatoFiltro> Filtros { get; set; } = new List<DatoFiltro>();
}

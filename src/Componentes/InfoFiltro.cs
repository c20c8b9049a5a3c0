/*
 * Filter definition with a name, a label and selectors for the raw and text value of a row.
 */
namespace Dalrazo.Blazor.Componentes;

public class InfoFiltro<T>
{
    public string Nombre { get; set; } = default!;

    public string Etiqueta { get; set; } = default!;

    public Func<T, object> Valor { get; set; } = default!;

    public Func<T, string> ValorTexto { get; set; } = default!;
}

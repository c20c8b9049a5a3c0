/*
 * A filter's name, its label and its optional values; null values count as none when the filter is
 * added.
 */
namespace Dalrazo.Blazor.Componentes;

public class DatoFiltro
{
    public string Nombre { get; set; } = default!;

    public string Etiqueta { get; set; } = default!;

    public IEnumerable<DatoValorDeFiltro>? Valores { get; set; }
}

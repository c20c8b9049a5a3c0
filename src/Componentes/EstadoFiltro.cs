/*
 * State of one added filter: name, label, an expanded flag and its values with their selection; a
 * filter with no value selected is left out of loads.
 */
namespace Dalrazo.Blazor.Componentes;

public class EstadoFiltro
{
    public string Nombre { get; set; } = default!;

    public string Etiqueta { get; set; } = default!;

    public bool Expandido { get; set; }

    public List<EstadoValorDeFiltro> Valores { get; set; } = new();
}

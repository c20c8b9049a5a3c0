/*
 * One filter value with its count, copied into and out of the filter state.
 */
namespace Dalrazo.Blazor.Componentes;

public class DatoValorDeFiltro
{
    public string Valor { get; set; } = default!;

    public int Cantidad { get; set; }
}

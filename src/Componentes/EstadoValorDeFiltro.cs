/*
 * One filter value with its count and whether the user has selected it.
 */
namespace Dalrazo.Blazor.Componentes;

public class EstadoValorDeFiltro
{
    public bool Seleccionado { get; set; }

    public string Valor { get; set; } = default!;

    public int Cantidad { get; set; }
}

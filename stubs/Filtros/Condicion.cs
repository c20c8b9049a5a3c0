// Stand-in for the outside library Dalrazo.Core (not served by any registry): only what src calls.
namespace Dalrazo.Core.Filtros;

/// <summary>
/// Condition text handed to the caller's data callback, given back as it was written.
/// </summary>
public class Condicion
{
    readonly string texto;

    Condicion(string p_texto) => texto = p_texto;

    public static Condicion Crea(string p_texto) => new(p_texto);

    public override string ToString() => texto;
}

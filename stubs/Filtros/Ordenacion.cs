// Stand-in for the outside library Dalrazo.Core (not served by any registry): only what src calls.
namespace Dalrazo.Core.Filtros;

/// <summary>
/// Ordering text ("Nombre:asc", "Nombre:desc" or empty), given back as it was written.
/// </summary>
public class Ordenacion
{
    readonly string texto;

    Ordenacion(string p_texto) => texto = p_texto;

    public static Ordenacion Crea(string p_texto) => new(p_texto);

    public override string ToString() => texto;
}

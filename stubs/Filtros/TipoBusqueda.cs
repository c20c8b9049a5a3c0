// Stand-in for the outside library Dalrazo.Core (not served by any registry): only what src calls.
namespace Dalrazo.Core.Filtros;

public enum TipoBusqueda
{
    Contiene
}

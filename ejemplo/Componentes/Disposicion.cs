using Dalrazo.Blazor.Componentes;
using MudBlazor;

namespace Ejemplo.Componentes;

/// <summary>
/// The example's layout: BaseLayout with its menu, a group of two links and a link.
/// </summary>
public class Disposicion : BaseLayout
{
    public Disposicion()
    {
        OpcionesDeMenu = new()
        {
            new Menu.Grupo
            {
                Titulo = "Ejemplos",
                Icono = Icons.Material.Filled.Apps,
                Elementos = new()
                {
                    new Menu.Opcion { Titulo = "Tabla", Href = "tabla", Icono = Icons.Material.Filled.TableChart },
                    new Menu.Opcion { Titulo = "Cookies", Href = "cookies", Icono = Icons.Material.Filled.Cookie },
                }
            },
            new Menu.Opcion { Titulo = "Inicio", Href = "", Icono = Icons.Material.Filled.Home },
        };
    }
}

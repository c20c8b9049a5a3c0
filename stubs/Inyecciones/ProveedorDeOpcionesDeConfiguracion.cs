// Stand-in for the outside library Dalrazo.Inyecciones (not served by any registry): only what src calls.
namespace Dalrazo.Inyecciones.Configuraciones;

/// <summary>
/// Handed to a module by the host when the application is set up; src's Modulo reads nothing from it.
/// </summary>
public class ProveedorDeOpcionesDeConfiguracion
{
}
